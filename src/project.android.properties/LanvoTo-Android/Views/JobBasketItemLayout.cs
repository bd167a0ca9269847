using Android.Content;
using Android.Util;

namespace com.lanvoto.app.Views
{
    // a basket row checks like a file picker row
    public class JobBasketItemLayout : FilePickerItemLayout
    {
        public JobBasketItemLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}
