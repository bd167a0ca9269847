using Android.Content;
using Android.Util;
using Android.Widget;

namespace com.lanvoto.app.Views
{
    public class SpinnerEx : Spinner
    {
        public SpinnerEx(Context p0, IAttributeSet p1) : base(p0, p1)
        {
        }
    }
}
