// Stand-in for java.lang.System (Java.Lang.JavaSystem): the clock and process exit.
using System;

namespace Java.Lang {
	public static partial class JavaSystem {
		public static long CurrentTimeMillis() {
			return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		}

		public static void Exit(int status) {
			Android.Host.Phone.Exit(status);
		}
	}
}
