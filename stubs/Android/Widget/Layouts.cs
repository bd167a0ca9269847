// Stand-in for Android's android.widget layouts (LinearLayout, RelativeLayout, FrameLayout, ScrollView, HorizontalScrollView): plain containers here.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget {
	public partial class LinearLayout : ViewGroup {
		public LinearLayout (Context context) : base (context) {
		}

		public LinearLayout (Context context, IAttributeSet attrs) : base (context, attrs) {
		}

		public LinearLayout (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle) {
		}

		protected LinearLayout (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {
		}
	}

	public partial class RelativeLayout : ViewGroup {
		public RelativeLayout (Context context) : base (context) {
		}

		public RelativeLayout (Context context, IAttributeSet attrs) : base (context, attrs) {
		}

		public RelativeLayout (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle) {
		}

		protected RelativeLayout (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {
		}
	}

	public partial class FrameLayout : ViewGroup {
		public FrameLayout (Context context) : base (context) {
		}

		public FrameLayout (Context context, IAttributeSet attrs) : base (context, attrs) {
		}

		public FrameLayout (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle) {
		}

		protected FrameLayout (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {
		}
	}

	public partial class ScrollView : FrameLayout {
		public ScrollView (Context context) : base (context) {
		}

		public ScrollView (Context context, IAttributeSet attrs) : base (context, attrs) {
		}

		public ScrollView (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle) {
		}

		protected ScrollView (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {
		}
	}

	public partial class HorizontalScrollView : FrameLayout {
		public HorizontalScrollView (Context context) : base (context) {
		}

		public HorizontalScrollView (Context context, IAttributeSet attrs) : base (context, attrs) {
		}

		public HorizontalScrollView (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle) {
		}

		protected HorizontalScrollView (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {
		}

		/// <summary>
		/// Never scrolls and always returns false here, whereas Android's FullScroll scrolls to the
		/// start or end and returns whether it handled the request.
		/// </summary>
		public bool FullScroll (FocusSearchDirection direction) {
			return false;
		}
	}
}
