// Stand-in for Android.Content.PM.PackageManager: the app's launch intent and the activities an intent resolves to.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Host;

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

	public partial class PackageManager : Java.Lang.Object {
		internal PackageManager() {
		}

		/// <summary>
		/// The package name is ignored: the app's own launcher activity comes back for any name,
		/// and without the NewTask flag that Android sets on it.
		/// </summary>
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
	}
}
