// Stand-in for Android's android.graphics.Canvas: the surface a view draws on (nothing is drawn here).
namespace Android.Graphics {
	public partial class Canvas : Java.Lang.Object {
	}
}
