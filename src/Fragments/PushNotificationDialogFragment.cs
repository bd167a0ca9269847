/*
 * Shows a dialog for choosing how often push notifications arrive for a saved job search, and
 * edits the configuration object passed in. GetDialogBuilder builds the frequency choices from two
 * parallel resource arrays and preselects the spinner from the current Frequency. OnOk reads the
 * spinner back and stores the chosen hours before handing off to the base handler.
 */
namespace com.lanvoto.app.Fragments
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  using Android.App;
  using Android.Content;
  using Android.Runtime;
  using Android.OS;
  using Android.Views;
  using Android.Widget;
  using static APIClient;
  using LanvoTo.API;

  public class PushNotificationDialogFragment : AlertConfigurationDialogFragmentBase<SavedJobSearchPushNotifyConfiguration, Resources.Dialog_PushNotifyLayout>
  {
    BindableDelegatingSpinnerAdapter<FrequencyModel[], FrequencyModel> _adapter;
    public PushNotificationDialogFragment(string searchName, SavedJobSearchPushNotifyConfiguration configuration)
      :base(searchName, configuration)
    {
    }

    protected override AlertDialog.Builder GetDialogBuilder(Bundle savedInstanceState)
    {
      RetainInstance = true;
      var frequencyDescriptions = Resources.GetStringArray(Resource.Array.frequency);
      var frequencyValues = Resources.GetIntArray(Resource.Array.frequency_values);
      // Zip pairs each description with the value at the same index and stops at the shorter
      // array, so each spinner item carries both its label and its hour count.
      _adapter = new BindableDelegatingSpinnerAdapter<FrequencyModel[], FrequencyModel>(Activity,
        frequencyDescriptions.Zip(frequencyValues, (s,i)=> new FrequencyModel(s,i)).ToArray(),
        f=>f.Description);

      var builder = new AlertDialog.Builder(Activity);
      var view = Activity.LayoutInflater.Inflate(Resource.Layout.dialog_pushnotify, null);

      Helper = new Resources.Dialog_PushNotifyLayout(view);

      var fmt = Resources.GetString(Resource.String.push_dialog_configure_description).ExpandResourceLookups(Resources);
      Helper.textView2.SetText(Android.Text.Html.FromHtml(fmt), TextView.BufferType.Normal);
      Helper.textView2.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;

      Helper.spinner1.Adapter = _adapter;
      
      // A missing Frequency counts as one hour, and the int cast truncates, so 90 minutes becomes
      // 1; an hour count not found in frequency_values falls back to the first entry.
      var frequency =(int) Configuration.Frequency.GetValueOrDefault(System.TimeSpan.FromHours(1)).TotalHours;
      var selectedIndex = System.Array.IndexOf(frequencyValues, frequency);
      if(selectedIndex < 0)
        selectedIndex = 0;
      Helper.spinner1.SetSelection(selectedIndex);

      builder.SetView(view);
      return builder;
    }

    protected override void OnOk(object sender, DialogClickEventArgs e)
    {
      var selectedFrequency = _adapter[Helper.spinner1.SelectedItemPosition];
      // Hours comes from the selected item, so a value of 24 is stored as a one-day TimeSpan.
      Configuration.Frequency = System.TimeSpan.FromHours(selectedFrequency.Hours);
      base.OnOk(sender, e);
    }
  }
}
