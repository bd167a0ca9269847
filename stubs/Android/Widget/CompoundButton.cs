// Stand-in for Android's android.widget checkable views (CompoundButton, CheckBox, CheckedTextView).
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget {
	public partial interface ICheckable {
		bool Checked { get; set; }
		void Toggle ();
	}

	public abstract partial class CompoundButton : Button, ICheckable {
		public class CheckedChangeEventArgs : EventArgs {
			public CheckedChangeEventArgs (bool isChecked) {
				IsChecked = isChecked;
			}

			public bool IsChecked { get; private set; }
		}

		bool isChecked;

		public CompoundButton (Context context) : base (context) {
		}

		public CompoundButton (Context context, IAttributeSet attrs) : base (context, attrs) {
			isChecked = attrs != null && attrs.GetAttributeBooleanValue (XmlAttributeSet.AndroidNamespace, "checked", false);
		}

		/// <summary>
		/// defStyle is ignored here, so no default style is applied, unlike Android.
		/// </summary>
		public CompoundButton (Context context, IAttributeSet attrs, int defStyle) : this (context, attrs) {
		}

		protected CompoundButton (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {
		}

		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		public virtual bool Checked {
			get { return isChecked; }
			set {
				if (isChecked == value)
					return;
				isChecked = value;
				var handler = CheckedChange;
				if (handler != null)
					handler (this, new CheckedChangeEventArgs (value));
			}
		}

		public virtual void Toggle () {
			Checked = !isChecked;
		}

		public override bool PerformClick () {
			if (!Android.Host.Phone.IsUiThread) {
				bool result = false;
				Android.Host.Phone.Invoke (() => result = PerformClick ());
				return result;
			}
			// A disabled button does not toggle here, while Android's PerformClick toggles before
			// the base click whatever Enabled is.
			if (Enabled)
				Toggle ();
			return base.PerformClick ();
		}
	}

	public partial class CheckBox : CompoundButton {
		public CheckBox (Context context) : base (context) {
		}

		public CheckBox (Context context, IAttributeSet attrs) : base (context, attrs) {
		}

		public CheckBox (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle) {
		}

		protected CheckBox (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {
		}
	}

	public partial class CheckedTextView : TextView, ICheckable {
		public CheckedTextView (Context context) : base (context) {
		}

		public CheckedTextView (Context context, IAttributeSet attrs) : base (context, attrs) {
			Checked = attrs != null && attrs.GetAttributeBooleanValue (XmlAttributeSet.AndroidNamespace, "checked", false);
		}

		public bool Checked { get; set; }

		public void Toggle () {
			Checked = !Checked;
		}
	}
}
