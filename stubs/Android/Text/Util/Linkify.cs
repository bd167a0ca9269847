// Stand-in for Android's android.text.util.Linkify: turns web addresses in a text into links (plain text here, so nothing to do).
namespace Android.Text.Util {
	public static partial class Linkify {
	}
}
