// Stand-in for the Gcm.Client component's GcmClient: device and manifest checks, and a registration whose id comes back to the app's service by broadcast.
using System;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.OS;

namespace Gcm.Client {
	public static class GcmClient {
		/// <summary>
		/// Only the API level is checked here; the real client also throws when the Google Services
		/// Framework package is not installed.
		/// </summary>
		public static void CheckDevice (Context context) {
			if (context == null)
				throw new ArgumentNullException ("context");
			int version = (int)Build.VERSION.SdkInt;
			if (version < 8)
				throw new InvalidOperationException ("Device must be at least API Level 8 (instead of " + version + ")");
		}

		public static void CheckManifest (Context context) {
			if (context == null)
				throw new ArgumentNullException ("context");
			// The app's package as installed: the receivers that the app assembly declares.
			var app = Android.Runtime.ResourceTable.AppAssembly;
			var receivers = (app == null ? new Type [0] : LoadableTypes (app))
				.Where (t => !t.IsAbstract && IsGcmReceiver (t))
				.ToList ();
			if (receivers.Count == 0)
				throw new InvalidOperationException ("No receiver for package " + context.PackageName);
			foreach (var receiver in receivers) {
				var declared = receiver.GetCustomAttributes (typeof (BroadcastReceiverAttribute), false).Cast<BroadcastReceiverAttribute> ().FirstOrDefault ();
				if (declared == null || declared.Permission != Constants.PERMISSION_GCM_INTENTS)
					throw new InvalidOperationException ("No receiver allowed to receive " + Constants.PERMISSION_GCM_INTENTS);
				var actions = receiver.GetCustomAttributes (typeof (IntentFilterAttribute), false).Cast<IntentFilterAttribute> ().SelectMany (f => f.Actions).ToList ();
				foreach (var action in new [] { Constants.INTENT_FROM_GCM_REGISTRATION_CALLBACK, Constants.INTENT_FROM_GCM_MESSAGE }) {
					if (!actions.Contains (action))
						throw new InvalidOperationException ("No receiver for action " + action);
				}
			}
		}

		/// <summary>
		/// Unlike the real client, which asks Google's services for a registration id, this stub
		/// contacts no server: it makes up an id locally and broadcasts it straight back to the
		/// app's own receiver.
		/// </summary>
		public static void Register (Context context, params string[] senderIds) {
			if (context == null)
				throw new ArgumentNullException ("context");
			if (senderIds == null || senderIds.Length == 0 || senderIds.Any (s => string.IsNullOrEmpty (s)))
				throw new ArgumentException ("No senderIds");
			var intent = new Intent (Constants.INTENT_FROM_GCM_REGISTRATION_CALLBACK);
			intent.AddCategory (context.PackageName);
			intent.PutExtra (Constants.EXTRA_REGISTRATION_ID, "APA91b" + Guid.NewGuid ().ToString ("N"));
			context.SendBroadcast (intent);
		}

		static bool IsGcmReceiver (Type type) {
			for (var t = type.BaseType; t != null; t = t.BaseType) {
				if (t.IsGenericType && t.GetGenericTypeDefinition () == typeof (GcmBroadcastReceiverBase<>))
					return true;
			}
			return false;
		}

		static Type[] LoadableTypes (Assembly assembly) {
			try {
				return assembly.GetTypes ();
			} catch (ReflectionTypeLoadException e) {
				return e.Types.Where (t => t != null).ToArray ();
			}
		}
	}
}
