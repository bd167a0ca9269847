// Stand-in for Android.Media.RingtoneManager: the default sound of a kind (the app names this namespace).
namespace Android.Media {
	public enum RingtoneType {
		Ringtone = 1,
		Notification = 2,
		Alarm = 4
	}

	public static partial class RingtoneManager {
		public static Android.Net.Uri GetDefaultUri(RingtoneType type) {
			return type == RingtoneType.Notification ? Android.Provider.Settings.System.DefaultNotificationUri : Android.Net.Uri.Parse("content://settings/system/" + type.ToString().ToLowerInvariant());
		}
	}
}
