/*
 * A Spinner that adds only the constructor that layout inflation uses.
 */
using Android.Content;
using Android.Util;
using Android.Widget;

namespace com.lanvoto.app.Views
{
    public class SpinnerEx : Spinner
    {
        public SpinnerEx(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}
