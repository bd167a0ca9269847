/*
 * Base for preference screens that gives them the shared API client, client settings and app
 * model, and sends the user back to the splash screen if core data has not finished loading. Pause
 * and resume call overridable tracking hooks before the base lifecycle runs, and resuming also
 * clears every posted notification.
 */
namespace com.lanvoto.app.Activities
{
  using System;

  using Android.App;
  using Android.Content;
  using Android.OS;
  using Android.Preferences;

  using LanvoTo.API;

  public class BasePreferenceActivity : PreferenceActivity
  {
    protected IClientSettings ClientSettings { get { return APIClient.ClientSettings; } }
    protected IClient Client { get { return APIClient.Client; } }
    protected AppModel AppModel { get { return AppModel.Instance; } }

    public BasePreferenceActivity()
      : base()
    {

    }

    protected BasePreferenceActivity(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
      : base(javaReference, transfer)
    {

    }

    protected void ReLaunchToSplash()
    {
      var i = new Intent(this, typeof(Splash));

      // ClearTop removes any activities above an existing splash, and NoHistory keeps the splash
      // out of the back stack once it moves on.
      i.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop | ActivityFlags.NoHistory);

      StartActivity(i);
      Finish();
    }

    protected override void OnCreate(Bundle savedInstanceState)
    {
      base.OnCreate(savedInstanceState);

      // Any status other than RanToCompletion sends the user to the splash, including a task that
      // is still running, faulted or cancelled.
      if (AppModel.CoreDataTask.Status != System.Threading.Tasks.TaskStatus.RanToCompletion)
        ReLaunchToSplash();
    }

    protected virtual void TrackPaused()
    {
    }

    protected virtual void TrackResumed()
    {
    }

    protected override void OnPause()
    {
      this.TrackPaused();

      base.OnPause();
    }

    protected override void OnResume()
    {
      this.TrackResumed();

      var notifManager = GetSystemService(NotificationService) as NotificationManager;
      notifManager.CancelAll();

      base.OnResume();
    }
  }
}
