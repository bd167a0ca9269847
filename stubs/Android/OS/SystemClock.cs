// Stand-in for Android.OS.SystemClock: milliseconds since the phone booted (here: since the host started).
namespace Android.OS {
	public static partial class SystemClock {
		static readonly System.Diagnostics.Stopwatch boot = System.Diagnostics.Stopwatch.StartNew();

		public static long UptimeMillis() {
			return boot.ElapsedMilliseconds;
		}
	}
}
