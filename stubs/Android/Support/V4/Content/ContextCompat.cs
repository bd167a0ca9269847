// Stand-in for the support library's Android.Support.V4.Content.ContextCompat: the app names this namespace (and calls nothing in it).
namespace Android.Support.V4.Content {
	public static partial class ContextCompat {
	}
}
