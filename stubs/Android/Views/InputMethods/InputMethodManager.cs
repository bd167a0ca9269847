// Stand-in for Android's android.view.inputmethod.InputMethodManager: the soft keyboard, which here is never shown.
using Android.Content;
using Android.OS;

namespace Android.Views.InputMethods {
	public enum ImeAction {
		Unspecified = 0,
		None = 1,
		Go = 2,
		Search = 3,
		Send = 4,
		Next = 5,
		Done = 6
	}

	public enum HideSoftInputFlags {
		None = 0,
		ImplicitOnly = 1,
		NotAlways = 2
	}

	public partial class InputMethodManager : Java.Lang.Object {
		InputMethodManager () {
		}

		public static InputMethodManager FromContext (Context context) {
			return new InputMethodManager ();
		}

		public bool HideSoftInputFromWindow (IBinder windowToken, HideSoftInputFlags flags) {
			// This always returns false; Android returns true when it hid the keyboard.
			return false;
		}
	}
}
