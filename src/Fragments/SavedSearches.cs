/*
 * Lists the signed-in candidate's saved job searches and lets the user open, delete or manage
 * alerts on each one. The adapter raises events for new row layouts, delete requests and alert
 * requests, which this fragment handles. The row index of an alert request is stored in a field,
 * and the context menu callbacks read it later. Push and email alerts are switched on or off by
 * setting or clearing a configuration on the saved search and then calling SaveAlerts. The
 * empty-list text follows the app model's sign-in and loading state.
 */
namespace com.lanvoto.app.Fragments
{
  using System;
using System.ComponentModel;
using System.Threading.Tasks;
  using Activities;
  using Candidate = Activities.Candidate;
  using Android.App;
  using Android.Content;
  using Android.OS;
  using Android.Runtime;
  using Android.Views;
  using Android.Widget;
  using static APIClient;
  using LanvoTo.API;

  public class SavedSearches : BaseListFragment
  {
    SavedJobSearchAdapter _savedJobSearchAdapter;

    /// <summary>
    /// These are the item ids the context menu adds and that OnContextItemSelected switches on.
    /// </summary>
    const int Menu_EnablePushAlerts = 100;
    const int Menu_DisablePushAlerts = 101;
    const int Menu_ConfigurePushAlerts = 102;
    const int Menu_EnableEmailAlerts = 103;
    const int Menu_DisableEmailAlerts = 104;
    const int Menu_ConfigureEmailAlerts = 105;

    /// <summary>
    /// Set when an alert request arrives and read by both context menu callbacks, because the menu
    /// itself does not carry the row.
    /// </summary>
    int _contextMenuSavedSearchPosition;

    Candidate CandidateActivity
    {
      get
      {
        // This is null when the host activity is not a Candidate, and callers check for that.
        return this.Activity as Candidate;
      }
    }
    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
      return inflater.Inflate(Resource.Layout.SavedSearchesLayout, container, false);
    }

    public override void OnActivityCreated(Bundle savedInstanceState)
    {
      base.OnActivityCreated(savedInstanceState);
      ListView.Adapter = _savedJobSearchAdapter = new SavedJobSearchAdapter(Activity);

      _savedJobSearchAdapter.NewItemLayoutCreated += _savedJobSearchAdapter_NewItemLayoutCreated;
      _savedJobSearchAdapter.DeleteSearchRequested += _savedJobSearchAdapter_DeleteSearchRequested;
      _savedJobSearchAdapter.ManageAlertsRequested += _savedJobSearchAdapter_ManageAlertsRequested;
      ListView.ItemClick += ListView_ItemClick;
      UpdateEmptyText();
    }

    private void _savedJobSearchAdapter_ManageAlertsRequested(object sender, int position)
    {
      // The position is stored before the SavingAlerts check, but the menu only opens when no
      // alert save is running for that row.
      _contextMenuSavedSearchPosition = position;
      if (_savedJobSearchAdapter[position].SavingAlerts)
        return;
      Activity.OpenContextMenu((View)sender);
    }

    private void _savedJobSearchAdapter_DeleteSearchRequested(object sender, int position)
    {
      // The item is read before the prompt is shown, so the OK handler deletes the search that was
      // tapped.
      var search = _savedJobSearchAdapter[position];
      if (!APIClient.ClientSettings.GetLocal<bool>("DontRemind_DeleteSavedSearch"))
      {
        var frag = new ConfirmDialogFragment(Resource.String.general_prompt_deletesearch_title,
          Resource.String.general_prompt_deletesearch_description,
          Resource.String.general_prompt_deletesearch_delete,
          Resource.String.general_prompt_deletesearch_keep,
          Resource.String.general_prompt_dontremind,
          null, false, false);
        frag.Ok += (o, e) =>
        {
          LogVerbose("Dialog OK");
          // Both OK and Cancel respect the checkbox, so ticking it suppresses later prompts
          // whichever button is pressed.
          if (frag.chkDontRemindChecked.GetValueOrDefault())
            APIClient.ClientSettings.SetLocal<bool>("DontRemind_DeleteSavedSearch", true);
          DeleteSavedSearchAndReload(search.ID);
        };
        frag.Cancel += (o, e) =>
        {
          LogVerbose("Dialog Cancel");
          if (frag.chkDontRemindChecked.GetValueOrDefault())
            APIClient.ClientSettings.SetLocal<bool>("DontRemind_DeleteSavedSearch", true);
        };
        frag.Show(FragmentManager, "");
      }
      else
        DeleteSavedSearchAndReload(search.ID);
    }

    void _savedJobSearchAdapter_NewItemLayoutCreated(object sender, Resources.item_SavedJobSearchLayout e)
    {
      // Only the alert button and count label get a context menu, and OnCreateContextMenu ignores
      // any other view.
      RegisterForContextMenu(e.btnAlerts);
      RegisterForContextMenu(e.lblAlertCount);
    }

    public override void OnResume()
    {
      base.OnResume();
      // Subscribing in OnResume and unsubscribing in OnPause keeps the handler attached only while
      // the fragment is visible.
      this.AppModel.PropertyChanged += AppModel_PropertyChanged;
      UpdateEmptyText();
    }



    public override void OnPause()
    {
      base.OnPause();
      this.AppModel.PropertyChanged -= AppModel_PropertyChanged;
    }

    void AppModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Property changes can still arrive after the fragment is detached, and UpdateEmptyText
      // needs the Activity, so those are dropped.
      if(!IsAdded)
        return;
      if(e.PropertyName == nameof(AppModel.SignedInCandidate) ||
        e.PropertyName == nameof(AppModel.LoadingSavedJobSearches))
        UpdateEmptyText();
    }

    public override void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
    {
      base.OnCreateContextMenu(menu, v, menuInfo);
      if (v.Id != Resource.Id.btnAlerts && v.Id != Resource.Id.lblAlertCount)
        return;
      var savedSearch = _savedJobSearchAdapter[_contextMenuSavedSearchPosition];
      menu.SetHeaderTitle(savedSearch.Name);
      // Group 1 holds the push items and group 2 the email items. When an alert type is off, its
      // Configure item is still added but greyed out by disabling the group, while the Enable item
      // sits in group 0.
      if (savedSearch.PushNotifyConfiguration != null)
      {
        menu.Add(1, Menu_DisablePushAlerts, 0, Resource.String.menu_disablepushalerts);
        menu.Add(1, Menu_ConfigurePushAlerts, 0, Resource.String.menu_configurepushalerts);
      }
      else
      {
        menu.Add(0, Menu_EnablePushAlerts, 0, Resource.String.menu_enablepushalerts);
        menu.Add(1, Menu_ConfigurePushAlerts, 0, Resource.String.menu_configurepushalerts);
        menu.SetGroupEnabled(1, false);
      }

      if (savedSearch.EmailAlertConfiguration != null)
      {
        menu.Add(2, Menu_DisableEmailAlerts, 0, Resource.String.menu_disableemailalerts);
        menu.Add(2, Menu_ConfigureEmailAlerts, 0, Resource.String.menu_configureemailalerts);
      }
      else
      {
        menu.Add(0, Menu_EnableEmailAlerts, 0, Resource.String.menu_enableemailalerts);        
        menu.Add(2, Menu_ConfigureEmailAlerts, 0, Resource.String.menu_configureemailalerts);
        menu.SetGroupEnabled(2, false);
      }
    }

    public override bool OnContextItemSelected(IMenuItem item)
    {
      var theSearch = _savedJobSearchAdapter[_contextMenuSavedSearchPosition];
      Task saveTask;
      switch(item.ItemId)
      {
        case Menu_EnablePushAlerts:
          theSearch.PushNotifyConfiguration = AppModel.CreateDefaultPushNotifyConfiguration();
          saveTask = theSearch.SaveAlerts();
          break;

        case Menu_DisablePushAlerts:
          // The quiet-hours prompt appears only when quiet hours are off and it has not been shown
          // before. The flag is set before the dialog opens, so cancelling it still stops the
          // prompt from coming back, and the configuration is then cleared only on OK.
          if(!ClientSettings.GetLocal<bool>("QuietHoursPrompted") && !AppModel.EnableQuietHours)
          {
            var frag = new ConfirmDialogFragment(Resource.String.prompt_disablepush_title,
              Resource.String.prompt_disablepush_description,
              Resource.String.prompt_disablepush_ok,
              Resource.String.prompt_disablepush_cancel,
              0,
              null, true, true);
            frag.Ok += (o,e)=>
            {
              theSearch.PushNotifyConfiguration = null;
              saveTask = theSearch.SaveAlerts();
            };
            ClientSettings.SetLocal<bool>("QuietHoursPrompted", true);
            frag.Show(FragmentManager, "");
          }
          else
          {
            theSearch.PushNotifyConfiguration = null;
            saveTask = theSearch.SaveAlerts();
          }
          break;

        case Menu_ConfigurePushAlerts:
          // The dialog edits a clone, so the saved search only changes when OK copies the clone
          // back and saves it; cancelling leaves the original untouched.
          var configClone = theSearch.PushNotifyConfiguration.CloneAPIObject();
          var dialog = new PushNotificationDialogFragment(theSearch.Name, configClone);
          dialog.Ok += (o, e) =>
          {
            theSearch.PushNotifyConfiguration = configClone;
            saveTask = theSearch.SaveAlerts();
          };
          dialog.Show(FragmentManager, "");
          break;

        case Menu_EnableEmailAlerts:
          theSearch.EmailAlertConfiguration = AppModel.CreateDefaultEmailAlertConfiguration();
          saveTask = theSearch.SaveAlerts();
          break;

        case Menu_DisableEmailAlerts:
          theSearch.EmailAlertConfiguration = null;
          saveTask = theSearch.SaveAlerts();
          break;

        case Menu_ConfigureEmailAlerts:
          var emailConfigClone = theSearch.EmailAlertConfiguration.CloneAPIObject();
          var emailDialog = new EmailAlertDialogFragment(theSearch.Name, emailConfigClone);
          emailDialog.Ok += (o, e) =>
          {
            theSearch.EmailAlertConfiguration = emailConfigClone;
            saveTask = theSearch.SaveAlerts();
          };
          emailDialog.Show(FragmentManager, "");
          break;

      }

      // True is returned for every item id, including ones this switch does not handle.
      return true;
    }
    void ListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
    {
      var savedJobSearch = _savedJobSearchAdapter[e.Position];
      AppModel.AddSearchToCache(savedJobSearch.Search);
      var i = new Intent(Activity, typeof(Search));
      // ReorderToFront brings an existing Search activity forward instead of stacking a new one.
      // The extras tell it which cached search to load and that it should run it straight away.
      i.AddFlags(ActivityFlags.ReorderToFront);
      i.PutExtra("searchid", savedJobSearch.ID);
      i.PutExtra("autorun", true);
      if(CandidateActivity != null)
      {
        CandidateActivity.SetTrackingInfoOverrideToIntent(i, new TrackingInfo { Source = "SavedSearch" });        
      }
      StartActivity(i);
    }

    Task DeleteSavedSearchAndReload(string id)
    {
        // The returned task comes from the app model, and callers in this class do not await it.
        return this.AppModel.DeleteSavedJobSearch(id);
    }

    void UpdateEmptyText()
    {
      // Model change events may fire off the UI thread, so the call re-posts itself to the main
      // looper before touching views.
      if (Android.OS.Looper.MyLooper() != Activity.MainLooper)  
      {
        RunOnUiThread(() => UpdateEmptyText());  
        return;  
      }
      var emptyText = (TextView)ListView.EmptyView;
      // Text is chosen in priority order: an error outranks loading, loading outranks an empty
      // list, and a signed-out user gets the not-signed-in text.
      if(AppModel.SignedInCandidate != null)
      {
        if(AppModel.SavedJobSearchException != null)
          emptyText.SetText(Resource.String.SavedSearches_Error);
        else if(AppModel.LoadingSavedJobSearches)
          emptyText.SetText(Resource.String.SavedSearches_Loading);
        else
          emptyText.SetText(Resource.String.SavedSearches_Empty);
      }
      else
        emptyText.SetText(Resource.String.SavedSearches_NotSignedIn);
    }
  }
}
