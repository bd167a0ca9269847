// Stand-in for Android's android.graphics.Color (Xamarin's Color struct): an ARGB colour value.
namespace Android.Graphics {
	public partial struct Color {
		readonly int argb;

		public Color (int argb) {
			this.argb = argb;
		}

		public Color (int r, int g, int b, int a) {
			argb = ((a & 0xff) << 24) | ((r & 0xff) << 16) | ((g & 0xff) << 8) | (b & 0xff);
		}

		public byte A {
			get { return (byte)((argb >> 24) & 0xff); }
		}

		public byte R {
			get { return (byte)((argb >> 16) & 0xff); }
		}

		public byte G {
			get { return (byte)((argb >> 8) & 0xff); }
		}

		public byte B {
			get { return (byte)(argb & 0xff); }
		}

		public static implicit operator int (Color color) {
			return color.argb;
		}

		public override string ToString () {
			return "#" + ((uint)argb).ToString ("x8");
		}
	}
}
