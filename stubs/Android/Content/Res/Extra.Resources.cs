// Stand-in for Android.Content.Res.Resources (continued): ids by name and entry names by id, for the component stand-ins.
using Android.Runtime;

namespace Android.Content.Res {
	public partial class Resources {
		public int GetIdentifier(string name, string defType, string defPackage) {
			// Any package but "android" is ignored here, while Android looks the name up in that
			// package.
			return ResourceTable.GetId(defType, defPackage == "android" ? "android:" + name : name);
		}

		public string GetResourceEntryName(int resid) {
			string name = ResourceTable.GetEntryName(resid);
			if (name == null)
				throw new NotFoundException("Unable to find resource ID #0x" + resid.ToString("x"));
			return name;
		}
	}
}
