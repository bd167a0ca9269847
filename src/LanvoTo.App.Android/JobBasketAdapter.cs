/*
 * Backs a list view with the jobs in the app-wide basket. The constructor wraps Load in a
 * ReusableLazyTask and subscribes to the basket-changed event, which resets that task so the list
 * reloads. Load fetches the basket's jobs by ID and pairs each with its extra data in a JobModel.
 * It drops from the basket any ID the service returned no job for, then swaps the list on the UI
 * thread and raises BasketChanged. _isLoading makes basket events during a load do nothing, and
 * ReloadIfChanged checks the basket afterwards instead.
 */
using Android.Views;
using Android.Widget;
using LanvoTo.API;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace com.lanvoto.app
{
	public class JobBasketAdapter : BindableBaseAdapter<JobModel>
	{
		private readonly Android.App.Activity Activity;
		private readonly ReusableLazyTask JobsInBasketTask;
		private List<JobModel> _jobs;
        /// <summary>
        /// Shared empty list that Jobs returns while none are loaded, so Count and the indexer work
        /// before the first load and after an empty basket.
        /// </summary>
        private static readonly List<JobModel> _emptyJobs = new List<JobModel>();

		public event Action BasketChanged;
		protected void OnBasketChanged()
		{
			Action temp = BasketChanged;
			if (temp != null)
				temp();
		}

		public Task LoadingTask { get { return JobsInBasketTask.Task; } }

		private List<JobModel> Jobs
		{
            get
            { 
                return _jobs ?? _emptyJobs;
            }
            set
			{
			    // The list is replaced and the view notified on the UI thread because Load may
			    // finish on another thread; assigning the same list instance again skips the
			    // notification.
			    Activity.RunOnUiThread(() =>
				{
                    if (!object.ReferenceEquals(_jobs, value))
					{
						_jobs = value;
						NotifyDataSetChanged();
					}
				});
			}
		}

		public JobBasketAdapter(Android.App.Activity activity)
		{
			this.Activity = activity;
			JobsInBasketTask = new ReusableLazyTask(Load, forceAsync: true);
            AppModel.Instance.JobBasketChanged += Instance_JobBasketChanged;
		}

		private async Task Load()
		{
            _isLoading = true;
            IDCollection ids = new IDCollection(AppModel.Instance.JobBasket);
            // An empty basket skips the service call: the list is cleared and the reload check
            // runs against the empty ID set.
            if (ids.Count == 0)
            {
                Jobs = null;
                _isLoading = false;
                OnBasketChanged();
                ReloadIfChanged(ids);
                return;
            }
			try
			{
				JobCollection jobs = await APIClient.JobService.GetJobs(ids);
				var jobModels = new List<JobModel>(jobs.Count);

				// track non-returned jobs so we can remove them from the basket
				var notReturned = new List<int>();
				var notReturnedIDs = new List<string>();

				int i = 0;
				// Zip pairs each returned job with the ID at the same index, so results are read
				// in request order with a null where a job was not found; i counts the pairs so
				// ids[i] is that entry's ID.
				foreach (var info in jobs.Zip(ids, (job, id) => new { job, id }))
				{
					if (info.job != null)
					{
						var additional = new JobAdditional(info.job, true);
						// Each job's extra data is awaited in turn, so the list appears only once
						// all are loaded.
						await additional.LoadTask;
						jobModels.Add(new JobModel(info.job, additional));
					}
					else
					{
						notReturned.Add(i);
						notReturnedIDs.Add(ids[i]); // no matter how many items not returned, ids[i] is correct
					}
					i++;
				}

				if (notReturned.Count > 0)
				{
					// remove jobs which go not get returned
					await AppModel.Instance.RemoveFromJobBasket(notReturnedIDs);
				}

				Jobs = jobModels;
				OnBasketChanged();
				// The IDs just removed from the basket are left out, so their removal alone does
				// not cause a second load.
				ReloadIfChanged(ids.Except(notReturnedIDs));
			}
			finally
			{
				_isLoading = false;
			}
		}

		// a basket change during a load is not taken by Instance_JobBasketChanged: once the load is done, load again unless it loaded the basket as it now stands
		private void ReloadIfChanged(IEnumerable<string> loadedIDs)
		{
			JobsInBasketTask.Task.ContinueWith(t =>
			{
				// SequenceEqual compares in order, so the same IDs in another order also count as
				// a change and trigger a reload.
				if (!loadedIDs.SequenceEqual(new IDCollection(AppModel.Instance.JobBasket)))
					JobsInBasketTask.Reset(true);
			});
		}

		private bool _isLoading;
		void Instance_JobBasketChanged()
		{
			// Changes while loading are ignored here; ReloadIfChanged picks them up once the load
			// ends.
			if (_isLoading)
				return;
			JobsInBasketTask.Reset(true);
		}

		public void ForceReload()
		{
			// Only asks the model to refresh; any reload arrives through its JobBasketChanged
			// event.
			AppModel.Instance.RefreshJobBasket();
		}

		public override JobModel this[int position]
		{
			get
			{
				return Jobs[position];
			}
		}

		public override int Count
		{
			get
			{
				return Jobs.Count;
			}
		}

		public override long GetItemId(int position)
		{
			return position;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			if (position >= Jobs.Count)
				return convertView; // should never happen, but as not called on UIThread, may in rare circumstance  due to the async load task anyway

			var job = Jobs[position];
			if (convertView == null)
				convertView = Activity.LayoutInflater.Inflate(Resource.Layout.LBListItem, parent, false);

			// A recycled row may hold the previous position as a Java object in Tag; it is
			// disposed before the new position is stored.
			if (convertView.Tag != null)
			{
				convertView.Tag.Dispose();
				convertView.Tag = null;
			}
			convertView.Tag = new Java.Lang.Integer(position);

			TextView txtTitle;
			convertView.FindViewById<TextView>(out txtTitle, Android.Resource.Id.Text1);
			TextView txtDetail;
			convertView.FindViewById<TextView>(out txtDetail, Resource.Id.job_detail_type_location_salary);

			txtTitle.Text = job.Position;
			txtDetail.Text = job.DetailsLine;

			// Only the managed wrappers are released; the views stay in the row layout.
			txtTitle.Dispose();
			txtDetail.Dispose();

			return convertView;
		}
	}
}
