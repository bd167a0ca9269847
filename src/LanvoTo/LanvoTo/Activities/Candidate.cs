/*
 * Runs a three-page tab pager for the signed-in candidate, keeping each tab's title, progress
 * spinner and the bottom action bar in step with the shared AppModel and Client state. The pages
 * are, in adapter order, saved searches (0), messages (1) and the candidate main page (2), and
 * every hard-coded index in this class depends on that order. On resume it subscribes to property
 * changes from both models and resyncs everything; on pause it unsubscribes. Each change handler
 * moves to the UI thread and calls only the Sync method for the property it names. The opening tab
 * is chosen from an "Action" extra, from sign-in and unread-message state, and from deep links
 * handled in OnNewIntent.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;
using PagerSlidingTabStrip;
using LanvoTo.API;
using LegacyBar.Library.BarActions;
using com.lanvoto.app.Fragments;
using com.lanvoto.app.Views;
using Android.Net;

namespace com.lanvoto.app.Activities
{
    /// <summary>
    /// SingleTop means a matching intent that arrives while this activity is already on top goes to
    /// OnNewIntent instead of creating a new instance. The filter accepts VIEW intents with this
    /// scheme and host.
    /// </summary>
    [Activity(Label = "@string/AppName", LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
    [IntentFilter(new[] { Android.Content.Intent.ActionView }, Categories = new[] { Android.Content.Intent.CategoryDefault }, DataScheme = "com.lanvoto.app", DataHost = IntentDataHost)]
    [Preserve(AllMembers = true)]
    public class Candidate : BaseFragmentActivity
    {
        // Used both by the IntentFilter attribute and by the host check in OnNewIntent, so the two
        // always agree.
        public const string IntentDataHost = "Candidate";
        public const int CandActivityRequestCode = 20;

        // Static, so it is shared by every instance. IsActive is true between TrackResumed and
        // TrackPaused.
        internal static readonly ActivityTracker Tracker = new ActivityTracker();

        int _shortAnimTime;
        TabItemWithProgress _candidateMainTab;
        TabItemWithProgress _savedSearchesTab;
        TabItemWithProgress _candidateMessagesTab;
        PagerSlidingTabStrip.PagerSlidingTabStrip _tabs;
        ViewPager _viewPager;
        LegacyBarAction _refreshAction;

        protected override void TrackResumed()
        {
            Tracker.IsActive = true;
        }

        protected override void TrackPaused()
        {
            Tracker.IsActive = false;
        }

        protected override bool HasBottomActionBar
        {
            get { return true; }
        }

        protected override int GetContentViewID()
        {
            return Resource.Layout.ActivityCandidateMain;
        }

        protected override void OnStop()
        {
            RemoveRequestManagerErrorHandler();

            base.OnStop();
        }

        protected override void OnCreated(Bundle savedInstanceState)
        {
            _shortAnimTime = Resources.GetInteger(Android.Resource.Integer.ConfigShortAnimTime);

            _tabs = FindViewById<PagerSlidingTabStrip.PagerSlidingTabStrip>(Resource.Id.tabs);
            _viewPager = FindViewById<ViewPagerEx>(Resource.Id.viewPager);

            // Must run before the adapter is built, because the array below reads the tab fields;
            // run later, the adapter would receive nulls.
            InitTabs();

            // This array order fixes the page indices (0 saved searches, 1 messages, 2 candidate
            // main) that the refresh switch, SetCurrentItem calls and
            // EnsureLastTabVisibleIfSelected rely on.
            _viewPager.Adapter = new TabItemFragmentPagerAdapter(
                this, 
                SupportFragmentManager,
                new[] { _savedSearchesTab, _candidateMessagesTab, _candidateMainTab });

            // Only the second factory argument is supplied, and it builds text tabs from the
            // TextTab layout.
            _tabs.SetViewPager(_viewPager, new CustomTabProviderFactory(
                null,
                (c, a) => new TextTabProvider(c, a, Resource.Layout.TextTab),
                null));

            // Refreshes whatever the current page shows. On page 2 the candidate is reloaded
            // first, and saved searches and messages refresh only after that completes through
            // Then.
            _refreshAction = new ActionLegacyBarAction(this, () =>
            {
                switch (_viewPager.CurrentItem)
                {
                    case 0: AppModel.RefreshSavedSearches(); break;
                    case 1: AppModel.RefreshCandidateMessages(); break;
                    case 2:
                        AppModel
                            .RefreshSignedInCandidate()
                            .Then(() =>
                                {
                                    AppModel.RefreshSavedSearches();
                                    AppModel.RefreshCandidateMessages();
                                });
                        break;
                }
            }, Resource.Drawable.abs__ic_menu_moreoverflow_normal_holo_dark);

            // Only this bottom-bar action refreshes; GetActionBarActions removes the menu refresh
            // item.
            BottomActionBar.AddAction(_refreshAction);

            // An "Action" extra of "Messages", in any letter case, opens page 1; any other Action
            // value keeps the default page. With no extra, no signed-in candidate opens page 2,
            // and unread messages open page 1.
            if (Intent.HasExtra("Action"))
            {
                var actionRequestedFromIntent = Intent.GetStringExtra("Action");
                if ("Messages"
                    .Equals(actionRequestedFromIntent, 
                            StringComparison.InvariantCultureIgnoreCase))
                {
                    _tabs.SetCurrentItem(1, true);
                }
            }
            else
            {
                if (AppModel.SignedInCandidate == null)
                {
                    _tabs.SetCurrentItem(2, true);
                }
                else if (AppModel.CandidateMessages != null && 
                         AppModel.CandidateMessages.HasUnreadMessages)
                {
                    _tabs.SetCurrentItem(1, true);
                }
            }

            // On first creation the launching intent is passed through the deep-link handling. On
            // recreation from saved state this is skipped, so a path such as /enableallpush is not
            // acted on again.
            if (savedInstanceState == null)
                OnNewIntent(Intent);
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);

            LogVerbose("Intent data: {0}", intent.DataString);

            var data = intent.Data;

            if (data == null)
                return;

            if (data.Scheme != "com.lanvoto.app")
                return;

            if (data.Host != IntentDataHost)
                return;

            if ("/messages".Equals(data.Path, StringComparison.InvariantCultureIgnoreCase))
            {
                _tabs.SetCurrentItem(1, true);
            }
            else if ("/enableallpush".Equals(data.Path, StringComparison.InvariantCultureIgnoreCase))
            {
                AppModel.Instance.EnablePushNotificationsOnAllSearches();
            }
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Handlers are attached only while the activity is resumed. The Sync calls that follow
            // catch up on any change that happened while it was paused.
            AppModel.PropertyChanged += AppModel_PropertyChanged;
            Client.PropertyChanged += Client_PropertyChanged;

            SyncCandidateTab();
            SyncSavedSearchTab();
            SyncMessagesTab();
            SyncBottomActionBar();
        }

        protected override void OnPause()
        {
            base.OnPause();

            AppModel.PropertyChanged -= AppModel_PropertyChanged;
            Client.PropertyChanged -= Client_PropertyChanged;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Removing a handler that is no longer attached is a no-op for C# events, so repeating
            // the OnPause removal here is harmless.
            AppModel.PropertyChanged -= AppModel_PropertyChanged;
            Client.PropertyChanged -= Client_PropertyChanged;
        }

        // Client events can arrive off the UI thread, so the work is marshalled first. An empty
        // property name or CandidateIsSigningIn resyncs the candidate tab; a null name matches
        // neither check.
        void Client_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RunOnUiThreadIfRequired(() =>
            {
                if ("".Equals(e.PropertyName) ||
                    "CandidateIsSigningIn".Equals(e.PropertyName))
                {
                    SyncCandidateTab();
                }
            });
        }

        // Yields every base action except the menu refresh item, leaving the bottom-bar refresh
        // added in OnCreated as the only one.
        protected override IEnumerable<LegacyBarAction> GetActionBarActions()
        {
            foreach (var a in base.GetActionBarActions())
            {
                var menuAction = a as MenuItemLegacyBarAction;

                if (menuAction != null && menuAction.MenuItemId == Resource.Id.menu_refresh)
                    continue;

                yield return a;
            }
        }

        // Each tab item pairs a fragment type with its default title resource.
        protected void InitTabs()
        {
            _candidateMainTab = new TabItemWithProgress(this, typeof(CandidateMain), Resource.String.CandidateMain, true);
            _savedSearchesTab = new TabItemWithProgress(this, typeof(SavedSearches), Resource.String.SavedSearches, true);
            _candidateMessagesTab = new TabItemWithProgress(this, typeof(CandidateMessages), Resource.String.CandidateMessages, true);
        }

        // Title precedence: the display name if signed in, otherwise SigningIn, then
        // LoadingProfile, then the plain title. The spinner is set separately, showing while
        // either loading or signing in, so a signed-in name can appear with a spinner during a
        // reload.
        void SyncCandidateTab()
        {
            var candidate = AppModel.SignedInCandidate;

            if (candidate != null)
                _candidateMainTab.TitleString = candidate.DisplayName;
            else if (Client.CandidateIsSigningIn)
                _candidateMainTab.TitleResource = Resource.String.SigningIn;
            else if (AppModel.LoadingSignedInCandidate)
                _candidateMainTab.TitleResource = Resource.String.LoadingProfile;
            else
                _candidateMainTab.TitleResource = Resource.String.CandidateMain;

            _candidateMainTab.InProgress = AppModel.LoadingSignedInCandidate || Client.CandidateIsSigningIn;

            if (_candidateMainTab.InProgress)
            {
                // A longer title such as a display name can widen the last tab, so it is scrolled
                // back into view.
                EnsureLastTabVisibleIfSelected();
            }
        }

        // The last page is index Count - 1, which is 2 here (the candidate tab). Post defers the
        // full right scroll to a later pass of the UI message loop, after the current title change
        // has been handled.
        void EnsureLastTabVisibleIfSelected()
        {
            if (_viewPager.CurrentItem == _viewPager.Adapter.Count - 1)
            {
                _tabs.Post(() => _tabs.FullScroll(FocusSearchDirection.Right));
            }
        }

        // With no list loaded, the title shows the error text if an exception was recorded and the
        // plain title otherwise. While loading or deleting, the plain title is shown without a
        // count. Otherwise the count is appended; for example, 3 searches gives the SavedSearches
        // string followed by " (3)".
        void SyncSavedSearchTab()
        {
            if (AppModel.SavedJobSearches == null)
            {
                if (AppModel.SavedJobSearchException != null)
                {
                    _savedSearchesTab.TitleResource = Resource.String.CouldNotLoadSearches;
                }
                else
                {
                    _savedSearchesTab.TitleResource = Resource.String.SavedSearches;
                }
            }
            else if (AppModel.LoadingSavedJobSearches ||
                     AppModel.DeletingSavedJobSearch)
            {
                _savedSearchesTab.TitleResource = Resource.String.SavedSearches;
            }
            else
            {
                _savedSearchesTab.TitleString = 
                    Resources.GetString(Resource.String.SavedSearches) + 
                    string.Format(" ({0})", AppModel.SavedJobSearches.Count);
            }

            _savedSearchesTab.InProgress = AppModel.LoadingSavedJobSearches || AppModel.DeletingSavedJobSearch;

            // Unlike SyncCandidateTab, this runs whether or not a spinner is showing.
            EnsureLastTabVisibleIfSelected();
        }

        // Internal and self-marshalling, so it can be called from other threads. For a signed-in
        // candidate the checks run in order: error, then loading, then unread. For example, 4
        // unread fills the Unread format with 4, while none unread fills the NoUnread format with
        // the total, or "none" when the total is 0.
        internal void SyncMessagesTab()
        {
            RunOnUiThreadIfRequired(() =>
                {
                    if (AppModel.SignedInCandidate != null)
                    {
                        var msgs = AppModel.CandidateMessages;

                        if (AppModel.CandidateMessagesException != null)
                        {
                            _candidateMessagesTab.TitleResource = Resource.String.CouldNotLoadMessages;
                        }
                        else if (AppModel.LoadingCandidateMessages)
                        {
                            _candidateMessagesTab.TitleResource = Resource.String.CandidateMessages;
                        }
                        else if(msgs.HasUnreadMessages)
                        {
                            _candidateMessagesTab.TitleString = string.Format(
                                Resources.GetString(Resource.String.CandidateMessages_Unread),
                                msgs.UnreadMessageCount);
                        }
                        else
                        {
                            _candidateMessagesTab.TitleString = string.Format(
                                Resources.GetString(Resource.String.CandidateMessages_NoUnread),
                                (msgs.Count == 0) ? "none" : msgs.Count.ToString());
                        }
                    }
                    else if (AppModel.CandidateMessagesException != null)
                    {
                        _candidateMessagesTab.TitleResource = Resource.String.CouldNotLoadMessages;
                    }
                    else
                    {
                        _candidateMessagesTab.TitleResource = Resource.String.CandidateMessages;
                    }

                    // The null check lets the spinner be computed even when no message list
                    // exists.
                    _candidateMessagesTab.InProgress = AppModel.LoadingCandidateMessages || 
                                                       (AppModel.CandidateMessages != null && 
                                                        AppModel.CandidateMessages.DeletingMessage);

                    EnsureLastTabVisibleIfSelected();
                });
        }

        // The bar is shown only while a candidate is signed in. The early return skips setting
        // Visibility when it already matches.
        void SyncBottomActionBar()
        {
            var show = AppModel.SignedInCandidate != null;

            if ((BottomActionBar.Visibility == ViewStates.Visible) == show)
                return;

            BottomActionBar.Visibility = show ? ViewStates.Visible : ViewStates.Gone;
        }

        // Runs on the UI thread and resyncs only what the named property affects. If a candidate
        // becomes signed in and the activity was started with "forsignin" set, it finishes before
        // any sync.
        void AppModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RunOnUiThreadIfRequired(() =>
                {
                    if ("SignedInCandidate".Equals(e.PropertyName))
                    {
                        if (AppModel.SignedInCandidate != null)
                        {
                            if (Intent != null && Intent.GetBooleanExtra("forsignin", false))
                            {
                                // Close this activity to return to the one that launched it.
                                Finish();
                                return;
                            }
                        }

                        SyncCandidateTab();
                        SyncBottomActionBar();
                    }
                    else if ("LoadingSignedInCandidate".Equals(e.PropertyName))
                    {
                        SyncCandidateTab();
                        SyncBottomActionBar();
                    }
                    else if ("SavedJobSearches".Equals(e.PropertyName) ||
                             "LoadingSavedJobSearches".Equals(e.PropertyName) ||
                             "DeletingSavedJobSearch".Equals(e.PropertyName))
                    {
                        SyncSavedSearchTab();
                    }
                    else if ("CandidateMessages".Equals(e.PropertyName) ||
                             "LoadingCandidateMessages".Equals(e.PropertyName))
                    {
                        SyncMessagesTab();
                    }
                });
        }

        internal void SignInComplete()
        {
        }
    }
}
