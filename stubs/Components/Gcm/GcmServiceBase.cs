// Stand-in for the Gcm.Client component's GcmServiceBase: an IntentService that turns GCM intents into OnRegistered/OnMessage calls (no registration error or unregistration comes in here).
using System;
using Android.App;
using Android.Content;

namespace Gcm.Client {
	public abstract class GcmServiceBase : IntentService {
		protected GcmServiceBase (params string[] senderIds) : base ("GCMIntentService") {
		}

		/// <summary>
		/// Starts the service without taking the wake lock that the real component holds while the
		/// service runs.
		/// </summary>
		internal static void RunIntentInService (Context context, Intent intent, Type serviceType) {
			var serviceIntent = new Intent (intent);
			serviceIntent.SetClass (context, serviceType);
			context.StartService (serviceIntent);
		}

		protected override void OnHandleIntent (Intent intent) {
			var context = ApplicationContext;
			switch (intent.Action) {
			case Constants.INTENT_FROM_GCM_REGISTRATION_CALLBACK:
				OnRegistered (context, intent.GetStringExtra (Constants.EXTRA_REGISTRATION_ID));
				break;
			case Constants.INTENT_FROM_GCM_MESSAGE:
				OnMessage (context, intent);
				break;
			}
		}

		protected abstract void OnMessage (Context context, Intent intent);

		protected abstract void OnError (Context context, string errorId);

		protected virtual bool OnRecoverableError (Context context, string errorId) {
			return true;
		}

		protected abstract void OnRegistered (Context context, string registrationId);

		protected abstract void OnUnRegistered (Context context, string registrationId);
	}
}
