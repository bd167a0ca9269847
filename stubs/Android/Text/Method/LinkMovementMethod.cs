// Stand-in for Android's android.text.method.LinkMovementMethod: makes links in a TextView tappable (nothing to move here).
namespace Android.Text.Method {
	public partial interface IMovementMethod {
	}

	public partial class LinkMovementMethod : Java.Lang.Object, IMovementMethod {
		static LinkMovementMethod instance;

		LinkMovementMethod () {
		}

		public static IMovementMethod Instance {
			get { return instance ?? (instance = new LinkMovementMethod ()); }
		}
	}
}
