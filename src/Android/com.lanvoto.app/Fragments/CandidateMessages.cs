/*
 * Shows the signed-in candidate's messages in a list and keeps that list, the empty-list text and
 * a bottom-bar "delete all" button in step with AppModel. When the messages change, the page
 * resumes or the page becomes user-visible, BindMessages runs. If the page is visible, it marks
 * the messages seen and refreshes the delete-all button, and in every case it updates the empty
 * text. Deleting one message or all messages first asks for confirmation, unless a local "don't
 * remind" setting says to skip asking. After the delete task finishes, the hosting Candidate
 * activity syncs its messages tab. Tapping a saved-search message caches a copy of that search and
 * opens the Search activity to run it.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Android.OS;
using Android.Views;
using Android.Widget;
using LegacyBar.Library.BarActions;

namespace com.lanvoto.app.Fragments
{
    public class CandidateMessages : BaseListFragment
    {
        /// <summary>
        /// Null when the fragment is detached or is hosted by an activity of another type, which is
        /// why every use checks it first.
        /// </summary>
        private Activities.Candidate CandidateActivity
        {
            get { return Activity as Activities.Candidate; }
        }

        /// <summary>
        /// A new adapter is built on each OnActivityCreated, so the DeleteMessageRequested handler
        /// has to be moved from the old instance to the new one.
        /// </summary>
        private CandidateMessagesAdapter _adapter;

        /// <summary>
        /// Records whether AppModel_PropertyChanged is attached, so that OnActivityCreated and
        /// OnResume don't both subscribe it. OnPause clears the flag when it unsubscribes.
        /// </summary>
        private bool _subscribedToAppModel;

        private bool _subscribedToModel;

        /// <summary>
        /// Created the first time messages exist and reused from then on.
        /// </summary>
        private ActionLegacyBarAction _deleteAllAction;

        /// <summary>
        /// Becoming visible marks messages seen. The bottom bar's home action is refreshed in both
        /// directions, so delete-all shows only while this page is the visible one.
        /// </summary>
        public override bool UserVisibleHint
        {
            get
            {
                return base.UserVisibleHint;
            }

            set
            {
                base.UserVisibleHint = value;

                if (value)
                {
                    MarkUnseenMessagesSeen();
                }

                UpdateDeleteAllAction();
            }
        }

        /// <summary>
        /// Returns early without a Candidate activity or bottom bar. On the UI thread, a hidden
        /// page clears the home action. A visible page shows delete-all when there is at least one
        /// message, and clears it when the collection is null or has zero messages.
        /// </summary>
        private void UpdateDeleteAllAction()
        {
            if (CandidateActivity == null || CandidateActivity.BottomActionBar == null)
            {
                return;
            }

            CandidateActivity.RunOnUiThreadIfRequired(() =>
                                                          {
                                                              // Visibility is read when the queued action runs,
                                                              // not when it was queued.
                                                              if (!UserVisibleHint)
                                                              {
                                                                  CandidateActivity.BottomActionBar.ClearHomeAction();
                                                                  return;
                                                              }

                                                              var messages = AppModel.CandidateMessages;

                                                              if (messages != null && messages.Count > 0)
                                                              {
                                                                  if (_deleteAllAction == null)
                                                                  {
                                                                      _deleteAllAction = CreateDeleteAllMessagesAction();
                                                                  }

                                                                  CandidateActivity.BottomActionBar.SetHomeAction(_deleteAllAction);
                                                              }
                                                              else
                                                              {
                                                                  CandidateActivity.BottomActionBar.ClearHomeAction();
                                                              }
                                                          });
        }

        /// <summary>
        /// Set while MarkAllSeen is pending. A call that arrives meanwhile is dropped, not queued.
        /// </summary>
        private bool _isMarkingUnseen;

        /// <summary>
        /// Does nothing when no collection is loaded. The finally block resets the flag even if
        /// MarkAllSeen throws, so later calls can run again.
        /// </summary>
        private async Task MarkUnseenMessagesSeen()
        {
            var messageCollection = AppModel.CandidateMessages;

            if (messageCollection != null && !_isMarkingUnseen)
            {
                _isMarkingUnseen = true;
                try
                {
                    await messageCollection.MarkAllSeen();
                }
                finally
                {
                    _isMarkingUnseen = false;
                }
            }
        }

        /// <summary>
        /// Only a visible page marks messages seen and touches the bottom bar; the empty text is
        /// refreshed either way.
        /// </summary>
        private void BindMessages()
        {
            if (UserVisibleHint)
            {
                LogVerbose("Marking seen messages");
                // The returned task isn't awaited, so binding goes on while the messages are being
                // marked.
                MarkUnseenMessagesSeen();
                UpdateDeleteAllAction();
            }
            UpdateEmptyText();
        }

        /// <summary>
        /// A bar action with the delete icon that runs DeleteAllMessagesAction when tapped.
        /// </summary>
        private ActionLegacyBarAction CreateDeleteAllMessagesAction()
        {
            return new ActionLegacyBarAction(
                Activity,
                DeleteAllMessagesAction,
                Resource.Drawable.delete);
        }

        /// <summary>
        /// Uses its own "don't remind" key, separate from the one for single deletes. Once the box
        /// is ticked and either button is pressed, later taps delete at once without a dialog.
        /// </summary>
        private void DeleteAllMessagesAction()
        {
            const string KEY_DONT_REMIND_ME = "DontRemind_DeleteAllMessages";
            // The default is false, so the first tap always asks.
            bool dontRemind = ClientSettings.GetLocal(KEY_DONT_REMIND_ME, false);

            if (!dontRemind)
            {
                var df = new ConfirmDialogFragment(
                    okResource: Resource.String.yes,
                    cancelResource: Resource.String.no,
                    titleResource: Resource.String.dg_DeleteAllMessagesConfirmDialog_Title,
                    messageResource: Resource.String.dg_DeleteAllMessagesConfirmDialog_Message,
                    dontRemindResource: Resource.String.dontRemind,
                    initialDontRemindChecked: null,
                    isHtmlMessage: false,
                    isResourcedMessage: false);

                df.Ok += (o, e) =>
                             {
                                 LogVerbose("Dialog OK");
                                 // chkDontRemindChecked is a nullable bool and is null when no
                                 // checkbox value was captured, so only an explicit true saves the
                                 // setting.
                                 if (df.chkDontRemindChecked == true)
                                 {
                                     ClientSettings.SetLocal(KEY_DONT_REMIND_ME, true, true);
                                 }

                                 DeleteAllMessages();
                             };

                df.Cancel += (o, e) =>
                                 {
                                     LogVerbose("Dialog Cancel");
                                     // Pressing No with the box ticked still saves the setting, so
                                     // from then on delete-all skips the dialog and deletes
                                     // straight away.
                                     if (df.chkDontRemindChecked == true)
                                     {
                                         ClientSettings.SetLocal(KEY_DONT_REMIND_ME, true, true);
                                     }
                                 };

                df.Show(FragmentManager, string.Empty);
            }
            else
            {
                DeleteAllMessages();
            }
        }

        /// <summary>
        /// Does nothing when no collection is loaded. The continuation runs whether DeleteAll
        /// succeeded or failed. It reads CandidateActivity again because the fragment may have been
        /// detached in the meantime.
        /// </summary>
        private void DeleteAllMessages()
        {
            var coll = AppModel.CandidateMessages;
            if (coll == null)
            {
                return;
            }

            coll.DeleteAll().ContinueWith(
                t =>
                    {
                        var candidateActivity = CandidateActivity;
                        if (candidateActivity != null)
                        {
                            candidateActivity.SyncMessagesTab();
                        }
                    });
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.Fragment_CandidateMessages, container, false);
        }

        /// <summary>
        /// Unhooking the old adapter's event first means only the adapter now bound to the ListView
        /// can request deletes.
        /// </summary>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            if (_adapter != null)
            {
                _adapter.DeleteMessageRequested -= _adapter_DeleteMessageRequested;
            }

            ListView.Adapter = _adapter = new CandidateMessagesAdapter(Activity);

            // Runs after the adapter is set, because UpdateEmptyText reads ListView.EmptyView.
            BindMessages();

            ListView.ItemClick += ListView_ItemClick;

            _adapter.DeleteMessageRequested += _adapter_DeleteMessageRequested;

            if (!_subscribedToAppModel)
            {
                AppModel.PropertyChanged += AppModel_PropertyChanged;
                _subscribedToAppModel = true;
            }
        }

        /// <summary>
        /// The adapter position is passed unchanged to the collection's Delete. After the task
        /// ends, the tab is synced the same way as in DeleteAllMessages.
        /// </summary>
        private void DeleteMessage(int position)
        {
            var coll = AppModel.CandidateMessages;
            if (coll == null)
            {
                return;
            }

            coll.Delete(position).ContinueWith(
                t =>
                    {
                        var candidateActivity = CandidateActivity;
                        if (candidateActivity != null)
                        {
                            candidateActivity.SyncMessagesTab();
                        }
                    });
        }

        /// <summary>
        /// Same confirmation flow as delete-all, with its own key and dialog strings. The Ok
        /// handler captures the position from the moment of the tap.
        /// </summary>
        private void _adapter_DeleteMessageRequested(object sender, int position)
        {
            const string KEY_DONT_REMIND_ME = "DontRemind_DeleteMessage";
            bool dontRemind = ClientSettings.GetLocal(KEY_DONT_REMIND_ME, false);

            if (!dontRemind)
            {
                var df = new ConfirmDialogFragment(
                    okResource: Resource.String.yes,
                    cancelResource: Resource.String.no,
                    titleResource: Resource.String.dg_DeleteMessageConfirmDialog_Title,
                    messageResource: Resource.String.dg_DeleteMessageConfirmDialog_Message,
                    dontRemindResource: Resource.String.dontRemind,
                    initialDontRemindChecked: null,
                    isHtmlMessage: false,
                    isResourcedMessage: false);

                df.Ok += (o, e) =>
                             {
                                 LogVerbose("Dialog OK");
                                 if (df.chkDontRemindChecked == true)
                                 {
                                     ClientSettings.SetLocal(KEY_DONT_REMIND_ME, true, true);
                                 }

                                 DeleteMessage(position);
                             };

                df.Cancel += (o, e) =>
                                 {
                                     LogVerbose("Dialog Cancel");
                                     if (df.chkDontRemindChecked == true)
                                     {
                                         ClientSettings.SetLocal(KEY_DONT_REMIND_ME, true, true);
                                     }
                                 };

                df.Show(FragmentManager, string.Empty);
            }
            else
            {
                DeleteMessage(position);
            }
        }

        /// <summary>
        /// Only a SavedSearchMessage whose SavedSearchID matches a saved search opens anything. For
        /// other message types the ?. gives null, no search matches, and the tap does nothing.
        /// SingleOrDefault throws if two saved searches share an ID.
        /// </summary>
        private void ListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var messageModel = _adapter[e.Position];

            var searchMessage = messageModel.TheMessage as LanvoTo.API.SavedSearchMessage;

            var savedSearchModel = AppModel.SavedJobSearches.SingleOrDefault(
                s => s.ID == searchMessage?.SavedSearchID);

            if (savedSearchModel != null)
            {
                // Sort order is forced to recent-first on the object CloneAPIObject returns. That
                // object is what gets cached, and the Search activity receives only its cache ID
                // under "searchid".
                var clonedSearch = LanvoTo.API.APITypes.CloneAPIObject(savedSearchModel.Search);
                clonedSearch.SortOrder = AppModel.SearchSortOrder_RecentFirst;
                var cacheID = AppModel.AddSearchToCache(clonedSearch);
                var intent = new Android.Content.Intent(Activity, typeof(Activities.Search));
                intent.AddFlags(Android.Content.ActivityFlags.ReorderToFront);
                intent.PutExtra("searchid", cacheID);
                intent.PutExtra("formessage", true);
                intent.PutExtra("autorun", true);

                if (CandidateActivity != null)
                {
                    // When the current override's Source is "PushNotification", null is passed.
                    // Any other case passes a new TrackingInfo with Source "Notification".
                    if (CandidateActivity.TrackingInfoOverride != null && CandidateActivity.TrackingInfoOverride.Source == "PushNotification")
                    {
                        CandidateActivity.SetTrackingInfoOverrideToIntent(intent, null);
                    }
                    else
                    {
                        CandidateActivity.SetTrackingInfoOverrideToIntent(intent, new LanvoTo.API.TrackingInfo() { Source = "Notification" });
                    }
                }

                StartActivity(intent);
            }
        }

        /// <summary>
        /// Stops listening while paused. OnResume subscribes again and rebinds, which picks up any
        /// changes made while the page was paused.
        /// </summary>
        public override void OnPause()
        {
            base.OnPause();
            AppModel.PropertyChanged -= AppModel_PropertyChanged;
            _subscribedToAppModel = false;
        }

        public override void OnResume()
        {
            base.OnResume();

            if (!_subscribedToAppModel)
            {
                AppModel.PropertyChanged += AppModel_PropertyChanged;
                _subscribedToAppModel = true;
            }

            BindMessages();
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // The adapter is disposed along with the view; the next OnActivityCreated builds a
            // fresh one.
            _adapter?.Dispose();
        }

        private void AppModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Events can still arrive when the fragment isn't attached. The handlers below need
            // Activity and ListView, so such events are ignored.
            if (!IsAdded)
            {
                return;
            }

            if (e.PropertyName == "LoadingCandidateMessages")
            {
                UpdateEmptyText();
            }
            else if (e.PropertyName == "CandidateMessages")
            {
                LogVerbose("AppModel.CandidateMessages changed.  New count: {0}",
                           AppModel.CandidateMessages != null ? AppModel.CandidateMessages.Count.ToString() : "[null]");

                BindMessages();
            }
        }

        /// <summary>
        /// Can be reached from PropertyChanged on any thread, so it re-posts itself to the main
        /// looper before touching views. A signed-in user sees error, then busy, then loaded, in
        /// that order of precedence. Without a user it shows busy or not-signed-in, and a load
        /// error is not shown.
        /// </summary>
        private void UpdateEmptyText()
        {
            if (Looper.MyLooper() != Activity.MainLooper)
            {
                RunOnUiThread(() => UpdateEmptyText());
                return;
            }

            // The layout's empty view must be a TextView, or this cast throws.
            var emptyView = (TextView)ListView.EmptyView;

            if (AppModel.SignedInCandidate != null)
            {
                if (AppModel.CandidateMessagesException != null)
                {
                    emptyView.SetText(Resource.String.list_empty_candidateMessages_error);
                }
                else
                {
                    if (AppModel.LoadingCandidateMessages)
                    {
                        emptyView.SetText(Resource.String.list_empty_candidateMessages_busy);
                    }
                    else
                    {
                        emptyView.SetText(Resource.String.list_empty_candidateMessages_loaded);
                    }
                }
            }
            else
            {
                if (AppModel.LoadingCandidateMessages)
                {
                    emptyView.SetText(Resource.String.list_empty_candidateMessages_busy);
                }
                else
                {
                    emptyView.SetText(Resource.String.list_empty_candidateMessages_notSignedIn);
                }
            }
        }
    }
}
