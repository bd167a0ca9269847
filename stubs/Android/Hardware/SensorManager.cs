// Stand-in for Android.Hardware.SensorManager: the phone has no sensors (the app names this namespace).
namespace Android.Hardware {
	public partial class SensorManager : Java.Lang.Object {
		internal SensorManager() {
		}
	}
}
