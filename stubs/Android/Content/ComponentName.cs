// Stand-in for Android.Content.ComponentName: names one of the app's components by class.
using System;

namespace Android.Content {
	public sealed partial class ComponentName : Java.Lang.Object {
		public ComponentName(Context context, Type type) {
			Type = type;
		}

		internal Type Type { get; private set; }
	}
}
