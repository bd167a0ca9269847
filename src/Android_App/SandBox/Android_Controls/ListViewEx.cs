/*
 * A ListView that drops an IndexOutOfBoundsException thrown while drawing its children rather than
 * letting it propagate. All four constructors only forward to ListView.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Java.Lang;

namespace com.lanvoto.app
{
	public class ListViewEx : ListView
	{

		public ListViewEx(Context context) : base(context)
		{
		}

		public ListViewEx(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		protected ListViewEx(System.IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public ListViewEx(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
		}

		protected override void DispatchDraw(Canvas canvas)
		{
			try
			{
				// An IndexOutOfBoundsException raised here is caught and ignored, so the rest of
				// this draw pass is skipped.
				base.DispatchDraw(canvas);
			}
			catch (IndexOutOfBoundsException)
			{
			}
		}


	}
}
