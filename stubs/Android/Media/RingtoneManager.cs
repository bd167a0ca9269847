// Stand-in for Android.Media.RingtoneManager: the app names this namespace (and calls nothing in it).
namespace Android.Media {
	public static partial class RingtoneManager {
	}
}
