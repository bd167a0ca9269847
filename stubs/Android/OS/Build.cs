// Stand-in for Android.OS.Build: the device's platform version.
namespace Android.OS {
	public enum BuildVersionCodes {
		Froyo = 8,
		Honeycomb = 11,
		IceCreamSandwich = 14,
		JellyBean = 16,
		Kitkat = 19,
		Lollipop = 21
	}

	public static partial class Build {
		public static partial class VERSION {
			public static BuildVersionCodes SdkInt {
				// This is always Lollipop here, while Android reports the device's own level.
				get { return BuildVersionCodes.Lollipop; }
			}
		}
	}
}
