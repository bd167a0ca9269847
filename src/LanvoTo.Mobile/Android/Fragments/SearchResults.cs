/*
 * Shows the results of a cached search in a list, loads more pages as the user scrolls, and
 * reports load state in an empty-text view and a list footer. OnActivityCreated, and OnNewIntent
 * when the activity is reused, look up the search by the intent's searchid, attach a
 * JobSearchResultsAdapter and subscribe to the search's PropertyChanged. OnPause unsubscribes and
 * OnResume subscribes again. Returning from the job detail screen scrolls back to the clicked row.
 * Autorun in OnActivityCreated runs the search at most once per ten minutes, while OnNewIntent
 * runs it whenever the flag is set.
 */
using System;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;

using LanvoTo.API;

using com.lanvoto.app.Activities;
using com.lanvoto.app.Resources;

namespace com.lanvoto.app.Fragments
{
	public class SearchResults : BaseListFragment
	{
		/// <summary>
		/// Taken from the app model's cache by the intent's searchid; if the id is missing or not
		/// cached it stays null and no adapter or list handlers are attached.
		/// </summary>
		private SearchModel _search;
		
		public Search SearchActivity => Activity as Search;

		private LinearLayout _footerView;
		private TextView _emptyText;
		private TextView _footerText;
		private Button _footerBtnRetry;
		private ProgressBar _footerProgress;

		private JobSearchResultsAdapter _resultsAdapter;
		
		/// <summary>
		/// Row handed back by the job detail screen; 0 means there is nothing to restore, and
		/// OnPause resets it.
		/// </summary>
		private int _restorePosition;

		/// <summary>
		/// UTC time of the last autorun, saved as ticks under lastAutoRun so a recreated fragment
		/// keeps its ten-minute throttle.
		/// </summary>
		private DateTime? _lastAutoRun;

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			if (savedInstanceState != null && savedInstanceState.ContainsKey("lastAutoRun")) {
				this._lastAutoRun = new DateTime (savedInstanceState.GetLong("lastAutoRun"));
			}
		}
		
		public override void OnActivityResult(int requestCode, int resultCode, Intent data)
		{
			base.OnActivityResult (requestCode, resultCode, data);

			this._restorePosition = 0;

			if (requestCode == ActivityCommon.REQUEST_CODE_JOBDETAIL && data != null) {
				this._restorePosition = data.GetIntExtra("position", -1);

				if (this._restorePosition != -1) {
					// A returned row already on screen is left alone; otherwise the list jumps to
					// put it at the top. Example: with first visible 10 and 6 children, row 14
					// stays put and row 20 scrolls.
					if (this._restorePosition >= this.ListView.FirstVisiblePosition && this._restorePosition < this.ListView.FirstVisiblePosition + this.ListView.ChildCount)
						return;

					this.ListView.SetSelectionFromTop(this._restorePosition, 0);
				}
			}
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View rootView = inflater.Inflate (Resource.Layout.FragmentSearchResults, container, false);

			// The footer is inflated without a parent so it can later be added to the list with
			// AddFooterView.
			this._footerView = (LinearLayout)inflater.Inflate (Resource.Layout.ListFooter, null, false);
			
			rootView.FindViewById (out this._emptyText, global::Android.Resource.Id.Empty);
			this._footerView.FindViewById (out this._footerText, Resource.Id.footer_txt_status);
			this._footerView.FindViewById (out this._footerProgress, Resource.Id.footer_progress);
			this._footerView.FindViewById (out this._footerBtnRetry, Resource.Id.footer_button_retry);

			this._footerBtnRetry.Click += (o, a) => {
				// Retry asks for pages covering ten rows past the last visible one.
				this._search.EnsurePageLoaded(this.ListView.LastVisiblePosition + 10);
			};			

			if (savedInstanceState != null) {
				this._lastAutoRun = new DateTime(savedInstanceState.GetLong("lastAutoRun"));
			}
			
			return rootView;
		}

		public override void OnResume()
		{
			base.OnResume ();

			RefreshVisible ();

			if (this._restorePosition != 0) {
				if (!(this._restorePosition >= this.ListView.FirstVisiblePosition && this._restorePosition < this.ListView.FirstVisiblePosition + this.ListView.ChildCount))
					this.ListView.SetSelectionFromTop(this._restorePosition, 0);
			}

			if (this._search != null) {
				// Removing before adding keeps the handler from being attached twice when
				// OnActivityCreated has already subscribed before the first resume.
				this._search.PropertyChanged -= Search_PropertyChanged;
				this._search.PropertyChanged += Search_PropertyChanged;
			}
		}

		public override void OnSaveInstanceState (Bundle outState)
		{
			base.OnSaveInstanceState (outState);

			if (this._lastAutoRun != null) {
				outState.PutLong ("lastAutoRun", this._lastAutoRun.Value.Ticks);
			}
		}

		/// <summary>
		/// Resets the extra data of each visible job one at a time, then redraws the list;
		/// positions at or past the adapter's count, such as the footer, are skipped. Because it is
		/// async void, OnResume goes on without waiting for it.
		/// </summary>
		async void RefreshVisible()
		{
			if (this._resultsAdapter == null)
				return;

			for (int i = this.ListView.FirstVisiblePosition; i <= this.ListView.LastVisiblePosition; i++) {
				if (i >= this._resultsAdapter.Count)
					continue;

				JobModel job = await this._resultsAdapter.GetJobModel (i);
				
				if (job != null) {
					await job.ResetAdditional ();
				}
			}

			this._resultsAdapter.NotifyDataSetChanged ();
		}

		public override void OnActivityCreated(Bundle savedInstanceState)
		{
            base.OnActivityCreated(savedInstanceState);

            if (savedInstanceState != null && savedInstanceState.ContainsKey("lastAutoRun"))
            {
                this._lastAutoRun = new DateTime(savedInstanceState.GetLong("lastAutoRun"));
            }

            this.SearchActivity.ResultsFragment = this;
			
			var searchId = this.Activity.Intent.GetStringExtra("searchid");

			if (searchId == null)
				return;

			this._search = this.AppModel.GetSearchFromCache (searchId);

			if (this._search == null)
				return;

			this.UpdateEmptyText ();

			this._search.PropertyChanged += Search_PropertyChanged;

			this.ListView.Divider = new ColorDrawable (this.Resources.GetColor (Resource.Color.primary));
			this.ListView.DividerHeight = 2;
			this.ListView.AddFooterView (this._footerView);
			this.ListAdapter = this._resultsAdapter = new JobSearchResultsAdapter (this.Activity, this._search);

			this.ListView.Scroll += this.ListView_Scroll;
			this.ListView.ItemClick += this.ListView_ItemClick;

			if (this.Activity.Intent.GetBooleanExtra ("autorun", false)) {
				// Example: an autorun 4 minutes ago gives a 4-minute gap, so nothing runs; with no
				// record, MinValue makes the gap huge and the search runs.
				if (DateTime.UtcNow - (this._lastAutoRun ?? DateTime.MinValue) > TimeSpan.FromMinutes (10)) {
					this._search.Run ();
					this._lastAutoRun = DateTime.UtcNow;
				}
			}
		}

		internal void OnNewIntent()
		{
			if (this._search != null)
				this._search.PropertyChanged -= Search_PropertyChanged;
		    // The old adapter is kept so it can be disposed once the new one is installed.
		    var oldAdapter = ListAdapter;
			
			var searchId = this.Activity.Intent.GetStringExtra("searchid");

			if (searchId == null)
				return;

			this._search = this.AppModel.GetSearchFromCache (searchId);

			if (this._search == null)
				return;

			this.UpdateEmptyText ();

			this._search.PropertyChanged += Search_PropertyChanged;

            var newAdapter = new JobSearchResultsAdapter(this.Activity, this._search);
            this.ListAdapter = this._resultsAdapter = newAdapter;
            if (oldAdapter != null)
                oldAdapter.Dispose();
            newAdapter.NotifyDataSetInvalidated();

			if (this.Activity.Intent.GetBooleanExtra ("autorun", false)) {
				this._search.Run ();
				this._lastAutoRun = DateTime.UtcNow;
			}
		}

		void ListView_ItemClick (object sender, AdapterView.ItemClickEventArgs e)
		{
			var jobInfo = this._resultsAdapter [e.Position];

			// Rows without a job, or with a deleted one, open nothing.
			if (jobInfo == null || jobInfo.IsDeleted())
				return;

			var intent = new Intent(this.Activity, typeof(JobDetail));
			
			// The position comes back through OnActivityResult to restore the scroll.
			intent.PutExtra("position", e.Position);
			intent.PutExtra("searchid", this._search.ID);

			if (this.SearchActivity != null)
				this.SearchActivity.SetTrackingInfoOverrideToIntent (intent, null);

			this.StartActivityForResult (intent, ActivityCommon.REQUEST_CODE_JOBDETAIL);
		}

		public override void OnPause()
		{
			base.OnPause ();

			this._restorePosition = 0;

			if (this._search != null)
				this._search.PropertyChanged -= Search_PropertyChanged;
		}

		void ListView_Scroll (object sender, AbsListView.ScrollEventArgs e)
		{
			// A visible retry button means the last load failed, so scrolling starts no new loads
			// until retry is pressed.
			if (this._footerBtnRetry.Visibility == ViewStates.Visible)
				return;

			var lastVisibleItem = e.FirstVisibleItem + e.VisibleItemCount;

			// Once the visible end reaches the total result count there is nothing more to load.
			if (lastVisibleItem >= this._search.ResultCount)
				return;

			// Loads ahead once the user is within half a page of the loaded rows. Example: page
			// size 20, 40 rows available, 100 in total: the threshold is 10, so an end at 30 needs
			// nothing, while an end at 31 asks for rows through 41.
			int pageLoadThreshold = this._search.Search.PageSize.Value / 2;

			if (lastVisibleItem > this._search.AvailableResultCount - pageLoadThreshold) {
				this._search.EnsurePageLoaded (lastVisibleItem + pageLoadThreshold);
			}
		}

		void Search_PropertyChanged (object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Events that arrive while the fragment is not added are dropped, so its views are not
			// touched.
			if (!this.IsAdded)
				return;

			this.UpdateEmptyText ();

			// The footer is redrawn only when the next-page loading flag changes.
			if (e.PropertyName.Equals ("IsLoadingNextPage"))
				this.UpdateFooter ();
		}

		void UpdateEmptyText()
		{
			// Order matters: loading wins over an error, and an error wins over a missing first
			// page; the no-results text appears only once a first page exists and no error is set.
			if (this._search.IsLoadingFirstPage)
				this._emptyText.Text = "Running search...";
			else if (this._search.SearchException != null)
				this._emptyText.SetText (Resource.String.txtSearchFailed);
			else if (this._search.FirstPage == null)
				this._emptyText.SetText (Resource.String.txtEmptySearch);
			else
				this._emptyText.SetText (Resource.String.txtNoResults);
		}

		void UpdateFooter()
		{
			// Shows progress while a page loads, a retry button after a failure, and otherwise a
			// fetch-complete message with both hidden.
			if (this._search.IsLoadingNextPage) {
				this._footerText.Text = this.Resources.GetString (Resource.String.txtLoadMoreResults);
				this._footerProgress.Visibility = ViewStates.Visible;
				this._footerBtnRetry.Visibility = ViewStates.Gone;

			} else if (this._search.SearchException != null) {
				this._footerText.SetText (Resource.String.txtLoadMoreFailed);
				this._footerProgress.Visibility = ViewStates.Gone;
				this._footerBtnRetry.Visibility = ViewStates.Visible;
				
			} else {
				this._footerText.Text = this.Resources.GetString (Resource.String.txtFetchComplete);
				this._footerProgress.Visibility = ViewStates.Gone;
				this._footerBtnRetry.Visibility = ViewStates.Gone;
			}
		}
	}
}
