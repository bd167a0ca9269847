// Stand-in for Android's android.widget.Toast: a short message, printed on the phone console.
using Android.Content;

namespace Android.Widget {
	public enum ToastLength {
		Short = 0,
		Long = 1
	}

	public partial class Toast : Java.Lang.Object {
		readonly string text;

		Toast (string text) {
			this.text = text;
		}

		public static Toast MakeText (Context context, string text, ToastLength duration) {
			return new Toast (text);
		}

		public static Toast MakeText (Context context, int resId, ToastLength duration) {
			return new Toast (context.Resources.GetString (resId));
		}

		public static Toast MakeText (Context context, Java.Lang.ICharSequence text, ToastLength duration) {
			return new Toast (text == null ? "" : text.ToString ());
		}

		/// <summary>
		/// Prints the text instead of showing it on screen, and the duration is ignored.
		/// </summary>
		public void Show () {
			Android.Host.Phone.Print ("toast: " + text);
		}
	}
}
