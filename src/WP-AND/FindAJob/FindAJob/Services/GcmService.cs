using System.Linq;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Webkit;
using Android.Widget;
using Gcm.Client;
using LanvoTo.API;
using Android.Support.V4.App;
using System.Threading.Tasks;
using Android.Support.V4.Content;
using Android.Graphics;
using System.Net.Http;
using ModernHttpClient;
using Android.Preferences;

namespace com.lanvoto.app.Services
{
	[Service]
	public partial class GcmService : GcmServiceBase
	{
		private static Task _currentTask = null;

		public GcmService() : base(GcmBroadcastReceiver.SENDER_IDS) { }

		protected override void OnRegistered(Context context, string registrationId)
		{
			Logger.LogVerbose("(GcmService) Registration ID: {0}", registrationId);
			AppModel.Instance.GCMRegistrationID = registrationId;
		}

		protected override void OnUnRegistered(Context context, string registrationId)
		{
			Logger.LogVerbose("(GcmService) Unregistered ID: {0}", registrationId);
			AppModel.Instance.GCMRegistrationID = null;
		}

		protected override void OnMessage(Context context, Intent intent)
		{
			Logger.LogVerbose("(GcmService) Received message");
			if (_currentTask != null) {
				Logger.LogVerbose("Ignoring as last message has not yet been processed");
				return;
			}

			if (!AppModel.EnablePushNotifications) {
				Logger.LogVerbose("Push notifications are disabled in-app, ignoring.");
				return;
			}

			if (intent != null && intent.Extras != null) {
				string notificationType = intent.Extras.GetString("JSNotification");

				switch (notificationType) {
				case "NewMessages":
					_currentTask = GetNewMessagesAndNotifyIfNeeded();
					if (_currentTask.IsCanceled || _currentTask.IsCompleted || _currentTask.IsFaulted)
						_currentTask = null;
					break;
				}
			}
		}

		private PendingIntent GetDeletePendingIntent(SavedSearchMessage[] searchNotifications) {
			Intent actionIntent = new Intent (this, typeof (NotificationActionService));
			actionIntent.PutExtra ("MSGIDs", searchNotifications.Select (s => s.ID).ToArray ());
			actionIntent.SetAction ("JSACTION_Delete");
			return PendingIntent.GetService(this, 0, actionIntent, PendingIntentFlags.CancelCurrent);
		}
		private PendingIntent GetDisablePendingIntent(SavedSearchMessage[] searchNotifications) {
			Intent actionIntent = new Intent (this, typeof (NotificationActionService));
			actionIntent.PutExtra ("MSGIDs", searchNotifications.Select (s => s.ID).ToArray ());
			actionIntent.SetAction ("JSACTION_Disable");
			return PendingIntent.GetService(this, 0, actionIntent, PendingIntentFlags.CancelCurrent);
		}
		private PendingIntent GetMarkReadPendingIntent(SavedSearchMessage[] searchNotifications) {
			Intent actionIntent = new Intent (this, typeof (NotificationActionService));
			actionIntent.PutExtra ("MSGIDs", searchNotifications.Select (s => s.ID).ToArray ());
			actionIntent.SetAction ("JSACTION_MarkRead");
			return PendingIntent.GetService(this, 0, actionIntent, PendingIntentFlags.CancelCurrent);
		}

		protected override bool OnRecoverableError(Context context, string errorId)
		{
			Logger.LogError("(GcmService) Recoverable error (id: {0})", errorId);
			return true;
		}

		protected override void OnError(Context context, string errorId)
		{
			Logger.LogError("(GcmService) Serious error (id: {0})", errorId);
		}
	}
}
