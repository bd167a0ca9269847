/*
 * A ViewPager whose swiping can be switched off through SwipeEnabled, which defaults to true. When
 * it is false, both touch overrides return false without calling the base class. The pager then
 * neither intercepts touches meant for its children nor handles drags itself, while pages can
 * still be changed from code.
 */
using System;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Util;
using Android.Graphics;
using Android.Content.Res;
using LanvoTo.API;

namespace com.lanvoto.app.Views
{
    public class ViewPagerEx : Android.Support.V4.View.ViewPager
    {
        public  bool SwipeEnabled {
            get { return _swipeEnabled; }
            set { _swipeEnabled = value; }
        }
        private bool _swipeEnabled=true;

        public ViewPagerEx(Context context) : base(context)
        {
        }

        public ViewPagerEx(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected ViewPagerEx(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            // Returning false leaves the touch unconsumed, so the pager does not scroll.
            return (SwipeEnabled ? base.OnTouchEvent(e) : false);
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            return (SwipeEnabled ? base.OnInterceptTouchEvent(ev) : false);
        }
    }

}
