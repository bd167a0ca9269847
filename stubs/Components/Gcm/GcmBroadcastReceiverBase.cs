// Stand-in for the Gcm.Client component's GcmBroadcastReceiverBase<T>: hands each GCM broadcast to the app's service T.
using Android.App;
using Android.Content;

namespace Gcm.Client {
	public abstract class GcmBroadcastReceiverBase<T> : BroadcastReceiver where T : IntentService {
		public override void OnReceive (Context context, Intent intent) {
			GcmServiceBase.RunIntentInService (context, intent, typeof (T));
		}
	}
}
