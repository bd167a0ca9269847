// Stand-in for Android.Provider.Settings.System: the phone's default notification sound.
namespace Android.Provider {
	public static partial class Settings {
		public static partial class System {
			public static readonly Android.Net.Uri DefaultNotificationUri = Android.Net.Uri.Parse("content://settings/system/notification_sound");
		}
	}
}
