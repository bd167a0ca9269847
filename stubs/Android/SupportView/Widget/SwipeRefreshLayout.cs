// Stand-in for the support library's Android.Support.V4.Widget.SwipeRefreshLayout: a container refreshed by a downward swipe.
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.Widget {
	public partial class SwipeRefreshLayout : ViewGroup {
		public SwipeRefreshLayout (Context context, IAttributeSet attrs) : base (context, attrs) {
		}
	}
}
