// Stand-in for Android.Content.PM.PackageManager: the app's launch intent, the activities an intent resolves to, and its version from the manifest.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Host;
using Android.Runtime;

namespace Android.Content.PM {
	public enum LaunchMode {
		Multiple = 0,
		SingleTop = 1,
		SingleTask = 2,
		SingleInstance = 3
	}

	[Flags]
	public enum PackageInfoFlags {
		Activities = 1,
		MatchDefaultOnly = 0x10000
	}

	public partial class ResolveInfo : Java.Lang.Object {
		internal ResolveInfo(Type activityType) {
			ActivityType = activityType;
		}

		internal Type ActivityType { get; private set; }

		public override string ToString() {
			return "ResolveInfo{" + (ActivityType != null ? ActivityType.FullName : "outside app") + "}";
		}
	}

	public partial class ApplicationInfo : Java.Lang.Object {
		public string PackageName { get; set; }
	}

	public partial class PackageInfo : Java.Lang.Object {
		public string PackageName { get; set; }
		public string VersionName { get; set; }
		public int VersionCode { get; set; }
	}

	public partial class PackageManager : Java.Lang.Object {
		internal PackageManager() {
		}

		public Intent GetLaunchIntentForPackage(string packageName) {
			var type = ActivityManager.MainLauncher;
			if (type == null)
				return null;
			var intent = new Intent(Intent.ActionMain);
			intent.AddCategory(Intent.CategoryLauncher);
			intent.ComponentType = type;
			return intent;
		}

		// The app's own activities, and the phone's other apps: one that shares text, a mail app and a browser.
		public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags) {
			var found = ActivityManager.Resolve(intent).Select(t => new ResolveInfo(t)).ToList();
			string scheme = intent.Data != null ? intent.Data.Scheme : null;
			if (intent.ComponentType == null && (intent.Action == Intent.ActionSend || (intent.Action == Intent.ActionSendto && scheme == "mailto")
				|| (intent.Action == Intent.ActionView && (scheme == "http" || scheme == "https"))))
				found.Add(new ResolveInfo(null));
			return found;
		}

		public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) {
			var info = new PackageInfo { PackageName = packageName, VersionName = "1.0", VersionCode = 1 };
			string file = Path.Combine(Path.GetDirectoryName(ResourceTable.ResourcesDirectory), "Properties", "AndroidManifest.xml");
			if (File.Exists(file)) {
				XNamespace android = "http://schemas.android.com/apk/res/android";
				var root = XDocument.Load(file).Root;
				info.VersionName = (string)root.Attribute(android + "versionName") ?? info.VersionName;
				int code;
				if (int.TryParse((string)root.Attribute(android + "versionCode"), out code))
					info.VersionCode = code;
			}
			return info;
		}
	}
}
