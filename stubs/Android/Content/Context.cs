// Stand-in for Android.Content.Context: the app's handle on the phone (resources, system services, activities, services, broadcasts, preferences).
using System;
using System.IO;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Host;
using Android.Runtime;

namespace Android.Content {
	public abstract partial class Context : Java.Lang.Object {
		public const string AlarmService = "alarm";
		public const string ConnectivityService = "connectivity";
		public const string InputMethodService = "input_method";
		public const string LayoutInflaterService = "layout_inflater";
		public const string LocationService = "location";
		public const string NotificationService = "notification";

		protected Context() {
		}

		protected Context(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) {
		}

		public virtual Resources Resources {
			get { return Resources.App; }
		}

		public virtual Context ApplicationContext {
			get { return Application.Context; }
		}

		public virtual string PackageName {
			get { return Android.Runtime.ResourceTable.AppResourceClass?.GetField("PackageName")?.GetValue(null) as string ?? "com.lanvoto.app"; }
		}

		public string GetString(int resId) {
			return Resources.GetString(resId);
		}

		public string GetString(int resId, params Java.Lang.Object[] formatArgs) {
			return Resources.GetString(resId, formatArgs);
		}

		public virtual Java.Lang.Object GetSystemService(string name) {
			return SystemServices.Get(this, name);
		}

		public virtual void StartActivity(Intent intent) {
			ActivityManager.StartActivity(this, intent, -1);
		}

		/// <summary>
		/// Always returns null here; Android returns the started service's ComponentName.
		/// </summary>
		public virtual ComponentName StartService(Intent service) {
			ServiceManager.StartService(service);
			return null;
		}

		public virtual void SendBroadcast(Intent intent) {
			ServiceManager.SendBroadcast(this, intent);
		}

		/// <summary>
		/// Only PackageName is filled here; Android's ApplicationInfo carries the app's other
		/// manifest data.
		/// </summary>
		public ApplicationInfo ApplicationInfo {
			get { return new ApplicationInfo { PackageName = PackageName }; }
		}

		public AssetManager Assets {
			get { return AssetManager.Instance; }
		}

		public PackageManager PackageManager {
			get { return ActivityManager.PackageManager; }
		}

		public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) {
			return Android.Preferences.SharedPreferencesFile.Get(name);
		}
	}
}
