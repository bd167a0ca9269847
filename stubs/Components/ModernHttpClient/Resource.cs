// Stand-in for the ModernHttpClient component's generated Resource ids: set by the app's Resource.UpdateIdValues().
namespace ModernHttpClient {
	public class Resource {
		public class String {
			static String () {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues ();
			}

			public static int library_name;
		}
	}
}
