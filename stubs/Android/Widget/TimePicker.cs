// Stand-in for Android's android.widget.TimePicker: picks an hour and a minute of the day.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget {
	public partial class TimePicker : FrameLayout {
		int hour;
		int minute;

		public TimePicker (Context context) : base (context) {
		}

		public TimePicker (Context context, IAttributeSet attrs) : base (context, attrs) {
		}

		protected TimePicker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {
		}

		public Java.Lang.Integer CurrentHour {
			get { return new Java.Lang.Integer (hour); }
			set { hour = Math.Max (0, Math.Min (23, value.IntValue ())); }
		}

		public Java.Lang.Integer CurrentMinute {
			get { return new Java.Lang.Integer (minute); }
			set { minute = Math.Max (0, Math.Min (59, value.IntValue ())); }
		}

		internal override string DumpFlags () {
			return "[" + hour.ToString ("00") + ":" + minute.ToString ("00") + "]";
		}
	}
}
