/*
 * Pages through job details with a ViewPager whose adapter depends on the intent: search results
 * when "searchid" is given, one serialized job when "job" is given, and the job basket otherwise.
 * Paging starts at the "position" extra. The apply and share actions on the bottom bar act on
 * CurrentDetailItem and do nothing while it is null. Leaving search results with Back returns the
 * current page as the result.
 */
using System;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;
using com.lanvoto.app.Fragments;
using com.lanvoto.app.Services;
using LanvoTo.API;
using LegacyBar.Library.BarActions;
using Android.Util;

namespace com.lanvoto.app.Activities
{
	[Activity(Label = "@string/ActivityLabel_JobDetail")]
	[Preserve(AllMembers = true)]
	public partial class JobDetail : BaseFragmentActivity
	{
		public const string IntentDataHost = "JobDetail";
		internal static readonly ActivityTracker Tracker = new ActivityTracker();

		/// <summary>
		/// Pages over a cached search, with the count taken from its result count.
		/// </summary>
		private class resultAdapter : FragmentStatePagerAdapter
		{
			SearchModel _search;

			public resultAdapter(FragmentManager fm, SearchModel search) : base(fm)
			{
				_search = search;
			}

			protected resultAdapter(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
			{
			}

			public override int Count
			{
				get { return this._search.ResultCount; }
			}

			public override Android.Support.V4.App.Fragment GetItem(int position)
			{
				// Passes the position plus five, so page 10 passes 15, before creating the
				// fragment from the search ID and index.
				this._search.EnsurePageLoaded(5 + position);

				return JobDetailItem.CreateForSearchResult(this._search.ID, position);
			}
		}

		private class basketAdapter : FragmentStatePagerAdapter
		{
			public basketAdapter(FragmentManager fm) : base(fm)
			{
			}

			public override int Count
			{
				// Read from the shared basket on each call, so the count follows basket changes.
				get { return com.lanvoto.app.AppModel.Instance.JobBasket.Count; }
			}

			public override Android.Support.V4.App.Fragment GetItem(int position)
			{
				return JobDetailItem.CreateForBasket(position);
			}
		}

		/// <summary>
		/// Always exactly one page showing the deserialized job.
		/// </summary>
		private class singleJobAdapter : FragmentStatePagerAdapter
		{
			private readonly LanvoTo.API.Job Job;

			public singleJobAdapter(FragmentManager fm, LanvoTo.API.Job job) : base(fm)
			{
				Job = job;
			}

			public override int Count
			{
				get { return 1; }
			}

			public override Android.Support.V4.App.Fragment GetItem(int position)
			{
				return JobDetailItem.CreateForJob(Job);
			}
		}

		ActionLegacyBarAction _applyAction;

		protected override void TrackResumed()
		{
			Tracker.IsActive = true;
		}

		protected override void TrackPaused()
		{
			Tracker.IsActive = false;
		}


		protected override bool HasBottomActionBar { get { return true; } }

		/// <summary>
		/// Lets other classes such as the detail fragments turn the apply action on or off.
		/// </summary>
		internal void EnableDisableApplyAction(bool enabled)
		{
			BottomActionBar.EnableDisableActionButton(_applyAction, enabled);
		}

		SearchModel _search;
		ViewPager _viewPager;

		JobDetailItem _currentDetailItem;
		/// <summary>
		/// Apply and share both read this field.
		/// </summary>
		internal JobDetailItem CurrentDetailItem
		{
			get
			{
				return _currentDetailItem;
			}
			set
			{
				_currentDetailItem = value;
			}
		}

		protected override int GetContentViewID()
		{
			return Resource.Layout.JobDetail;
		}

		protected override void OnCreated(Bundle bundle)
		{
			FetchView(ref _viewPager, Resource.Id.pager);

			// "searchid" takes precedence over "job"; when neither is present the basket is paged.
			var searchID = Intent.GetStringExtra("searchid");
			var job = Intent.GetStringExtra("job");
			if (searchID != null)
			{
				_search = AppModel.GetSearchFromCache(searchID);
				if (_search == null)
				{
					// A search that is no longer cached ends the activity before any adapter or
					// actions are set up.
					Finish();
					return;
				}
				_viewPager.Adapter = new resultAdapter(SupportFragmentManager, _search);
			}
			else if (job != null)
				_viewPager.Adapter = new singleJobAdapter(SupportFragmentManager, APITypes.FromString<LanvoTo.API.Job>(job));
			else
				_viewPager.Adapter = new basketAdapter(SupportFragmentManager);

			_viewPager.CurrentItem = Intent.GetIntExtra("position", 0);

			BottomActionBar.AddAction(_applyAction = new ActionLegacyBarAction(this, OnApplyClicked, Resource.Drawable.ic_action_apply));
			if (GetIsShareAvailable())
				BottomActionBar.AddAction(new ActionLegacyBarAction(this, OnShareClicked, Resource.Drawable.ic_action_share));
		}

		private void ApplyForCurrentJob()
		{
			var jobDetailItem = _currentDetailItem;
			if (jobDetailItem == null)
				return;

			jobDetailItem.ApplyIfCan();
		}

		/// <summary>
		/// Only in search mode is the current page returned as an OK result, so the caller gets
		/// back the page the user stopped on.
		/// </summary>
		public override void OnBackPressed()
		{
			if (_search != null)
			{
				var intent = new Intent();
				intent.PutExtra("position", _viewPager.CurrentItem);
				SetResult(Result.Ok, intent);
				this.Finish();
			}
			else
				base.OnBackPressed();
		}

		/// <summary>
		/// Checks whether any activity takes a plain-text send by querying with a sample intent; a
		/// null PackageManager counts as available.
		/// </summary>
		private bool GetIsShareAvailable()
		{
			var textIntent = new Intent(Intent.ActionSend);
			textIntent.PutExtra(Intent.ExtraText, "Job on website: title, http://www.publisher.example");
			textIntent.SetType("text/plain");
			if (this.PackageManager != null)
			{
				var activities = this.PackageManager.QueryIntentActivities(textIntent, 0);
				return activities != null && activities.Count > 0;
			}
			else
				return true;
		}

		/// <summary>
		/// Returns null when there is no current item or it has no job, and OnShareClicked then
		/// does nothing.
		/// </summary>
		private Intent GetShareIntentForCurrentJob()
		{
			var jobDetailItem = _currentDetailItem;
			if (jobDetailItem == null || jobDetailItem.Job == null)
				return null;

			var job = jobDetailItem.Job;
			var intent = new Intent(Intent.ActionSend);
			intent.PutExtra(Intent.ExtraSubject, job.Position);
			// The text reads as "Job on", the site name, a colon, the job position, a comma and
			// the permalink.
			intent.PutExtra(Intent.ExtraText, string.Format("Job on {0}: {1}, {2}", GetString(Resource.String.WebsiteName), job.Position, job.Permalink));
			intent.SetType("text/plain");
			return intent;
		}

		private void OnApplyClicked()
		{
			this.ApplyForCurrentJob();
		}

		private void OnShareClicked()
		{
			var intent = this.GetShareIntentForCurrentJob();
			if (intent != null)
				this.RunOnUiThreadIfRequired(() => this.StartActivity(Intent.CreateChooser(intent, "Send to...")));
		}
	}
}
