/*
 * Shows search results from a SearchModel in a list: Count and the indexer read the model, and
 * each row is bound from the JobModel task the model gives for its position. Page additions and
 * the start of a first-page load trigger a data-set change, which is moved to the UI thread when
 * raised elsewhere. RowTasks remembers the latest task for each row view, so a recycled row
 * ignores results meant for its earlier position.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;
using LanvoTo.API;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace com.lanvoto.app
{
	public class JobSearchResultsAdapter : BindableBaseAdapter<Job>
	{
		private readonly Activity Activity;
		private readonly SearchModel Search;
		private readonly Dictionary<View, Task<JobModel>> RowTasks = new Dictionary<View, Task<JobModel>>();
		public JobSearchResultsAdapter(Activity activity, SearchModel search)
		{
			Activity = activity;
			Search = search;
			Search.PropertyChanged += Search_PropertyChanged;
			Search.ResultsPageAdded += Search_ResultsPageAdded;
		}

		void Search_ResultsPageAdded(SearchModel search, JobSearchResults results, int pageNo)
		{
			if (Looper.MyLooper() != Activity.MainLooper)
			{
				Activity.RunOnUiThread(() => NotifyDataSetChanged());
				return;
			}
			NotifyDataSetChanged();
		}

		void Search_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Only a first-page load starting triggers a refresh; other property changes are
			// ignored.
			if (e.PropertyName == nameof(Search.IsLoadingFirstPage) && Search.IsLoadingFirstPage)
			{
				if (Looper.MyLooper() != Activity.MainLooper)
				{
					Activity.RunOnUiThread(() => NotifyDataSetChanged());
					return;
				}
				NotifyDataSetChanged();
			}
		}

		public override Job this[int position]
		{
			get
			{
				return Search.GetJob(position);
			}
		}

		/// <summary>
		/// Use this method where possible instead of getting the Job, as it gives the job additional info, like
		/// the extra fields and is in the relevant basket status
		/// </summary>
		public Task<JobModel> GetJobModel(int position)
		{
			return Search.GetJobFull(position);
		}

		public override int Count
		{
			get
			{
				return Search.AvailableResultCount;
			}
		}

		public override long GetItemId(int position)
		{
			return position;
		}

		public void EnsurePageLoaded(int? forPosition)
		{
			Search.EnsurePageLoaded(forPosition);
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			var jobTask = Search.GetJobFull(position);
			if (jobTask == null)
			{
				Logger.LogWarning("Returning null in GetView Job #{0} (Count {1}, Total count {2})", position, Count, Search.ResultCount);
				// A null task means the model has no job for this position; a warning is logged
				// and no view is returned.
				return null;
			}
			var view = convertView;
			ResultBinder binder = null;
			// A recycled view is reused only if it is a RelativeLayout; otherwise a new row is
			// inflated with its ResultBinder kept in Tag.
			if (convertView == null || !(convertView is RelativeLayout))
			{
				view = Activity.LayoutInflater.Inflate(Resource.Layout.SearchResult, parent, false);
				view.Tag = (binder = new ResultBinder(Activity, view));
			}
			else
				binder = convertView.Tag as ResultBinder;
			BindItem(jobTask, view, binder);
			return view;
		}

		private void BindItem(JobModel job, View view, ResultBinder binder)
		{
			// Binds directly when on the UI thread and posts to it otherwise.
			if (Activity.MainLooper != Looper.MyLooper())
			{
				Activity.RunOnUiThread(() =>
				{
					binder.Bind(job);
				});
				return;
			}
			binder.Bind(job);
		}

		private void BindItem(Task<JobModel> jobTask, View view, ResultBinder binder)
		{
			RowTasks[view] = jobTask;
			jobTask.Then(j => Activity.RunOnUiThread(() =>
			{
				// Binds only if this row still waits on this task; if the view was recycled for
				// another position meanwhile, the stale result is dropped.
				if (RowTasks[view] == jobTask)
					BindItem(j, view, binder);
			}));
		}
	}
}
