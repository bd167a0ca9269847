// Stand-in for Android.OS.Looper: the UI thread's message loop (the host's Phone loop), the only looper here.
using Android.Host;

namespace Android.OS {
	public sealed partial class Looper : Java.Lang.Object {
		static readonly Looper main = new Looper();

		Looper() {
		}

		public static Looper MainLooper {
			get { return main; }
		}

		// The calling thread's looper: the main one on the UI thread, none elsewhere.
		public static Looper MyLooper() {
			return Phone.IsUiThread ? main : null;
		}
	}
}
