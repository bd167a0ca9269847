// Stand-in for Android's android.graphics.drawable.Drawable and ColorDrawable: something a view shows, here only kept.
namespace Android.Graphics.Drawables {
	public abstract partial class Drawable : Java.Lang.Object {
	}

	public partial class ColorDrawable : Drawable {
		public ColorDrawable (Color color) {
			Color = color;
		}

		/// <summary>
		/// This is read-only here, while Xamarin's ColorDrawable.Color can also be set.
		/// </summary>
		public Color Color { get; private set; }
	}
}
