/*
 * Handles GCM callbacks. Registration ids are stored in or cleared from AppModel. A push whose
 * JSNotification extra is NewMessages starts one background run, which waits for app data and
 * sign-in, reloads messages and keeps the new saved-search ones. The run then checks the
 * allowed-hours window and posts one notification that opens Splash, with extras that depend on
 * whether a single matching saved search was found. Three action buttons send the message ids to
 * NotificationActionService under separate intent actions. The static _currentTask stops runs from
 * overlapping: OnMessage sets it, and the run clears it when it ends.
 */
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
using Android.Graphics;
using System.Net.Http;
using Android.Preferences;

namespace com.lanvoto.app.Services
{
	[Service]
	public partial class GcmService : GcmServiceBase
	{
		/// <summary>
		/// Non-null while a run is in progress, and OnMessage drops pushes until it is cleared. It
		/// is static, so it spans every instance of the service.
		/// </summary>
		private static Task _currentTask = null;

		/// <summary>
		/// Registers with the same sender ids the receiver exposes.
		/// </summary>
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
			// A push that arrives during a run is dropped, not queued.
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

				// Only this extra decides the work. A missing value or any type other than
				// NewMessages matches no case and does nothing.
				switch (notificationType) {
				case "NewMessages":
					_currentTask = GetNewMessagesAndNotifyIfNeeded();
					// If the run finished synchronously, for example by returning or throwing
					// before any await suspended, its finally block cleared _currentTask before
					// this assignment stored the task again. Resetting here stops a finished task
					// from blocking every later push.
					if (_currentTask.IsCanceled || _currentTask.IsCompleted || _currentTask.IsFaulted)
						_currentTask = null;
					break;
				}
			}
		}

		private async Task GetNewMessagesAndNotifyIfNeeded()
		{
			try {
				// Waits for the core data and sign-in tasks first. With no signed-in candidate it
				// stops before loading any messages.
				await AppModel.Instance.CoreDataTask;
				await AppModel.Instance.SignedInCandidateTask;
				if (AppModel.Instance.SignedInCandidate == null) {
					Logger.LogVerbose("(GcmService) No candidate signed in, ignoring.");
					return;
				}
				// Saved searches are awaited here because the single-message case below looks up
				// the search by ID in them.
				await AppModel.Instance.SavedJobSearchesTask;

				var messages = await MessageCollectionModel.Load();
				AppModel.Instance.RefreshCandidateMessages();
				// Only new messages that are SavedSearchMessage count; all others are skipped.
				var newMessages = messages.Where(m => m.IsNew && m.TheMessage is SavedSearchMessage).Select(m => (SavedSearchMessage)m.TheMessage).ToArray();
				if (newMessages.Length == 0) {
					Logger.LogVerbose("(GcmService) No new messages.");
					return;
				}

				// AllowPushBetween holds a start and an end time of day, and notifying is allowed
				// from start inclusive up to end exclusive. If start <= end the window lies within
				// one day, so 08:00 to 20:00 blocks a 21:30 push. Otherwise it wraps midnight, so
				// 22:00 to 07:00 allows 23:00 and 06:30 but blocks 12:00. Equal times make an
				// empty window, so nothing is notified. A null value means no limit.
				var allowBetween = AppModel.AllowPushBetween;
				if (allowBetween != null) {
					var now = System.DateTime.Now.TimeOfDay;
					var allowed = allowBetween[0] <= allowBetween[1]
						? now >= allowBetween[0] && now < allowBetween[1]
						: now >= allowBetween[0] || now < allowBetween[1];
					if (!allowed) {
						Logger.LogVerbose("(GcmService) Within quiet hours, not notifying.");
						return;
					}
				}

				// A saved search is looked up only when there is exactly one new message. With
				// several messages, no loaded searches or no search matching the SavedSearchID,
				// savedSearch stays null and the multi form is used. For example, one message
				// whose search is not in the list shows the multi title with a count of 1.
				var single = newMessages.Length == 1;
				var savedSearch = single && AppModel.Instance.SavedJobSearches != null
					? AppModel.Instance.SavedJobSearches.FirstOrDefault(s => s.ID == newMessages[0].SavedSearchID)
					: null;

				var intent = new Intent(this, typeof(com.lanvoto.app.Activities.Splash));
				// NewTask lets a service context start an activity. ClearTop closes activities
				// above an existing Splash in its task.
				intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
				intent.PutExtra("trackingInfo", APITypes.ToString(new TrackingInfo { Source = "PushNotification" }));

				var builder = new NotificationCompat.Builder(this);
				if (savedSearch != null) {
					// In the single case the extras carry the serialized search and the formessage
					// flag, and the notification shows the search's name and the message text.
					intent.PutExtra("SavedSearch", APITypes.ToString(savedSearch.Search));
					intent.PutExtra("formessage", true);
					builder.SetContentTitle(savedSearch.Name);
					builder.SetContentText(newMessages[0].Text);
				} else {
					intent.PutExtra("Action", "Messages");
					builder.SetContentTitle(GetString(Resource.String.Notification_SavedSearch_Multi_Title));
					// Counts distinct saved searches, not messages: three messages from searches
					// 5, 5 and 9 give 2.
					builder.SetContentText(string.Format(GetString(Resource.String.Notification_SavedSearch_Multi_Content), newMessages.Select(m => m.SavedSearchID).Distinct().Count()));
				}

				builder.SetSmallIcon(Resource.Drawable.ic_action_candidate_notify);
				builder.SetAutoCancel(true);
				// Request code 0 with UpdateCurrent makes a later notification reuse this
				// PendingIntent and replace its extras, so a tap opens with the newest data.
				builder.SetContentIntent(PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.UpdateCurrent));
				// Without a non-empty NotificationSound, no sound is set on the builder.
				if (!string.IsNullOrEmpty(AppModel.NotificationSound))
					builder.SetSound(Android.Net.Uri.Parse(AppModel.NotificationSound));

				// Each button carries the ids of all new messages, not just the first. The labels
				// switch between single and multi wording on the same single flag.
				builder.AddAction(Resource.Drawable.ic_action_check_all, GetString(single ? Resource.String.Notification_Action_Single_MarkRead : Resource.String.Notification_Action_Multi_MarkRead), GetMarkReadPendingIntent(newMessages));
				builder.AddAction(Resource.Drawable.ic_action_clear, GetString(single ? Resource.String.Notification_Action_Single_Disable : Resource.String.Notification_Action_Multi_Disable), GetDisablePendingIntent(newMessages));
				builder.AddAction(Resource.Drawable.ic_action_delete, GetString(single ? Resource.String.Notification_Action_Single_Delete : Resource.String.Notification_Action_Multi_Delete), GetDeletePendingIntent(newMessages));

				var manager = (NotificationManager)GetSystemService(Context.NotificationService);
				// The id is fixed at 1, so each new notification replaces the previous one instead
				// of stacking.
				manager.Notify(1, builder.Build());
			} catch (System.Exception ex) {
				Logger.LogError("(GcmService) Failed to get new messages, exception follows");
				Logger.LogException(ex);
			} finally {
				// Runs on every exit path, including early returns and exceptions, so the next
				// push is accepted.
				_currentTask = null;
			}
		}

		/// <summary>
		/// The three helpers differ only in the intent action. PendingIntent identity includes the
		/// action, so the Delete, Disable and MarkRead buttons get separate PendingIntents even
		/// though they share request code 0. CancelCurrent first cancels any earlier one with the
		/// same action, so the button on the replaced notification stops firing.
		/// </summary>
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

		/// <summary>
		/// Logs the error and returns true whatever errorId is.
		/// </summary>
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
