/*
 * An Android activity hosting one job search: a pager with a parameters tab and a results tab,
 * plus a second legacy action bar whose search, refresh and save buttons change with the current
 * page and sign-in state. On creation, and on each new intent, it reads a search model ID from the
 * "searchid" extra, falling back to the last or default search. It loads that model from the app
 * cache and subscribes to its property changes. When the model starts loading a page, the results
 * tab is revealed and the pager moves to it. Resetting a search, or copying a saved one, adds a
 * new cached search and goes through OnNewIntent, so the running instance switches models in
 * place.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime;
using System.Runtime.Serialization;
using System.Xml;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using Android.Widget;
using LegacyBar.Library.Bar;
using LegacyBar.Library.BarActions;
using PagerSlidingTabStrip;

using com.lanvoto.app.Fragments;
using LanvoTo.API;

using ViewPagerEx = com.lanvoto.app.Views.ViewPagerEx;
using System.Collections;
namespace com.lanvoto.app.Activities
{
    /// <summary>
    /// SingleTask launch mode makes a later launch reach the running instance through OnNewIntent,
    /// not a new activity. The intent filter lets a view intent with scheme com.lanvoto.app and
    /// host Search open the activity.
    /// </summary>
    [Activity(
        Label = "@string/AppName",
        WindowSoftInputMode = SoftInput.StateHidden,
        LaunchMode = LaunchMode.SingleTask,
        Exported = true
        )]
    [IntentFilter(
        new string[] { Intent.ActionView },
        Categories = new string[] { Intent.CategoryDefault },
        DataScheme = "com.lanvoto.app",
        DataHost = "Search"
        )]
    [Android.Runtime.PreserveAttribute(AllMembers = true)]
    public class Search
        : BaseFragmentActivity
    {
        // Same value as the DataHost in the intent filter above.
        public const string IntentDataHost = "Search";

        private SearchModel _searchModel;
        private ViewPagerEx _viewPager;
        private PagerSlidingTabStrip.PagerSlidingTabStrip _tabs;
        private TabItemFragmentPagerAdapter _tabAdapter;
        // Set from the "autorun" extra. When true, the results tab starts visible and Back leaves
        // the activity instead of returning to the parameters page. OnDestroy clears the extra in
        // the intent.
        private bool _autoRunSearch;
        private ActionLegacyBarAction _saveAction;
        // Each Added flag records whether its action is currently on _searchActionBar, so the Add
        // and Remove helpers can be called repeatedly without adding or removing twice.
        private bool _saveActionAdded;
        private ActionLegacyBarAction _searchAction;
        private bool _searchActionAdded;
        private ActionLegacyBarAction _refreshAction;
        private bool _refreshActionAdded;
        private LegacyBar.Library.Bar.LegacyBar _searchActionBar;
        // Page 0 of the pager.
        private TabItem _searchTab;
        // Page 1 of the pager; hidden until results exist or a load starts.
        private SearchResultsTabItem _searchResultsTab;

        // Shared by all instances; IsActive is true from resume until pause.
        internal static readonly ActivityTracker Tracker = new ActivityTracker();
        protected override void TrackResumed()
        {
            Tracker.IsActive = true;
        }

        protected override void TrackPaused()
        {
            Tracker.IsActive = false;
        }

        public ViewPagerEx ViewPager { get { return _viewPager; } }
        internal SearchResults ResultsFragment { get; set; }
        internal SearchParameters ParametersFragment { get; set; }

        internal LegacyBar.Library.Bar.LegacyBar SearchActionBar { get { return _searchActionBar; } }

        // Starts hidden with a placeholder title and draws its tab from its own layout, not from
        // the title text.
        private class SearchResultsTabItem
            : TabItem
        {
            private SearchModel _searchModel;

            internal SearchModel SearchModel
            {
                get { return _searchModel; }
                set
                {
                    SetProperty(ref _searchModel, value);
                }
            }

            public SearchResultsTabItem(Context context, SearchModel searchModel)
                : base(context, typeof(SearchResults), "temp", false)
            {
                context.ThrowIfNull("context");
                // Written to the field directly, so construction raises no PropertyChanged; the
                // property setter raises it only when the model actually changes.
                _searchModel = searchModel;
            }

            public override View GetTab(PagerSlidingTabStrip.PagerSlidingTabStrip owner, ViewGroup root, int position, View recycled = null)
            {
                // A recycled RelativeLayout is returned as is. Otherwise the layout is inflated
                // against root without attaching it, leaving the strip to add it.
                var recycledReal = recycled as RelativeLayout;
                if (recycledReal != null)
                {
                    return recycledReal;
                }
                else
                {
                    var inflater = Context.GetLayoutInflater();
                    return inflater.Inflate(Resource.Layout.searchactivity_resultstab, root, false);
                }
            }

            /// <summary>
            /// Copies the strip's text size, typeface and colour onto the custom tab's title.
            /// Returns false when the view has no search_title text view.
            /// </summary>
            public override bool UpdateTabStyle(View view, PagerSlidingTabStrip.PagerSlidingTabStrip owner, int position)
            {
                var tvTitle = view.FindViewById<TextView>(Resource.Id.search_title);
                if (tvTitle != null)
                {
                    tvTitle.SetTextSize(ComplexUnitType.Px, owner.TextSize);
                    tvTitle.SetTypeface(owner.Typeface, owner.TypefaceStyle);
                    tvTitle.SetTextColor(owner.TextColor);
                    return true;
                }
                return false;
            }
        }

        protected override int GetContentViewID()
        {
            return Resource.Layout.searchactivity;
        }

        protected override int GetHomeIcon()
        {
            return Resource.Drawable.home_icon;
        }

        protected override bool GetHomeIsUpEnabled()
        {
            return false;
        }

        protected override void AddHomeAction()
        {
            // The main bar's home button scrolls the pager back to the parameters page with
            // animation.
            this.AddHomeAction(() =>
            {
                if (_viewPager != null)
                {
                    _viewPager.SetCurrentItem(0, true);
                }
            }, this.GetHomeIcon(), this.GetHomeIsUpEnabled());
        }

        // This is an iterator, so the three action fields are assigned only when the returned
        // sequence is enumerated, not when the method is called. Only the base actions are
        // yielded. The search, refresh and save actions go onto _searchActionBar later through the
        // Add and Show helpers.
        protected override IEnumerable<LegacyBarAction> GetActionBarActions()
        {
            _saveAction = new ActionLegacyBarAction(this, ShowSaveSearchUI, Resource.Drawable.ic_action_save);
            _searchAction = new ActionLegacyBarAction(this, () =>
            {
                // Saved searches are not recorded as the last search, so running one leaves the
                // last ad-hoc search in place.
                if (!(_searchModel.Search is SavedJobSearch)) AppModel.SetLastSearch(_searchModel);
                _searchModel.Run();
            }, Resource.Drawable.ic_action_search);
            _refreshAction = new ActionLegacyBarAction(this, () =>
            {
                AppModel.RefreshJobBasket();
                if (ResultsFragment != null)
                {
                    if (ResultsFragment.ListView != null)
                    {
                        // A synthetic cancel event ends any touch gesture in progress on the
                        // results list before the job basket and results are refreshed.
                        ResultsFragment.ListView.DispatchTouchEvent(MotionEvent.Obtain(SystemClock.UptimeMillis(), SystemClock.UptimeMillis(), MotionEventActions.Cancel, 0f, 0f, 0));
                    }
                }
                _searchModel.Run();
            }, Resource.Drawable.ic_tab_search);

            foreach (var action in base.GetActionBarActions())
            {
                yield return action;
            }
        }

        internal void ResetSearch(bool enablePrompt)
        {
            // The flag is stored before the dialog shows, so the prompt appears at most once even
            // if the user cancels. Every later call resets straight away.
            if (enablePrompt && !ClientSettings.GetLocal<bool>("HasShownResetSearchDialog", false))
            {
                ClientSettings.SetLocal("HasShownResetSearchDialog", true, true);
                var builder = new AlertDialog.Builder(this);
                builder.SetTitle(Resource.String.MsgResetSearchPromptTitle);
                builder.SetMessage(Resource.String.MsgResetSearchPromptText);
                builder.SetPositiveButton(Android.Resource.String.Ok, (o, e) =>
                {
                    ResetSearch();
                });
                builder.SetNegativeButton(Android.Resource.String.Cancel, (o, e) =>
                {
                    // Cancel leaves the current search unchanged.
                    return;
                });
                var dlg = builder.Create();
                dlg.Show();
            }
            else
            {
                ResetSearch();
            }
        }

        internal void ResetSearch()
        {
            // The new default search's cache ID goes through OnNewIntent, which reloads tabs and
            // fragments in place. The intent has no "Action" extra, so the messages redirect is
            // skipped.
            var id = AppModel.AddDefaultSearch();
            var intent = new Intent();
            intent.PutExtra("searchid", id);
            OnNewIntent(intent);
        }

        internal void ShowSaveSearchUI()
        {
            // The dialog is given the current search as the string APITypes.ToString produces for
            // it.
            var saveDlg = new SaveSearchDialogFragment(APITypes.ToString(_searchModel.Search, false));
            saveDlg.Show(this.SupportFragmentManager, "");
        }

        // Page 0 always shows search. Page 1 shows refresh only once the model has a first page of
        // results, and search otherwise. Nothing happens before the pager is fetched.
        internal void UpdateSearchOrRefreshAction()
        {
            if (_viewPager != null)
            {
                if (_viewPager.CurrentItem == 0)
                {
                    RemoveRefreshAction();
                    AddSearchAction();
                }
                else
                {
                    if (_searchModel != null && _searchModel.FirstPage != null)
                    {
                        RemoveSearchAction();
                        AddRefreshAction();
                    }
                    else
                    {
                        RemoveRefreshAction();
                        AddSearchAction();
                    }
                }
            }
        }

        internal void RemoveRefreshAction()
        {
            if (_refreshActionAdded)
            {
                this._searchActionBar.RemoveAction(this._refreshAction);
                _refreshActionAdded = false;
            }
        }

        internal void AddRefreshAction()
        {
            if (!_refreshActionAdded)
            {
                _searchActionBar.AddAction(_refreshAction);
                _refreshActionAdded = true;
            }
        }

        internal void RemoveSearchAction()
        {
            if (_searchActionAdded)
            {
                this._searchActionBar.RemoveAction(this._searchAction);
                _searchActionAdded = false;
            }
        }

        internal void AddSearchAction()
        {
            if (!_searchActionAdded)
            {
                this._searchActionBar.AddAction(this._searchAction);
                _searchActionAdded = true;
            }
        }

        // Copies a saved search into a plain JobSearch by serializing it as SavedJobSearch and
        // reading the XML back as JobSearch. Any other search leaves the method at once.
        internal void NewSearchFromSaved()
        {
            if (_searchModel == null || !(_searchModel.Search is SavedJobSearch))
            {
                return;
            }

            DataContractSerializer serializer = new DataContractSerializer(typeof(SavedJobSearch));
            JobSearch js = null;
            using (var mem = new MemoryStream())
            {
                serializer.WriteObject(mem, _searchModel.Search);
                mem.Flush();
                mem.Seek(0, SeekOrigin.Begin);
                serializer = new DataContractSerializer(typeof(JobSearch));
                XmlReaderSettings xrs = new XmlReaderSettings();
                // Keeps mem open when the reader is disposed; the outer using disposes it.
                xrs.CloseInput = false;

                using (XmlReader xr = XmlReader.Create(mem, xrs))
                {
                    // Passing false for verifyObjectName skips the root-name check, because the
                    // XML was written under SavedJobSearch's name but is read as JobSearch.
                    js = (JobSearch)serializer.ReadObject(xr, false);
                }
            }

            {
                // The copy gets its own cache entry, and OnNewIntent switches the activity to it,
                // so the saved search itself is left untouched.
                var searchModelID = AppModel.AddSearchToCache(js, null);
                var intent = new Intent();
                intent.PutExtra("searchid", searchModelID);
                OnNewIntent(intent);
            }
        }

        private void AddResultTab(Bundle savedInstanceState = null)
        {
            // savedInstanceState is not used; the method only reveals the results tab.
            _searchResultsTab.Visible = true;
        }

        private void HideSaveSearchAction()
        {
            if (_saveActionAdded)
            {
                _saveActionAdded = false;
                this.SearchActionBar.RemoveAction(this._saveAction);
            }
        }

        private void ShowSaveSearchAction()
        {
            if (!_saveActionAdded)
            {
                // Inserted at index 0, ahead of the actions already on the bar.
                this.SearchActionBar.AddAction(this._saveAction, 0);
                _saveActionAdded = true;
            }
        }

        private void ShowHideSaveSearchAction()
        {
            // Marshalled to the UI thread because it edits the action bar. Save is offered only
            // with a signed-in candidate, a loaded model and a search that is not already saved.
            this.RunOnUiThreadIfRequired(() =>
            {
                if (AppModel.SignedInCandidate == null || _searchModel == null || _searchModel.Search is SavedJobSearch)
                {
                    HideSaveSearchAction();
                }
                else
                {
                    ShowSaveSearchAction();
                }
            });
        }

        protected override void OnCreated(Bundle savedInstanceState)
        {
            LogEventVerbose("OnCreated");

            // Replaced with an empty intent so the extra lookups below don't dereference null.
            if (this.Intent == null)
            {
                this.Intent = new Intent();
            }

            // Only suppresses the change-log prompt; the search UI is still built underneath the
            // messages activity.
            bool navigatingAway = false;
            if (this.Intent.HasExtra("Action"))
            {
                var action = this.Intent.GetStringExtra("Action");

                if ("Messages".Equals(action, StringComparison.OrdinalIgnoreCase))
                {
                    StartMessagesActivity(action);
                    navigatingAway = true;
                }
            }

            // Must run before InitTabs, which reads _searchModel. A null model means the Splash
            // activity was started and this one is finishing, so setup stops.
            FetchSearchFromIntentOrCreate(savedInstanceState);
            if (_searchModel == null)
            {
                return;
            }
            InitTabs(savedInstanceState);

            _searchModel.PropertyChanged += this.SearchModel_PropertyChanged;

            this.FetchView<ViewPagerEx>(ref _viewPager, Resource.Id.searchactivity_viewpager);
            this.FetchView<PagerSlidingTabStrip.PagerSlidingTabStrip>(ref _tabs, Resource.Id.searchactivity_tabs);
            this.FetchView<LegacyBar.Library.Bar.LegacyBar>(ref _searchActionBar, Resource.Id.search_action_bar);
            // Built after InitTabs because the adapter takes both tab items; the tab strip is then
            // bound to the pager the adapter feeds.
            _tabAdapter = new TabItemFragmentPagerAdapter(this, this.SupportFragmentManager, _searchTab, _searchResultsTab);
            _viewPager.Adapter = _tabAdapter;
            _tabs.SetViewPager(_viewPager);
            _tabs.PageSelected += (o, e) =>
            {
                this.UpdateSearchOrRefreshAction();
            };
            // The search bar's home button resets the search, prompting the first time.
            _searchActionBar.SetHomeAction(new ActionLegacyBarAction(this, () =>
            {
                this.ResetSearch(true);
            }, Resource.Drawable.ic_tab_recent_search));
            this.UpdateSearchOrRefreshAction();
            ShowHideSaveSearchAction();

            if (!navigatingAway)
            {
                if (AppModel.ShouldShowChangeLog && !AppModel.HideNewVersionChangeLogPrompt)
                {
                    // Cleared before showing, so the prompt appears once per change log whichever
                    // button is pressed. An unset checkbox (null) counts as unchecked.
                    AppModel.ShouldShowChangeLog = false;
                    var frag = new ConfirmDialogFragment(Resource.String.ChangeLogTitle, Resource.String.ChangeLogText, Resource.String.ShowMeChangeLog, Resource.String.Ok, Resource.String.DontAskMeAgain, null, false, false);
                    frag.RetainInstance = true;
                    frag.Ok += (o, e) =>
                    {
                        AppModel.HideNewVersionChangeLogPrompt = frag.chkDontRemindChecked ?? false;
                        var changeLog = new ChangeLogDialogFragment();
                        changeLog.Show(this.SupportFragmentManager, "changelog");
                    };
                    frag.Cancel += (o, e) =>
                    {
                        AppModel.HideNewVersionChangeLogPrompt = frag.chkDontRemindChecked ?? false;
                    };
                    frag.Show(this.SupportFragmentManager, "changelogprompt");
                }
            }
        }

        private void FetchSearchFromIntentOrCreate(Bundle savedInstanceState)
        {
            // With no ID in the intent, the last or default search is added, and its ID is written
            // back so later reads of this.Intent see the same search.
            var searchModelIDFromIntent = this.Intent.GetStringExtra("searchid");
            if (searchModelIDFromIntent == null)
            {
                searchModelIDFromIntent = AppModel.AddLastSearchOrDefault();
                this.Intent.PutExtra("searchid", searchModelIDFromIntent);
            }

            _searchModel = AppModel.GetSearchFromCache(searchModelIDFromIntent);
            // A cache miss sends the user to Splash and finishes. Callers check _searchModel for
            // null and stop.
            if (_searchModel == null)
            {
                this.StartActivity(typeof(Splash));
                this.Finish();
                return;
            }

            _autoRunSearch = this.Intent.GetBooleanExtra("autorun", false);
            bool formessage = this.Intent.GetBooleanExtra("formessage", false);

            // Opening a saved search from a message, or one sorted recent-first, marks all
            // candidate messages for that search as seen.
            if (_searchModel.Search is SavedJobSearch)
            {
                if (formessage || _searchModel.Search.SortOrder == AppModel.SearchSortOrder_RecentFirst)
                {
                    if (AppModel.CandidateMessages != null)
                    {
                        AppModel.CandidateMessages.MarkAllSeenForSearch(_searchModel.ID, true);
                    }
                }
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            ShowHideSaveSearchAction();
        }

        void StartMessagesActivity(string action)
        {
            // Forwards the "Action" extra to the Candidate activity. The tracking override is
            // copied into its intent and then cleared, so this activity does not reuse it.
            var activityIntent = new Intent(this, typeof(Candidate));
            activityIntent.PutExtra("Action", action);
            this.SetTrackingInfoOverrideToIntent(activityIntent, null);
            this.TrackingInfoOverride = null;
            this.LogVerbose("Starting messages activity from search");
            StartActivity(activityIntent);
        }

        protected override void OnNewIntent(Android.Content.Intent intent)
        {
            LogEventVerbose("OnNewIntent");
            base.OnNewIntent(intent);
            // The Messages redirect is checked first. An intent without "searchid" is ignored, so
            // state changes only when a search is named.
            if (intent == null)
            {
                return;
            }

            var action = intent.GetStringExtra("Action");
            if ("Messages".Equals(action, StringComparison.OrdinalIgnoreCase))
            {
                StartMessagesActivity(action);
                return;
            }

            var searchModelIDFromIntent = intent.GetStringExtra("searchid");
            if (searchModelIDFromIntent == null)
            {
                return;
            }

            if (_viewPager != null)
            {
                // Jumps to the parameters page without animation before the model changes.
                _tabs.SetCurrentItem(0, false);
                _tabs.RequestLayout();
                _tabs.Invalidate();
            }

            // Replaced so FetchSearchFromIntentOrCreate reads the new extras.
            this.Intent = intent;

            if (_searchModel != null)
            {
                // Detached before the model is replaced and reattached to the new one below, so
                // the handler never listens to two models at once.
                _searchModel.PropertyChanged -= this.SearchModel_PropertyChanged;
            }

            FetchSearchFromIntentOrCreate(null);
            if (_searchModel == null)
            {
                return;
            }

            ShowHideSaveSearchAction();
            SetParametersTabText();

            if (_autoRunSearch || _searchModel.FirstPage != null)
            {
                // The results tab is only ever set visible, never hidden, so a tab revealed for an
                // earlier search stays visible.
                _searchResultsTab.Visible = true;
            }

            _searchModel.PropertyChanged += this.SearchModel_PropertyChanged;
            if (ParametersFragment != null)
            {
                ParametersFragment.OnNewIntent();
            }
            // Results tab and fragments are updated only after the new model is subscribed,
            // parameters fragment first.
            _searchResultsTab.SearchModel = _searchModel;
            if (ResultsFragment != null)
            {
                ResultsFragment.OnNewIntent();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            ParametersFragment = null;
            ResultsFragment = null;

            // Clearing "autorun" keeps a re-delivery of the same intent from running the search
            // again automatically.
            if (_autoRunSearch && this.Intent != null)
            {
                this.Intent.PutExtra("autorun", false);
            }
            if (_searchModel != null)
            {
                _searchModel.PropertyChanged -= this.SearchModel_PropertyChanged;
            }
        }

        public override void OnBackPressed()
        {
            // Back from the results page returns to parameters, unless the search was auto-run;
            // then it leaves the activity.
            if (_viewPager != null && _viewPager.CurrentItem == 1 && !_autoRunSearch)
            {
                _viewPager.CurrentItem = 0;
            }
            else
            {
                base.OnBackPressed();
            }
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
        }

        protected void InitTabs(Android.OS.Bundle savedInstanceState)
        {
            // The parameters tab title depends on whether the model holds a saved search. The
            // results tab starts hidden.
            _searchTab = new TabItem(this, typeof(SearchParameters), _searchModel != null && _searchModel.Search != null && _searchModel.Search is SavedJobSearch ? Resource.String.TabSearchSaved : Resource.String.TabSearch);
            _searchResultsTab = new SearchResultsTabItem(this, this._searchModel);

            // Callers reach this only with a non-null model. An auto-run or a search that already
            // has a first page shows results straight away.
            if (_autoRunSearch || _searchModel.FirstPage != null)
            {
                AddResultTab(savedInstanceState);
            }
        }

        protected void SetParametersTabText()
        {
            if (_searchModel == null || _searchModel.Search == null)
            {
                return;
            }
            // The TitleResource setter raises the Title change only when the value differs and the
            // tab is visible.
            _searchTab.TitleResource = (_searchModel.Search is SavedJobSearch ? Resource.String.TabSearchSaved : Resource.String.TabSearch);
        }

        private void SearchModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Marshalled to the UI thread because it touches views. Any start of a first-page or
            // next-page load reveals the results tab, or asks the adapter to redraw it if already
            // shown, then scrolls to page 1 and refreshes the search or refresh action.
            this.RunOnUiThreadIfRequired(() =>
            {
                if (e.PropertyName == "IsLoadingFirstPage" || e.PropertyName == "IsLoadingNextPage")
                {
                    if (!_searchResultsTab.Visible)
                    {
                        _searchResultsTab.Visible = true;
                    }
                    else
                    {
                        this._tabAdapter.RequestTabUpdate(_searchResultsTab.Position);
                    }
                    _viewPager.SetCurrentItem(1, true);
                    this.UpdateSearchOrRefreshAction();
                }
            });
        }
    }
}
