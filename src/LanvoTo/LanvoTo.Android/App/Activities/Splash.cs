/*
 * Launcher screen that waits for the app model's core data and then, when a password is stored,
 * for sign-in followed by saved searches and candidate messages. It then routes to Search with any
 * saved search or action carried by the intent. Status updates from task continuations go through
 * RunOnUiThreadIfRequired. If core data fails, a retry button schedules a relaunch and ends the
 * process. Splash_ViewJob and Splash_ApplyJob handle web-link view intents: they resolve the URL
 * to a job or an application form, open JobDetail or Apply, and fall back to Search routing.
 */
namespace com.lanvoto.app.Activities
{
  using System;
  using System.Linq;
  using System.Threading.Tasks;

  using Android.App;
  using Android.Content;
  using Android.OS;
  using Android.Runtime;
  using Android.Views;
  using Android.Widget;

  using LanvoTo.API;

  [Activity(
    Label = "@string/AppName",
    MainLauncher = true,
    Icon = "@drawable/ic_launcher",
    Theme = "@style/ApplicationThemeSelector.Splash",
    NoHistory = true)]
  [Preserve(AllMembers = true)]
  public partial class Splash : BaseActivitySimple
  {
    public const string IntentDataHost = "Splash";
    /// <summary>
    /// Read by ActivityTrackers.AppIsActive. The subclasses hide this field with trackers of their
    /// own, so each activity type reports separately.
    /// </summary>
    internal static readonly ActivityTracker Tracker = new ActivityTracker();

    protected TextView _txtStatus;
    protected ProgressBar _prgSplash;
    protected Button _btnRetry;

    protected override void TrackResumed()
    {
      Tracker.IsActive = true;
    }

    protected override void TrackPaused()
    {
      Tracker.IsActive = false;
    }

    /// <summary>
    /// Returns false. Connectivity failures on this screen are shown by OnStaticDataTaskComplete
    /// through the status text and the retry button.
    /// </summary>
    protected override bool AutoHandleNotConnected
    {
      get
      {
        return false;
      }
    }

    protected void SetStatusText(int resid)
    {
      // Returns early before the layout is loaded, as happens when OnCreated takes the fast path
      // and never fetches the views.
      if (_txtStatus == null)
        return;

      RunOnUiThreadIfRequired(()
        => _txtStatus.SetText(resid));
    }

    protected void SetStatusText(string str)
    {
      if (_txtStatus == null)
        return;

      // A null string is shown as empty text.
      RunOnUiThreadIfRequired(()
        => _txtStatus.Text = str ?? "");
    }

    protected override bool ShouldContinueOnCreate()
    {
      return true;
    }

    protected override void OnCreated(Bundle savedInstanceState)
    {
      // Fast path: core data is ready and either no password is stored or a candidate is already
      // signed in. Routing then happens without showing the splash layout.
      if (AppModel.CoreDataTaskCompleted && (this.ClientSettings.UserPassword == null || AppModel.SignedInCandidate != null))
      {
        this.OnSignedInCandidateTaskComplete(false);
      }
      else
      {
        SetContentView(Resource.Layout.SplashView);

        this.FetchView(ref _txtStatus, Resource.Id.txtSplashStatus);
        this.FetchView(ref _prgSplash, Resource.Id.prgSplash);
        this.FetchView(ref _btnRetry, Resource.Id.btnSplashRetry);

        _btnRetry.Click += this._btnRetry_Click;

        SetStatusText(Resource.String.Splash_SettingUpFirstLaunch);

        this.LogEventVerbose("CoreDataWait");

        // Completion is handled later by a continuation, so OnCreated returns with the progress
        // bar showing.
        this.WaitForStaticDataTask();
      }
    }

    private void _btnRetry_Click(object sender, EventArgs e)
    {
      // Schedules the package's launch intent to fire about 100 ms from now through AlarmManager,
      // then ends the process so the relaunch starts in a new process.
      var i = PackageManager.GetLaunchIntentForPackage(PackageName);
      var mPendingIntentId = 0;
      var mPendingIntent = PendingIntent.GetActivity(this, mPendingIntentId, i, PendingIntentFlags.UpdateCurrent);
      var mgr = (AlarmManager)GetSystemService(AlarmService);
      mgr.Set(AlarmType.Rtc, Java.Lang.JavaSystem.CurrentTimeMillis() + 100, mPendingIntent);
      Java.Lang.JavaSystem.Exit(-1);
    }

    protected void WaitForStaticDataTask()
    {
      // ContinueWith runs on success, failure or cancellation alike. OnStaticDataTaskComplete then
      // reads the outcome from the app model.
      AppModel.CoreDataTask.ContinueWith((t) =>
      {
        RunOnUiThreadIfRequired(() => this.OnStaticDataTaskComplete());
      });
    }

    protected void OnStaticDataTaskComplete()
    {
      this.LogEventVerbose("OnStaticDataTaskComplete");

      if (AppModel.CoreDataFailedToInitialise != false)
      {
        // On failure, the progress bar is hidden and the retry button shown, and nothing is
        // launched.
        SetStatusText(Resource.String.Splash_CheckConnectivity);
        _prgSplash.Visibility = ViewStates.Gone;
        _btnRetry.Visibility = ViewStates.Visible;
        return;
      }

      // With no stored password there is no sign-in to wait for, so routing goes ahead at once.
      if (this.ClientSettings.UserPassword == null)
      {
        this.OnSignedInCandidateTaskComplete(false);
        return;
      }

      SetStatusText(Resource.String.Splash_SigningIn);
      // After sign-in, the code waits for saved searches and messages. ContinueWith routes onward
      // whatever the final status, so a failed sign-in still leads to Search.
      AppModel.SignedInCandidateTask
        .Then(() => WaitForSavedSearchesAndAlerts())
        .ContinueWith((t) =>
        {
          RunOnUiThreadIfRequired(() => this.OnSignedInCandidateTaskComplete(true));
        });
    }

    /// <summary>
    /// Awaits the two tasks in order. An exception from either one faults the returned task.
    /// </summary>
    async private Task WaitForSavedSearchesAndAlerts()
    {
      await AppModel.SavedJobSearchesTask;
      await AppModel.CandidateMessagesTask;
    }

    protected void OnSignedInCandidateTaskComplete(bool shouldHaveSignedIn)
    {
      if (shouldHaveSignedIn)
      {
        var resp = AppModel.SignedInCandidate;
      }

      LaunchCorrectActivityForIntent();
    }

    /// <summary>
    /// Routing order: a SavedSearch extra is checked before an Action extra. Anything else opens
    /// Search plainly, including a SavedSearch string that parses to null.
    /// </summary>
    protected virtual void LaunchCorrectActivityForIntent()
    {
      this.LogEventVerbose("LaunchCorrectActivityForIntent");

      if (Intent.HasExtra("SavedSearch"))
      {
        var extra = Intent.GetStringExtra("SavedSearch");
        var search = APITypes.FromString<SavedJobSearch>(extra, false);
        var formessage = Intent.GetBooleanExtra("formessage", false);

        if (search != null)
        {
          // The search is cached in the app model, and only the returned id goes in the intent,
          // together with the autorun flag and, when present, formessage.
          var id = this.AppModel.AddSearchToCache(search, search.ID);

          var i = new Intent(this, typeof(Search));

          i.PutExtra("searchid", id);
          i.PutExtra("autorun", true);

          this.SetTrackingInfoOverrideToIntent(i, null);

          if (formessage)
            i.PutExtra("formessage", true);

          StartActivity(i);

          return;
        }
      }
      else if (Intent.HasExtra("Action"))
      {
        var action = Intent.GetStringExtra("Action");

        var i = new Intent(this, typeof(Search));

        // ClearTop removes activities above any existing Search in the task before the action is
        // delivered.
        i.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);

        i.PutExtra("Action", action);

        this.SetTrackingInfoOverrideToIntent(i, null);


        StartActivity(i);

        return;
      }

      // Because of NoHistory, the splash leaves the back stack once Search starts.
      StartActivity(typeof(Search));
    }
  }

  [Activity(
    Label = "@string/Intent_Filter_ViewJob_Label",
    Icon = "@drawable/ic_launcher",
Theme = "@style/ApplicationThemeSelector.Splash",
NoHistory = true)]
  [IntentFilter(new[] { Intent.ActionView, },
    DataScheme = "http", DataHost = "@string/Intent_Filter_WebHost", DataPathPattern = "/j*J*obl*L*anding\\\\.aspx",
    Categories = new[] { Intent.CategoryBrowsable, Intent.CategoryDefault, })]
  [IntentFilter(new[] { Intent.ActionView, },
    DataScheme = "https", DataHost = "@string/Intent_Filter_WebHost", DataPathPattern = "/e*E*mailL*l*ink\\\\.aspx",
    Categories = new[] { Intent.CategoryBrowsable, Intent.CategoryDefault, })]
  [IntentFilter(new[] { Intent.ActionView, },
    DataScheme = "https", DataHost = "@string/Intent_Filter_WebHost", DataPathPattern = "@string/Intent_Filter_DataPathPattern_AppLinks",
    Categories = new[] { Intent.CategoryBrowsable, Intent.CategoryDefault, })]
  [IntentFilter(new[] { Intent.ActionView, },
    DataScheme = "http", DataHost = "@string/Intent_Filter_WebHost", DataPathPattern = "@string/Intent_Filter_DataPathPattern_AppLinks",
    Categories = new[] { Intent.CategoryBrowsable, Intent.CategoryDefault, })]
  [IntentFilter(new[] { Intent.ActionView, },
    DataScheme = "@string/Intent_Filter_iPhoneScheme", DataHost = "@string/Intent_Filter_iPhoneHost", DataPath = "/viewjob",
    Categories = new[] { Intent.CategoryBrowsable, Intent.CategoryDefault, })]
  [IntentFilter(new[] { Intent.ActionView, },
    DataScheme = "https", DataHost = "@string/Intent_Filter_WebHost", DataPathPattern = "/j*J*obl*L*anding\\\\.aspx",
    Categories = new[] { Intent.CategoryBrowsable, Intent.CategoryDefault, })]
  [IntentFilter(new[] { Intent.ActionView, },
    DataScheme = "http", DataHost = "@string/Intent_Filter_WebHost", DataPathPattern = "/e*E*mailL*l*ink\\\\.aspx",
    Categories = new[] { Intent.CategoryBrowsable, Intent.CategoryDefault, })]
  [Preserve(AllMembers = true)]
  public class Splash_ViewJob : Splash
  {
    public const string IntentDataHost = "Splash_ViewJob";
    // The new keyword hides Splash.Tracker, so this activity type is tracked separately.
    // ActivityTrackers lists both trackers.
    internal static new readonly ActivityTracker Tracker = new ActivityTracker();

    protected override void TrackResumed()
    {
      Tracker.IsActive = true;
    }

    protected override void TrackPaused()
    {
      Tracker.IsActive = false;
    }

    protected override void LaunchCorrectActivityForIntent()
    {
      // Only view intents from the web-link filters resolve a URL. Any other launch uses the base
      // Search routing.
      if (this.Intent.Action != Intent.ActionView)
      {
        base.LaunchCorrectActivityForIntent();
      }
      else
      {
        // The lookup runs on a pool thread. Exceptions are caught inside LaunchForJobAsync, and
        // its UI work is posted back through RunOnUiThreadIfRequired.
        Task.Run(async () =>
        {
          await LaunchForJobAsync();
        });
      }
    }

    async Task LaunchForJobAsync()
    {
      WebInteropObject interopObject;

      try
      {
        interopObject = await GetInteropObject(Intent.DataString);

        // A URL that is not absolute gives null, which is handled like an unsuccessful lookup: a
        // toast is shown and the splash closes without launching anything.
        if (interopObject == null || !interopObject.Success)
        {
          RunOnUiThreadIfRequired(() =>
          {
            Toast.MakeText(this, "Job is no longer available", ToastLength.Long).Show();

            Finish();
          });
        }
        else
        {
          var i = default(Intent);
          var job = interopObject as WebInteropJob;

          // A job result opens JobDetail with the permanent id and the serialised job. An
          // application form opens Apply with its job ids and the serialised form.
          if (job != null)
          {
            i = new Intent(Application.Context, typeof(JobDetail));

            i.SetAction(Intent.ActionView);
            i.PutExtra("jobid", job.Job.PermanentID);
            i.PutExtra("job", APITypes.ToString((job.Job)));
          }
          else
          {
            var form = interopObject as WebInteropJobApplicationForm;

            if (form != null)
            {
              i = new Intent(Application.Context, typeof(Apply));

              i.SetAction(Intent.ActionView);
              i.PutExtra("jobIDs", form.Form.JobIDs.ToArray());
              i.PutExtra("form", APITypes.ToString(form.Form));
            }
            else
            {

              // A result of any other type falls back to Search routing. Returning here skips the
              // launch code below, which needs a non-null intent.
              base.LaunchCorrectActivityForIntent();
              return;
            }
          }

          // Tracking info from the lookup, when present, overrides the tracking on the outgoing
          // intent.
          if (interopObject.TrackingInfo != null)
            this.SetTrackingInfoOverrideToIntent(i, interopObject.TrackingInfo);

          RunOnUiThreadIfRequired(() =>
          {
            StartActivity(i);
            Finish();
          });
        }
      }
      catch (Exception)
      {
        // Any exception from the lookup, the casts or building the intent falls back to the base
        // Search routing.
        base.LaunchCorrectActivityForIntent();
      }
    }

    protected Task<WebInteropObject> GetInteropObject(string url)
    {
      Uri uri;
      // A string that is not an absolute URI returns a completed null task without making a
      // request.
      if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
        return Task.FromResult<WebInteropObject>(null);

      return GetInteropObject(uri);
    }

    protected virtual Task<WebInteropObject> GetInteropObject(Uri url)
    {
      // Casts the client's job result to the common base type. A faulted request makes t.Result
      // throw an AggregateException, which LaunchForJobAsync catches.
      return APIClient.Client.GetJob(url).ContinueWith(t =>
        {
          return (WebInteropObject)t.Result;
        });
    }
  }

  [Activity(
    Label = "@string/Intent_Filter_ApplyJob_Label",
    Icon = "@drawable/ic_launcher",
Theme = "@style/ApplicationThemeSelector.Splash",
NoHistory = true)]
  [IntentFilter(new[] { Intent.ActionView, },
    DataScheme = "http", DataHost = "@string/Intent_Filter_WebHost", DataPathPattern = "/e*E*mailL*l*ink\\\\.aspx",
    Categories = new[] { Intent.CategoryBrowsable, Intent.CategoryDefault, })]

  [IntentFilter(new[] { Intent.ActionView, },
    DataScheme = "https", DataHost = "@string/Intent_Filter_WebHost", DataPathPattern = "/e*E*mailL*l*ink\\\\.aspx",
    Categories = new[] { Intent.CategoryBrowsable, Intent.CategoryDefault, })]

  [IntentFilter(new[] { Intent.ActionView, },
    DataScheme = "https", DataHost = "@string/Intent_Filter_WebHost", DataPathPattern = "@string/Intent_Filter_DataPathPattern_AppLinks",
    Categories = new[] { Intent.CategoryBrowsable, Intent.CategoryDefault, })]
  [IntentFilter(new[] { Intent.ActionView, },
    DataScheme = "http", DataHost = "@string/Intent_Filter_WebHost", DataPathPattern = "@string/Intent_Filter_DataPathPattern_AppLinks",
    Categories = new[] { Intent.CategoryBrowsable, Intent.CategoryDefault, })]
  [Preserve(AllMembers = true)]
  public class Splash_ApplyJob : Splash_ViewJob
  {
    public const string IntentDataHost = "Splash_ApplyJob";
    // Hides the inherited tracker so this activity type reports its own foreground state.
    internal static new readonly ActivityTracker Tracker = new ActivityTracker();

    protected override void TrackResumed()
    {
      Tracker.IsActive = true;
    }

    protected override void TrackPaused()
    {
      Tracker.IsActive = false;
    }

    protected override Task<WebInteropObject> GetInteropObject(Uri url)
    {
      // Only the lookup differs from Splash_ViewJob: the URL is resolved as an application form.
      // The inherited code still picks Apply or JobDetail from the returned type.
      return APIClient.Client.GetApplicationForm(url).ContinueWith(t =>
        {
          return (WebInteropObject)t.Result;
        });
    }
  }
}
