// Stand-in for Android's android.os.IBinder: an opaque token (here a window's token).
namespace Android.OS {
	public partial interface IBinder {
	}
}
