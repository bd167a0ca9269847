/*
 * A LinearLayout row that can be checked and toggled, and that passes its checked state on to its
 * checkable children.
 */
using Android.Content;
using Android.Util;
using Android.Widget;

namespace com.lanvoto.app.Views
{
    public class FilePickerItemLayout : LinearLayout, ICheckable
    {
        private bool _checked;

        public FilePickerItemLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public bool Checked
        {
            get { return _checked; }
            set
            {
                _checked = value;
                // Only direct children that implement ICheckable are set; any other child is left
                // alone.
                for (var i = 0; i < ChildCount; i++)
                {
                    var child = GetChildAt(i) as ICheckable;
                    if (child != null)
                        child.Checked = value;
                }
            }
        }

        public void Toggle()
        {
            Checked = !_checked;
        }
    }
}
