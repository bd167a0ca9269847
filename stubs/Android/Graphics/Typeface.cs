// Stand-in for Android's android.graphics.Typeface: a font family and style.
namespace Android.Graphics {
	public enum TypefaceStyle {
		Normal = 0,
		Bold = 1,
		Italic = 2,
		BoldItalic = 3
	}

	public partial class Typeface : Java.Lang.Object {
		Typeface (TypefaceStyle style) {
			Style = style;
		}

		public TypefaceStyle Style { get; private set; }

		public static readonly Typeface Default = new Typeface (TypefaceStyle.Normal);
	}
}
