// Stand-in for Android's android.widget.TimePicker: a view of the quiet-hours dialog's layout (the app reads no time from it).
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget {
	public partial class TimePicker : FrameLayout {
		public TimePicker (Context context) : base (context) {
		}

		public TimePicker (Context context, IAttributeSet attrs) : base (context, attrs) {
		}

		protected TimePicker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {
		}
	}
}
