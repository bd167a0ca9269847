using System;
using System.Linq;
using System.Threading.Tasks;
using Android.Graphics;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;

using LanvoTo.API;
using Android.Support.V4.App;
using Android.Util;

namespace com.lanvoto.app.Services
{
	[Service]
	public class NotificationActionService : IntentService
	{
		public const string KEY_IDS = "MSGIDs";
		public const string ACTION_MARKREAD = "JSACTION_MarkRead";
		public const string ACTION_DISABLE = "JSACTION_Disable";
		public const string ACTION_DELETE = "JSACTION_Delete";

		protected override void OnHandleIntent(Intent intent)
		{
			Logger.LogVerbose("NotificationActionService is handling an intent");

			//Clear the notification. We can't just dismiss it, as we want ot be able to click "Yes" or "No"
			//and not have it go away.
			try
			{
				var notificationManager = GetSystemService(Context.NotificationService) as NotificationManager;
				// Only the notification with ID 1 is cleared, and failures are ignored so the
				// action still runs.
				notificationManager.Cancel(1);
			}
			catch (Exception)
			{

			}

			var messageIDs = intent.GetStringArrayExtra(KEY_IDS);
			if (messageIDs == null || messageIDs.Length == 0)
				return;

			// IntentService runs this on a worker thread and stops once OnHandleIntent returns, so
			// the async work is waited on here rather than left running.
			HandleIntentAsync(intent.Action, messageIDs).Wait();
		}

		private async Task HandleIntentAsync(string action, string[] messageIDs)
		{
			try
			{
				//Wait for core data and also for JSA Signed In to complete.
				Logger.LogVerbose("Waiting for core data task");
				await AppModel.Instance.CoreDataTask;
				Logger.LogVerbose("Waiting for Signed in Candidate task");
				await AppModel.Instance.SignedInCandidateTask;
				Logger.LogVerbose("Waiting for Saved Searches task");
				await AppModel.Instance.SavedJobSearchesTask;
				//Also, call through to refresh messages.
				Logger.LogVerbose("Waiting for Candidate Messages task");
				await AppModel.Instance.RefreshCandidateMessages();

				Logger.LogVerbose("IDs are: {0}", string.Join(", ", messageIDs));

				if (AppModel.Instance.CandidateMessages == null)
					return;

				// Unknown actions do nothing beyond the refresh above.
				switch (action)
				{
					case ACTION_MARKREAD:
						Logger.LogVerbose("Marking notifications read...");
						await AppModel.Instance.CandidateMessages.MarkRead(messageIDs);
						await AppModel.Instance.RefreshCandidateMessages();
						break;
					case ACTION_DISABLE:
						Logger.LogVerbose("Disabling notifications for saved searches...");
						//We need to find all the messages, and grab the Saved Search IDs, then disable alerts
						//by clearing the push configuration items and calling save.
						var msgs = from m in AppModel.Instance.CandidateMessages where m.TheMessage is SavedSearchMessage select m;
						var savedSearchMessages = (from m in msgs 
									  join s in messageIDs on m.TheMessage.ID equals s select (LanvoTo.API.SavedSearchMessage)m.TheMessage).ToArray();
						// A saved search linked to several of the given messages (or to a repeated
						// ID) is yielded once per match, so it is saved more than once.
						var savedSearches = from s in AppModel.Instance.SavedJobSearches
											join m in savedSearchMessages on s.ID equals m.SavedSearchID select s;
						foreach(var s in savedSearches)
						{
							s.PushNotifyConfiguration = null;
							await s.SaveAlerts();
						}
						
						//Now delete the notification(s)
						await AppModel.Instance.CandidateMessages.Delete(messageIDs);

						//And refresh the messages list.
						await AppModel.Instance.RefreshCandidateMessages();
						break;
					case ACTION_DELETE:
						Logger.LogVerbose("Deleting notifications...");
						await AppModel.Instance.CandidateMessages.Delete(messageIDs);
						await AppModel.Instance.RefreshCandidateMessages();
						break;
				}
			}
			catch (Exception ex)
			{
				// Any failure is logged and swallowed; later steps are skipped, so if SaveAlerts
				// throws, the messages are not deleted.
				Logger.LogException(ex);
			}
		}
	}
}
