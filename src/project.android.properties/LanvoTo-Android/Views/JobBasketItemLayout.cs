using Android.Content;
using Android.Util;

namespace com.lanvoto.app.Views
{
    // a basket row checks like a file picker row
    public class JobBasketItemLayout : FilePickerItemLayout
    {
        public JobBasketItemLayout(Context p0, IAttributeSet p1) : base(p0, p1)
        {
        }
    }
}
