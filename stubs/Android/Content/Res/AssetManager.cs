// Stand-in for Android.Content.Res.AssetManager: read-only files from the Assets folder beside the app assembly.
using System.IO;
using Android.Runtime;

namespace Android.Content.Res {
	public sealed partial class AssetManager : Java.Lang.Object {
		internal static readonly AssetManager Instance = new AssetManager();

		AssetManager() {
		}

		public Stream Open(string fileName) {
			string dir = Path.Combine(Path.GetDirectoryName(ResourceTable.ResourcesDirectory), "Assets");
			// A missing asset throws System.IO.FileNotFoundException here, not
			// Java.IO.FileNotFoundException as on Android.
			return File.OpenRead(Path.Combine(dir, fileName));
		}
	}
}
