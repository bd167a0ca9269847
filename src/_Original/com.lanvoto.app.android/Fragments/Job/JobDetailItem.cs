using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V4.App;
using Android.Content;
using Android.Graphics;
using Android.Net;

using LanvoTo.API;

using com.lanvoto.app;
using com.lanvoto.app.Resources;
using com.lanvoto.app.Activities;

namespace com.lanvoto.app.Fragments
{
	// -----------------------------------
  /// <summary>
  ///  This is the fragment used to display an individually pageable job details in a
  ///  pager.  Contains logic to find out what type of viewer we are in (basket
  ///  display or search result display) and pulls all of the appropriate things for us.
  /// </summary>
  public partial class JobDetailItem : BaseFragment
	{
		#region Constants

		// -----------------------------------
		/// <summary>
		/// The name of the <see cref="Android.OS.Bundle"/> arg that contains the position
		/// </summary>
		public const string BundleArg_Position = "position";

		// -----------------------------------
		/// <summary>
		/// The name of the <see cref="Android.OS.Bundle"/> arg that contains the search ID.
		/// </summary>
		public const string BundleArg_SearchID = "searchid";

		// -----------------------------------
		/// <summary>
		/// The name of the <see cref="Android.OS.Bundle"/> arg that contains the ID of
		/// the explicit job to show.
		/// </summary>
		public const string BundleArg_JobID = "jobid";

		#endregion

		#region Static constructors

		// -----------------------------------
		private static bool? _isEmailAvailable;
		/// <summary>
		/// Cached per process and shared by every instance. The first answer sticks until the
		/// process ends.
		/// </summary>
		private static bool? _isBrowserAvailable;

		// -----------------------------------
		/// <summary>
		/// Creates a fragment to display a search result in detail.
		/// </summary>
		public static JobDetailItem CreateForSearchResult(string searchID, int position)
		{
      // Create the object
      JobDetailItem item = new JobDetailItem();

      // Insert the main jobs if provided
      var args = new Bundle();
			
      // Add the position
      args.PutInt(BundleArg_Position, position);

      // Add the facet search Id
      args.PutString(BundleArg_SearchID, searchID);

      // The arguments outlive the instance. OnCreate reads the search ID and position back from
      // them, including after the system recreates the fragment.
      item.Arguments = args;

      return item;
		}

		// -----------------------------------
		/// <summary>
		/// Creates a new JobDetail fragment for the current job basket
		/// </summary>
		public static JobDetailItem CreateForBasket(int position)
		{
			JobDetailItem item = new JobDetailItem();

      var args = new Bundle();

      args.PutInt(BundleArg_Position, position);

      // There is no search ID and no job ID, so OnCreate treats this as a basket item and loads
      // JobBasket[position].
      item.Arguments = args;

			return item;
		}

    // -----------------------------------
    /// <summary>
    /// Creates a new JobDetail fragment for the specified explicit job.
    /// </summary>
		public static JobDetailItem CreateForJob(string jobid)
    {
      JobDetailItem item = new JobDetailItem();

      var args = new Bundle();

      args.PutString(BundleArg_JobID, jobid);

      item.Arguments = args;

      return item;
    }

    // -----------------------------------
    /// <summary>
    /// Creates a new JobDetail fragment for the specified explicit job.
    /// </summary>
		public static JobDetailItem CreateForJob(Job job)
    {
      // The Job object lives only in this instance. After recreation the parameterless constructor
      // runs, and only the job ID stored below is left to load from.
      JobDetailItem item = new JobDetailItem(job);

      var args = new Bundle();

      args.PutString(BundleArg_JobID, job.PermanentID);

      item.Arguments = args;

      return item;
    }

		#endregion

		#region Properties

		// -----------------------------------
		private JobDetail JobDetailActivity
		{
			get
			{
				return Activity as JobDetail;
			}
		}

		// -----------------------------------
		/// <summary>
		/// Tests whether or not we have an email app, in which case we should show the
		/// apply by email option.
		/// </summary>
		private bool GetIsEmailAvailable()
		{
			// Worked out only once. If the first call comes while Activity or its PackageManager
			// is null, false is cached, and the email line stays hidden for the rest of the
			// process.
			if (!_isEmailAvailable.HasValue)
			{
				// The address only gives the mailto intent something to resolve against. Nothing
				// is sent.
				Intent intent = new Intent(Intent.ActionSendto, Android.Net.Uri.FromParts("mailto", "test@domain.com", null));

				// This should never happen, but just in case
				if (Activity == null || Activity.PackageManager == null)
				{
					_isEmailAvailable = false;
				}
				else
				{
					IList<ResolveInfo> apps = Activity.PackageManager.QueryIntentActivities(intent, 0);
					_isEmailAvailable = apps != null && apps.Count > 0;
				}
			}

			return _isEmailAvailable.Value;
		}

		// -----------------------------------
		/// <summary>
		/// Tests whether or not we can open links in a browser.  The behavior
		/// of hide the HTML view is different on the basis of whether or not we have
		/// a browser.
		/// </summary>
		private bool GetIsBrowserAvailable()
		{
			if (!_isBrowserAvailable.HasValue)
			{
				// The URL only gives the view intent something to resolve against. Nothing is
				// opened.
				Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("http://www.sample-site.example"));

				// Check for edge cases
				if (Activity == null || Activity.PackageManager == null)
				{
					_isBrowserAvailable = false;
				}
				else
				{
					IList<ResolveInfo> apps = Activity.PackageManager.QueryIntentActivities(intent, 0);
					_isBrowserAvailable = apps != null && apps.Count > 0;
				}
			}

			return _isBrowserAvailable.Value;
		}

		#endregion

		#region Local vars

		// -----------------------------------
		// Thread lock
		private readonly Object _locker = new Object();

		// -----------------------------------
		// True to indicate that we have already bound the UI
		private bool _bound;

		// -----------------------------------
		// True if we are in a state where it's safe to bind in data
		private bool _canBind;

		// -----------------------------------
		// True to indicate that we are in the middle of changing the job basket checkbox state
		// - this is set to prevent a spurious callback.
		private bool _bindingInBasket;

		// -----------------------------------
		// The search object if we are part of a search result set.
		private SearchModel _search;

		// -----------------------------------
		// The job item for this item.
		private JobModel _job;

		// -----------------------------------
		// The task to pop the job view date seen code in a second or so
		private Task _jobViewTask;

		// -----------------------------------
		// The cancellation token for the above
		private System.Threading.CancellationTokenSource _jobViewCancel;

		// -----------------------------------
		// The position of the job within the search results or the basket
		private int _position;

		// -----------------------------------
		// The ID of an explicit job if we were created as one.
		private string _jobid;

		// -----------------------------------
		// The explicit job if we were created as one.
		private Job _explicitJob;

    // -----------------------------------
    // True if the industries button is visible
    private bool _industriesVisible;

    // -----------------------------------
    // The item layout
    private JobDetailItemLayout _layout;

		// -----------------------------------
		// True if we are viewing the basket rather than a search
		private bool _isViewingBasket;

		// -----------------------------------
		// Set true for the whole time that we are updating the UX for the current job.
		private bool _binding;

		#endregion

		#region Getting data

    // -----------------------------------
		public JobModel Job
		{
			get { return _job; }
		}

		// -----------------------------------
		private bool Bound
		{
			// Guarded by _locker because Bind reads it from async continuations that may run off
			// the UI thread.
			get { lock (_locker) { return _bound; } }
		}

		// -----------------------------------
		private bool CanBind
		{
			get { lock (_locker) { return _canBind; } }
		}

		// -----------------------------------
		private void SetJob(JobModel job)
		{
			// The load can finish before OnCreateView. In that case Bind returns early and
			// OnCreateView binds the job later.
			_job = job;

			if (_job != null)
			{
				LogVerbose("Binding {0} from SetJob()", _job.PermanentID);
			}
			
			// Bind it
			Bind();
		}

    // -----------------------------------
    /// <summary>
    /// Loads the current job from the local cache.
    /// </summary>
    async void LoadJobFromSearch()
    {
			SetJob(await _search.GetJobFull(_position));
    }

    // -----------------------------------
    /// <summary>
    /// Loads the current job from the local cache, assuming that we are in
    /// a job basket.
    /// </summary>
		async void LoadJobFromBasket()
    {
			_isViewingBasket = true;

			// In the basket view, we can only load the data from the server
			SetJob(await JobModel.LoadJob(AppModel.Instance.JobBasket[_position]));
    }

    // -----------------------------------
    /// <summary>
    /// Loads the current job.
    /// </summary>
    async void LoadJob()
    {
      // The full Job object is used when this instance was built with one. Otherwise only the job
      // ID is known, for example after recreation.
      if (_explicitJob != null)
      {
				SetJob(await JobModel.LoadJob(_explicitJob));
      }
      else
      {
				SetJob(await JobModel.LoadJob(_jobid));
      }
    }

		#endregion

		#region Overrides

		// -----------------------------------
		public JobDetailItem()
			: base()
		{
		}

    // -----------------------------------
    public JobDetailItem(Job job)
      : base()
    {
      _explicitJob = job;
      if (_explicitJob != null)
      {
        _jobid = _explicitJob.PermanentID;
      }
    }

		// -----------------------------------
		public override void OnCreate(Bundle savedInstanceState) 
		{
			base.OnCreate(savedInstanceState);

      Bundle bundle = savedInstanceState;

      // If we have another bundle args pass it, this will override the previous bundle
      // args which occur when this activity is restored.
      if (this.Arguments != null)
      {
        // Arguments win over saved state. A fragment made by one of the Create methods always has
        // them, so saved state is read only when they are absent.
        bundle = this.Arguments;
      }

      // A search ID takes priority, then a job ID, and the basket applies only when neither is
      // present. A missing position reads as 0.
      string searchid = bundle.GetString(BundleArg_SearchID);
			_position = bundle.GetInt(BundleArg_Position);
      _jobid = bundle.GetString(BundleArg_JobID);

      // If this is a search result item!
      if (searchid != null)
      {
        _search = AppModel.GetSearchFromCache(searchid);

        // Load it
        LoadJobFromSearch();
      }
      else // If this is the basket!
      {
        // If we were created explicitly for a job, we don't need to load the jobs for it
        if (_explicitJob != null || _jobid != null)
        {
          LoadJob();
        }
        else
        {
          LoadJobFromBasket();
        }
      }
		}

		// -----------------------------------
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// Inflate the view for this item
      var thisview = inflater.Inflate(Resource.Layout.jb_job_item, container, false);

			// Get the layout
			_layout = new JobDetailItemLayout(thisview);

      // Cache the visibility of our industries button - we will use this
      // later to determine if we need to do the 'Job applied to' lines or not
			_industriesVisible = _layout.job_label_industries.Visibility == ViewStates.Visible;

			// Set us as ready to bind
			lock (_locker) { _canBind = true; }

			// The job may still be loading here. Bind then shows the loading panel, and SetJob
			// binds again once the job arrives.
			LogVerbose("Binding {0} from OnCreateView()", (_job == null ? "(null)" : _job.PermanentID));

			// This does all the actual binding for us
			Bind();

			return thisview;
		}

		// -----------------------------------
		public override void OnDestroy()
		{
			// Parent call
			base.OnDestroy();

			// Lock out binds
			lock (_locker)
			{
				// Cleared before the layout is disposed. Bind lambdas still queued on the UI
				// thread then see false and never touch the disposed views.
				_canBind = false;
				if (_layout != null) { _layout.Dispose(); }
			}
		}

		// -----------------------------------
		public override void OnResume()
		{
			// Parent call
			base.OnResume();

			// Basket and applied state may have changed in another activity, so refresh them. A
			// job still loading is bound later by SetJob.
			if (_job != null)
			{
			  BindApplyStatusAndBasket();
			}
		}

		// -----------------------------------
		private void StartJobViewTaskIfRequired()
		{
			// Not required if we are not visible
			if (!UserVisibleHint)
			{
				return;
			}

			// Only one viewed-time timer runs per fragment. IsCompleted is also true for cancelled
			// and faulted tasks, so any finished task is replaced.
			if (_jobViewTask == null || _jobViewTask.IsCanceled || 
					_jobViewTask.IsCompleted || _jobViewTask.IsFaulted)
			{
				LogVerbose("Starting job view time update task for job {0}", _job.Job.PermanentID);

				// The lambda keeps its own source, so replacing the field later does not affect a
				// timer already running.
				var cancel = _jobViewCancel = new System.Threading.CancellationTokenSource();

				_jobViewTask = Task.Factory.StartNew(() =>
				{
					// The timer polls every 250 ms until 2.5 s have passed, about 10 checks, so a
					// cancel is noticed within about 250 ms.
					DateTime start = DateTime.Now;
					var delay = TimeSpan.FromSeconds(2.5);

					// Wait
					do
					{
						System.Threading.Thread.Sleep(250);

						// Allow abort
						if (cancel.IsCancellationRequested)
						{
							LogVerbose("Aborting time viewed update task for job {0} - was cancelled", _job.Job.PermanentID);
							return;
						}
					}
					while (DateTime.Now - start < delay);

					// Make sure we are still visible
					if (UserVisibleHint)
					{
						LogVerbose("Updating time viewed for job {0}", _job.Job.PermanentID);

						// Blocking here is on the pool thread, not the UI thread.
						_job.UpdateLastViewedToNow(out _).Wait();
					}
					else
					{
						LogVerbose("Skipping update of time viewed for job {0} as it's no longer visible", _job.Job.PermanentID);
					}
				});
			}
		}

		// -----------------------------------
		public override bool UserVisibleHint
		{
			get
			{
				return base.UserVisibleHint;
			}
			set
			{
				// Set the base value first. StartJobViewTaskIfRequired reads UserVisibleHint and
				// would otherwise see the old value.
				base.UserVisibleHint = value;

				// The page on the screen is the one the activity's actions work on
				if (value)
				{
					JobDetail jobDetail = JobDetailActivity;
					if (jobDetail != null)
					{
						jobDetail.CurrentDetailItem = this;
					}

					if (_job != null)
					{
						BindApplyStatusAndBasket();
						// Deleted jobs never get a viewed time.
						if (!_job.Job.IsDeleted())
						{
							StartJobViewTaskIfRequired();
						}
					}
				}
			}
		}

		#endregion

		#region Events

		// -----------------------------------
		private void btnApply_Click(object sender, EventArgs e)
		{
			ApplyIfCan();
		}

		// -----------------------------------
		public override void OnActivityResult(int requestCode, int resultCode, Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);

			// We're OK!
			if (requestCode == ActivityCommon.REQUEST_CODE_APPLY_FOR_JOB)
			{
				if (resultCode == (int)Result.Ok)
				{
					// Are we viewing the basket?
					if (_search == null)
					{
						// This is the basket case

						// Prepare the simple result to pass back
						Intent resultData = new Intent();

						// Pass back the job IDs
						resultData.PutExtra("jobIDs", data.GetStringArrayExtra("jobIDs"));

						// Also include whether or not we auto-registered - we'll also
						// show a dialog to say so
						bool autoRegistered = data.GetBooleanExtra("autoRegistered", false);
						if (autoRegistered)
						{
							// Added only when true. A reader of the extra that defaults to false
							// sees the same thing.
							resultData.PutExtra("autoRegistered", autoRegistered);
						}

						// Set the result
						Activity.SetResult(Result.Ok, resultData);

						// Finish and return to the caller
						Activity.Finish();
					}
					else
					{
						// This is the easy search case...  we just show the items as applied
						_job.ResetAdditional().Wait();

            BindApplyStatusAndBasket();

            // Show the toast again now that we've finished updating
            Toast.MakeText(Activity, Resource.String.toast_applying_for_job, ToastLength.Long).Show();

            // If we have registered - we should show a dialog
            if (data != null)
            {
							bool autoRegistered = data.GetBooleanExtra("autoRegistered", false);
              if (autoRegistered)
              {
                AlertDialog.Builder builder = new AlertDialog.Builder(Activity);

                builder.SetPositiveButton(Android.Resource.String.Ok, (o, e) =>
                {
                  // After registration, the review prompt waits until the user dismisses this
                  // dialog, which cannot be cancelled.
                  PromptReview();
                });

                builder.SetCancelable(false);

                builder.SetTitle(Resource.String.dlg_registered_for_lanvoto);
                builder.SetMessage(Resource.String.dlg_registered_and_fo_notification);

                // Create and show
                var dlg = builder.Create();
                dlg.Show();
              }
              else
              {
								PromptReview();
              }
            }
					}
				}
			}
		}

		// -----------------------------------
		private async Task PromptReview()
		{
			// Only do this once ever
			if (!APIClient.ClientSettings.GetLocal<bool>("reviewPrompted", false))
			{
				// The persisted flag makes this run at most once per installation, even across
				// restarts.
				var jobAppCount = await SQLiteData.Instance.GetJobApplicationCount();

				LogVerbose("Local app count is {0}", jobAppCount);

				// We are going to persist a bool to be sure that we don't ask them more than once
				if (jobAppCount > 5)
				{
					// Saved before the dialog is shown, so answering No or leaving the screen
					// still counts as prompted.
					APIClient.ClientSettings.SetLocal<bool>("reviewPrompted", true, true);

					var builder = new AlertDialog.Builder(Activity);

					builder.SetPositiveButton(Android.Resource.String.Yes, (o, e) =>
						{
							OpenMarket();
						});

					builder.SetNegativeButton(Android.Resource.String.No, (o, e) =>
						{
							// Just close it
						});

					builder.SetCancelable(false);

					builder.SetTitle(Resource.String.review_prompt_title);
					builder.SetMessage(Resource.String.review_prompt_text);

					// Don't call dialogs from background threads!
					RunOnUiThread(() =>
						{
							// Create and show
							var dlg = builder.Create();
							dlg.Show();
						});
				}
			}
		}

		// -----------------------------------
		/// <summary>
		/// Opens the application form for this job, unless the job is still loading or has gone.
		/// </summary>
		internal void ApplyIfCan()
		{
			// This is also reached from the activity's apply action, so it checks again that a
			// live, loaded job is present.
			if (_job == null || _job.Job.IsDeleted() || Activity == null)
			{
				return;
			}

			Toast.MakeText(Activity, Resource.String.toast_applying_for_job, ToastLength.Short).Show();

			var intent = new Intent(Activity, typeof(Apply));
			intent.PutExtra(Apply.BundleArg_JobIDs, new string[] { _job.PermanentID });

			JobDetail jobDetail = JobDetailActivity;
			if (jobDetail != null)
			{
				jobDetail.SetTrackingInfoOverrideToIntent(intent);
			}

			StartActivityForResult(intent, ActivityCommon.REQUEST_CODE_APPLY_FOR_JOB);
		}

		// -----------------------------------
		private void OpenMarket()
		{
			// Opens the store listing for this app's own package.
			var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + Activity.PackageName));
			StartActivity(intent);
		}

		// -----------------------------------
		/// <summary>
		/// Shows the job (or that it is loading, or gone) once the view exists and the job has loaded.
		/// </summary>
		private void Bind()
		{
			// The early check avoids posting work after OnDestroy. It is checked again inside
			// because OnDestroy can run before the queued lambda does.
			if (!CanBind)
			{
				return;
			}

			RunOnUiThread(() =>
			{
				lock (_locker)
				{
					if (!_canBind)
					{
						return;
					}
				}

				// While this is true, chkInBasket_CheckedChange ignores events, so filling in the
				// views cannot add or remove basket items.
				_binding = true;
				try
				{
					if (_job == null)
					{
						_layout.job_lytLoading.Visibility = ViewStates.Visible;
						_layout.job_fullDetail.Visibility = ViewStates.Gone;
						_layout.job_txtExpiredJob.Visibility = ViewStates.Gone;
						// The finally block still clears _binding. The apply and basket binding
						// below is skipped until the job arrives.
						return;
					}

					_layout.job_lytLoading.Visibility = ViewStates.Gone;
					if (_job.Job.IsDeleted())
					{
						_layout.job_txtExpiredJob.Visibility = ViewStates.Visible;
						_layout.job_fullDetail.Visibility = ViewStates.Gone;
					}
					else
					{
						_layout.job_txtExpiredJob.Visibility = ViewStates.Gone;
						_layout.job_fullDetail.Visibility = ViewStates.Visible;

						_layout.job_txtPosition.Text = _job.Position;
						_layout.job_txtPostedDate.Text = _job.PostedDateString;
						_layout.job_txtJobType.Text = _job.JobType;
						_layout.job_txtLocation.Text = _job.LocationText;
						_layout.job_txtSalary.Text = _job.SalaryText;
						_layout.job_htmlDescription.LoadDataWithBaseURL(null, _job.HtmlDescription, "text/html", "utf-8", null);

						// When the layout hides the industries label from the start, industries
						// are never shown.
						BindLabelledText(_layout.job_label_industries, _layout.job_industries, _industriesVisible ? _job.IndustryText : null);
						BindLabelledText(_layout.job_label_startdate, _layout.job_startdate, _job.StartDate);
						BindLabelledText(_layout.job_label_duration, _layout.job_duration, _job.Duration);
						BindLabelledText(_layout.job_label_advertisedby, _layout.job_advertisedby, _job.AdvertisedBy);
						BindLabelledText(_layout.job_label_advertisedfor, _layout.job_advertisedfor, _job.AdvertisedFor);
						BindLabelledText(_layout.job_label_reference, _layout.job_reference, _job.AdvertiserReference);
						BindLabelledText(_layout.job_label_contact, _layout.job_contact, _job.Contact);
						BindLabelledText(_layout.job_label_tel, _layout.job_tel, _job.Telephone);
						// Without an app that handles mailto, the email row is hidden entirely.
						BindLabelledText(_layout.job_label_email, _layout.job_email, GetIsEmailAvailable() ? _job.Email : null);
					}

					// Bind runs more than once (from SetJob and from OnCreateView). This makes
					// sure the click and check handlers are attached only once.
					if (!Bound)
					{
						_layout.job_btnApply.Click += btnApply_Click;
						_layout.job_chkInBasket.CheckedChange += chkInBasket_CheckedChange;
						lock (_locker) { _bound = true; }
					}
				}
				finally
				{
					_binding = false;
				}

				// This runs after the finally block, so _binding is already false.
				// BindApplyStatusAndBasket protects the checkbox itself with _bindingInBasket.
				BindApplyStatusAndBasket();
				if (!_job.Job.IsDeleted())
				{
					StartJobViewTaskIfRequired();
				}
			});
		}

		// -----------------------------------
		private static void BindLabelledText(TextView label, TextView text, string value)
		{
			// A null, empty or whitespace value hides both the label and the value.
			var visibility = string.IsNullOrWhiteSpace(value) ? ViewStates.Gone : ViewStates.Visible;
			label.Visibility = visibility;
			text.Visibility = visibility;
			text.Text = value ?? "";
		}

		// -----------------------------------
		/// <summary>
		/// Shows whether the job is in the basket, when it was last viewed and applied for, and whether it can be applied for.
		/// </summary>
		private void BindApplyStatusAndBasket()
		{
			RunOnUiThread(() =>
			{
				lock (_locker)
				{
					if (!_canBind || _job == null)
					{
						return;
					}
				}

				bool canApply = !_job.Job.IsDeleted();

				// Setting Checked raises CheckedChange immediately. This flag stops that from
				// being treated as a user tap.
				_bindingInBasket = true;
				_layout.job_chkInBasket.Checked = _job.InBasket;
				_layout.job_chkInBasket.Enabled = canApply;
				_bindingInBasket = false;

				var lastViewed = _job.LastViewedString;
				// An empty string hides the line. Otherwise it shows as "Viewed " followed by the
				// string.
				_layout.job_txtLastViewed.Text = lastViewed.Length > 0 ? "Viewed " + lastViewed : "";
				_layout.job_txtLastViewed.Visibility = lastViewed.Length > 0 ? ViewStates.Visible : ViewStates.Gone;

				var applied = _job.AppliedString;
				_layout.job_txtApplied.Text = applied.Length > 0 ? "Applied " + applied : "";
				_layout.job_txtApplied.Visibility = applied.Length > 0 ? ViewStates.Visible : ViewStates.Gone;

				// Only the visible page drives the activity's apply action. Off-screen pages set
				// only their own button.
				if (UserVisibleHint)
				{
					EnableDisableApplyButton(canApply);
				}
				else
				{
					_layout.job_btnApply.Enabled = canApply;
				}
			});
		}

		// -----------------------------------
		private void EnableDisableApplyButton(bool enabled)
		{
      JobDetail jobDetail = JobDetailActivity;
      if (jobDetail != null)
      {
        jobDetail.EnableDisableApplyAction(enabled);
      } 

      _layout.job_btnApply.Enabled = enabled;
		}

		// -----------------------------------
		private void chkInBasket_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
		{
			// If we are in this method because we have been binding the value of the
			// Checkbox, we don't want to react to the actual change notification - only
			// one from the user.
			if (_bindingInBasket || _binding)
			{
				return;
			}

			// If we are not visible at the time when we get a checkbox change, just
			// ignore it
			if (!UserVisibleHint)
			{
				Logger.LogVerbose("Checkbox was changed while the job {0} was not visible - ignoring.", _job.PermanentID);
				return;
			}

			// We are adding...
			if (e.IsChecked)
			{
				// Make sure they haven't already hit the limit
				if (AppModel.Instance.JobBasket.Count >= 25)
				{
					_bindingInBasket = true;

					// We need to do this because we've triggered a notification to the
					// change listener - we need to prevent another cycle back around
					_layout.job_chkInBasket.Checked = false;

					// Let the user know why it wasn't added
					Android.Widget.Toast.MakeText(Android.App.Application.Context, Resource.String.toast_basket_limit, Android.Widget.ToastLength.Long).Show();

					// Finished setting the check box
					_bindingInBasket = false;
				}
				else
				{
					AppModel.Instance.AddToJobBasket(_job.Job.PermanentID);
				}
			}
			// We are removing...
			else
			{
				AppModel.Instance.RemoveFromJobBasket(_job.Job.PermanentID);
			}
		}

		// -----------------------------------
		public override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);

      // The job ID is not saved here. Arguments override saved state in OnCreate and already carry
      // it.
      if (_search != null)
      {
        outState.PutString(BundleArg_SearchID, _search.ID);
      }
			outState.PutInt(BundleArg_Position, _position);
		}

    #endregion
	}
}
