// Stand-in for the Gcm.Client component's GcmServiceBase: an IntentService that turns GCM intents into OnRegistered/OnUnRegistered/OnMessage/OnError calls.
using System;
using Android.App;
using Android.Content;

namespace Gcm.Client {
	public abstract class GcmServiceBase : IntentService {
		readonly string[] senderIds;

		protected GcmServiceBase (params string[] senderIds) : base ("GCMIntentService") {
			this.senderIds = senderIds;
		}

		internal static void RunIntentInService (Context context, Intent intent, Type serviceType) {
			var serviceIntent = new Intent (intent);
			serviceIntent.SetClass (context, serviceType);
			context.StartService (serviceIntent);
		}

		protected override void OnHandleIntent (Intent intent) {
			var context = ApplicationContext;
			switch (intent.Action) {
			case Constants.INTENT_FROM_GCM_REGISTRATION_CALLBACK:
				HandleRegistration (context, intent);
				break;
			case Constants.INTENT_FROM_GCM_MESSAGE:
				OnMessage (context, intent);
				break;
			}
		}

		void HandleRegistration (Context context, Intent intent) {
			string registrationId = intent.GetStringExtra (Constants.EXTRA_REGISTRATION_ID);
			string unregistered = intent.GetStringExtra (Constants.EXTRA_UNREGISTERED);
			string error = intent.GetStringExtra (Constants.EXTRA_ERROR);
			if (registrationId != null) {
				OnRegistered (context, registrationId);
			} else if (unregistered != null) {
				OnUnRegistered (context, unregistered);
			} else if (error == Constants.ERROR_SERVICE_NOT_AVAILABLE) {
				if (OnRecoverableError (context, error))
					GcmClient.Register (context, senderIds);
			} else if (error != null) {
				OnError (context, error);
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
