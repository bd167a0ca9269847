// Stand-in for Mono.Android's manifest attributes ([Activity], [IntentFilter], [Service]): the host reads them to find and match the app's components.
using System;
using Android.Content.PM;
using Android.Views;

namespace Android.App {
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed partial class ActivityAttribute : Attribute {
		public string Label { get; set; }
		public string Icon { get; set; }
		public string Theme { get; set; }
		public bool MainLauncher { get; set; }
		public bool NoHistory { get; set; }
		public bool Exported { get; set; }
		public LaunchMode LaunchMode { get; set; }
		public SoftInput WindowSoftInputMode { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
	public sealed partial class IntentFilterAttribute : Attribute {
		public IntentFilterAttribute(string[] actions) {
			// In this stub a null action list becomes empty and an empty one is accepted, unlike
			// Mono.Android, which throws for either.
			Actions = actions ?? new string[0];
		}

		public string[] Actions { get; private set; }
		public string[] Categories { get; set; }
		public string DataScheme { get; set; }
		public string DataHost { get; set; }
		public string DataPath { get; set; }
		public string DataPathPattern { get; set; }
		public string DataPathPrefix { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed partial class ServiceAttribute : Attribute {
		public bool Exported { get; set; }
	}
}

namespace Android.Content {
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed partial class BroadcastReceiverAttribute : Attribute {
		public string Permission { get; set; }
		public bool Enabled { get; set; }
		public bool Exported { get; set; }
	}
}

namespace Android.Runtime {
	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue, AllowMultiple = false)]
	public sealed partial class GeneratedEnumAttribute : Attribute {
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
	public sealed partial class PreserveAttribute : Attribute {
		public bool AllMembers { get; set; }
	}
}
