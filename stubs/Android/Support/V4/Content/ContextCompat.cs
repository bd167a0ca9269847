// Stand-in for the support library's Android.Support.V4.Content.ContextCompat: resources through a context.
namespace Android.Support.V4.Content {
	public static partial class ContextCompat {
		public static Android.Graphics.Color GetColor(Android.Content.Context context, int id) {
			return context.Resources.GetColor(id);
		}
	}
}
