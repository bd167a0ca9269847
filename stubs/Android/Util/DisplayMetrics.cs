// Stand-in for Android.Util.DisplayMetrics: the screen's density (a plain mdpi screen here).
namespace Android.Util {
	public partial class DisplayMetrics : Java.Lang.Object {
		public float Density { get; set; } = 1f;
	}
}
