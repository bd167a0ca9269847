/*
 * Preference screen that can be opened by a view intent on its own URI scheme. It loads its items
 * from an XML resource and attaches handlers by looking up each preference through its
 * string-resource key. Clicks open the candidate screen or show the change log and licence
 * dialogs, and toggling push notifications passes the new value to the app model.
 */
namespace com.lanvoto.app.Activities
{
  using System;

  using Android.App;
  using Android.Content.PM;
  using Android.Content;
  using Android.OS;
  using Android.Preferences;
  using Android.Runtime;

  using com.lanvoto.app.Fragments;

  using Debug = System.Diagnostics.Debug;

  [Activity(
Label = "@string/ActivityLabel_Preferences",
    LaunchMode = LaunchMode.SingleTask)]
  [IntentFilter(new[] { Intent.ActionView },
    DataScheme = "com.lanvoto.app", DataHost = "Preferences",
    Categories = new[]{ Intent.CategoryDefault })]
  public partial class Preferences : BasePreferenceActivity
  {
    // Matches the scheme and host declared in the IntentFilter above, so a view intent on this
    // string opens this screen.
    public const string HyperLinkString = "com.lanvoto.app://Preferences";

    protected override void OnCreate(Bundle savedInstanceState)
    {
      // If core data is not ready, the base call may already have started the splash and finished
      // this activity. The preference setup below still runs afterward.
      base.OnCreate(savedInstanceState);

      this.AddPreferencesFromResource(Resource.Xml.Preferences);

      Preference pref = null;

      pref = this.FindPreference(this.Resources.GetString(Resource.String.JobsHubPreferencePrefKey_ConfigureNotifications));

      pref.PreferenceClick += ConfigureNotifications_PreferenceClick;

      pref = this.FindPreference(this.Resources.GetString(Resource.String.JobsHubPreferencePrefKey_ChangeLog));

      pref.PreferenceClick += ChangeLog_PreferenceClick;

      pref = this.FindPreference(this.Resources.GetString(Resource.String.JobsHubPreferencePrefKey_OpenSourceLicenses));

      pref.PreferenceClick += OpenSourceLicenses_PreferenceClick;

      pref = this.FindPreference(this.Resources.GetString(Resource.String.SettingsEnablePushNotificationsKey));

      pref.PreferenceChange += EnablePushNotifications_PreferenceChange;
    }

    private void EnablePushNotifications_PreferenceChange(object sender, Preference.PreferenceChangeEventArgs e)
    {
      // The new value is cast straight to bool and handed to the app model.
      this.AppModel.SetPushNotificationsEnabled((bool)e.NewValue);
    }

    private void ConfigureNotifications_PreferenceClick(object sender, Preference.PreferenceClickEventArgs e)
    {
      var intent = new Intent(this, typeof(Candidate));

      // ReorderToFront brings an existing Candidate activity forward instead of stacking a second
      // copy.
      intent.AddFlags(ActivityFlags.ReorderToFront);

      this.StartActivity(intent);
    }

    private void OpenSourceLicenses_PreferenceClick(object sender, Preference.PreferenceClickEventArgs e)
    {
      var dialog = OpenSourceDialogFragment.CreateDialog(this, Resources, Assets);

      // CreateDialog may return null, and then the click does nothing.
      if (dialog != null)
        dialog.Show();
    }

    private void ChangeLog_PreferenceClick(object sender, Preference.PreferenceClickEventArgs e)
    {
      var dialog = ChangeLogDialogFragment.CreateDialog(this, Resources, Assets);

      if (dialog != null)
        dialog.Show();
    }
  }
}
