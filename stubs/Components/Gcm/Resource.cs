// Stand-in for the Gcm.Client component's generated Resource ids: set by the app's Resource.UpdateIdValues().
namespace Gcm.Client {
	public class Resource {
		public class String {
			static String () {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues ();
			}

			public static int library_name;
		}
	}
}
