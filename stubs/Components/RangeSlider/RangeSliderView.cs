// Stand-in for the RangeSlider component's RangeSliderView: a two-thumb slider selecting a low (left) and high (right) value between MinValue and MaxValue.
using System;
using System.Globalization;
using System.Text;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;

namespace RangeSlider {
	public class RangeSliderView : View {
		float minValue;
		float maxValue = 100;
		float leftValue;
		float rightValue = 100;

		public RangeSliderView (Context context, IAttributeSet attrs) : base (context, attrs) {
		}

		public event Action<float> LeftValueChanged;
		public event Action<float> RightValueChanged;

		public float MinValue {
			get { return minValue; }
			set {
				minValue = value;
				Clamp ();
			}
		}

		public float MaxValue {
			get { return maxValue; }
			set {
				maxValue = value;
				Clamp ();
			}
		}

		// Set by code, a thumb moves without raising the change events; Drag raises them.
		public float LeftValue {
			get { return leftValue; }
			set { leftValue = InRange (value); }
		}

		public float RightValue {
			get { return rightValue; }
			set { rightValue = InRange (value); }
		}

		// The user drags the thumbs to left and right: touch down, move, change events, touch up.
		public void Drag (float left, float right) {
			long now = SystemClock.UptimeMillis ();
			DispatchTouchEvent (MotionEvent.Obtain (now, now, MotionEventActions.Down, 0f, 0f, 0));
			float oldLeft = leftValue;
			float oldRight = rightValue;
			rightValue = InRange (right);
			leftValue = Math.Min (InRange (left), rightValue);
			if (leftValue != oldLeft && LeftValueChanged != null)
				LeftValueChanged (leftValue);
			if (rightValue != oldRight && RightValueChanged != null)
				RightValueChanged (rightValue);
			DispatchTouchEvent (MotionEvent.Obtain (now, SystemClock.UptimeMillis (), MotionEventActions.Up, 0f, 0f, 0));
		}

		float InRange (float value) {
			return Math.Max (minValue, Math.Min (value, maxValue));
		}

		void Clamp () {
			leftValue = InRange (leftValue);
			rightValue = InRange (rightValue);
		}

		public override void Dump (StringBuilder sb, string indent) {
			int start = sb.Length;
			base.Dump (sb, indent);
			if (sb.Length > start)
				sb.Insert (sb.Length - 1, string.Format (CultureInfo.InvariantCulture, " [{0} - {1}] of [{2} - {3}]", leftValue, rightValue, minValue, maxValue));
		}
	}
}
