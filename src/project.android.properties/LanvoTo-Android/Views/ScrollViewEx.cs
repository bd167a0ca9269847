/*
 * A ScrollView whose scrolling can be switched off through ScrollEnabled, which is on by default.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace com.lanvoto.app.Views
{
    public class ScrollViewEx : ScrollView
    {
        public bool ScrollEnabled
        {
            get { return _scrollEnabled; }
            set { _scrollEnabled = value; }
        }
        private bool _scrollEnabled = true;

        public ScrollViewEx(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            return (ScrollEnabled ? base.OnTouchEvent(e) : false);
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            // When scrolling is disabled, touches are neither consumed nor intercepted here, so
            // they go on to the children or back to the parent.
            return (ScrollEnabled ? base.OnInterceptTouchEvent(ev) : false);
        }
    }
}
