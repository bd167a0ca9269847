/*
 * Shows a dialog for storing the current job search, passed in as XML, either as a new named saved
 * search or over an existing one. OnCreateDialog inflates the layout, caches its views, takes a
 * snapshot of the app model's saved searches and calls BindUI to pick the editing layout. OnStart
 * then puts this fragment in as the OK button's click listener, so a failed check leaves the
 * dialog open. OnClick checks the input, switches to the progress layout and starts SaveAsNew or
 * SaveAsExisting. Those two deserialize the XML, call the client, refresh the model, reapply alert
 * settings, then toast and dismiss. The XML is written to the instance state bundle so it survives
 * recreation.
 */
using System;
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

using LanvoTo.API;

namespace com.lanvoto.app.Fragments
{
    public class SaveSearchDialogFragment : BaseDialogFragment, View.IOnClickListener
    {
        /// <summary>
        /// Spinner entry wrapping one saved search; an entry whose SavedSearch is null stands for
        /// the "new search" choice.
        /// </summary>
        class SavedJobSearchItem
        {
            Context _context;
            public SavedJobSearchItem (Context context)
            {
                _context = context;
            }
            public SavedJobSearchModel SavedSearch { get; set; }

            /// <summary>
            /// Null for the "new search" entry, since it has no server record.
            /// </summary>
            public string ID { 
                get 
                {
                    return SavedSearch == null ? null : SavedSearch.ID;    
                }
            }

            public string Text
            {
                get
                {
                    return SavedSearch == null ? _context.Resources.GetString (Resource.String.Fragment_SaveSearchDialog_NewSearch) : 
                        SavedSearch.Name;
                }
            }

            /// <summary>
            /// ArrayAdapter with a plain layout shows each item's ToString, so this text is what a
            /// spinner row displays.
            /// </summary>
            public override string ToString ()
            {
                return Text;
            }
        }

        /// <summary>
        /// Position 0 is always the "new search" entry, followed by one entry per saved search in
        /// collection order. With saved searches A and B the list is [new, A, B], so spinner
        /// position n &gt; 0 maps to saved search n - 1.
        /// </summary>
        class SavedJobSearchItemAdapter : ArrayAdapter<SavedJobSearchItem>
        {
            Context _context;
            public SavedJobSearchItemAdapter (Context context)
                : base (context, Android.Resource.Layout.SimpleSpinnerDropDownItem) 
            {
                _context = context;

                // Reads the app model at construction time rather than the fragment's own
                // _savedSearches field.
                var savedSearches = AppModel.Instance.SavedJobSearches;

                Add (new SavedJobSearchItem (context));

                if (savedSearches != null && savedSearches.Count > 0)
                {
                    foreach (var searchItem in savedSearches.Select (s => new SavedJobSearchItem (context) { SavedSearch = s }))
                    {
                        Add (searchItem);
                    }
                }
            }
        }

        /// <summary>
        /// Serialized SavedJobSearch holding the criteria to save; set by the constructor or
        /// restored from the bundle.
        /// </summary>
        string _searchXml;
        TextView _lblExisting;
        Spinner _spnExisting;
        TextView _lblNewName;
        EditText _txtNewName;
        TextView _lblNewNameError;
        TextView _lblInProgress;
        ProgressBar _prgSaving;

        /// <summary>
        /// Snapshot taken in OnCreateDialog; it decides which layout BindUI shows and what
        /// IsUniqueName checks against.
        /// </summary>
        SavedJobSearchModelCollection _savedSearches;

        /// <summary>
        /// Built once by BindUI, which also wires the spinner and text handlers only at that
        /// moment, so they are never attached twice.
        /// </summary>
        SavedJobSearchItemAdapter _adapter;

        /// <summary>
        /// Used when the framework recreates the fragment; _searchXml is then restored in
        /// OnCreateDialog from savedInstanceState.
        /// </summary>
        public SaveSearchDialogFragment ()
        {
        }

        public SaveSearchDialogFragment (string searchXml)
        {
            _searchXml = searchXml;
        }

        public override Dialog OnCreateDialog (Bundle savedInstanceState)
        {
            if (savedInstanceState != null)
            {
                _searchXml = savedInstanceState.GetString ("searchXml");
            }

            if (Activity == null)
            {
                // Probably got a duff dialog fragment being restored - so return standard dialog.
                // Is there a better way to handle this?  We get exception in OnStart invoking GetButton.
                return base.OnCreateDialog (savedInstanceState);
            }

            #region helper disposes
            // Releases view wrappers left from an earlier OnCreateDialog before FindViewById
            // overwrites these fields.
            if (_lblExisting != null)
                _lblExisting.Dispose ();

            if (_spnExisting != null)
                _spnExisting.Dispose ();

            if (_lblNewName != null)
                _lblNewName.Dispose ();

            if (_txtNewName != null)
                _txtNewName.Dispose ();

            if (_lblNewNameError != null)
                _lblNewNameError.Dispose ();

            if (_lblInProgress != null)
                _lblInProgress.Dispose ();
            if (_prgSaving != null)
                _prgSaving.Dispose ();
            #endregion

            // Inflated with no parent because the AlertDialog takes it through SetView.
            var content = Activity.LayoutInflater.Inflate (Resource.Layout.D_SaveSearch, null);
            content.FindViewById (Resource.Id.D_SaveSearch_LblExisting, out _lblExisting);
            content.FindViewById (Resource.Id.D_SaveSearch_SpnExisting, out _spnExisting);
            content.FindViewById (Resource.Id.D_SaveSearch_LblNewName, out _lblNewName);
            content.FindViewById (Resource.Id.D_SaveSearch_TxtNewName, out _txtNewName);
            content.FindViewById (Resource.Id.D_SaveSearch_LblNewNameError, out _lblNewNameError);
            content.FindViewById (Resource.Id.D_SaveSearch_LblInProgress, out _lblInProgress);
            content.FindViewById (Resource.Id.D_SaveSearch_PrgSaving, out _prgSaving);

            _savedSearches = AppModel.Instance.SavedJobSearches;

            // Safe before the dialog exists because the false branch never touches Dialog; only
            // the true branch casts it.
            BindUI (false);
            
            var alertBuilder = new AlertDialog.Builder (Activity);
            alertBuilder.SetTitle (Resource.String.Dialog_Save_Search_Title);
            alertBuilder.SetCancelable (true);
            // AlertDialog closes itself after a Cancel tap; the empty delegate adds nothing to
            // that.
            alertBuilder.SetNegativeButton (Android.Resource.String.Cancel, delegate 
            {                                   
            });

            // We set the positive button listener in OnStart so we can prevent the dialog from auto-dismissing
            // when invoked.
            alertBuilder.SetPositiveButton (Android.Resource.String.Ok, delegate
            {   
            });

            alertBuilder.SetView(content);
            return alertBuilder.Create ();
        }

        /// <summary>
        /// Guards against a null bundle so the XML can still be written below.
        /// </summary>
        public override void OnSaveInstanceState ( Bundle outState )
        {
            if (outState == null) {
                outState = new Bundle ();
            }

            base.OnSaveInstanceState ( outState );
            outState.PutString ( "searchXml", _searchXml );
        }
        /// <summary>
        /// Switches between the editing layout and the progress layout, marshalled onto the UI
        /// thread so the async save methods can call it.
        /// </summary>
        void BindUI (bool inProgress)
        {
            RunOnUiThread (delegate
            {
                if (inProgress)
                {
                    _lblExisting.Visibility = ViewStates.Gone;
                    _spnExisting.Visibility = ViewStates.Gone;
                    _lblNewName.Visibility = ViewStates.Gone;
                    _txtNewName.Visibility = ViewStates.Gone;
                    _lblNewNameError.Visibility = ViewStates.Gone;

                    _prgSaving.Visibility = ViewStates.Visible;
                    _lblInProgress.Visibility = ViewStates.Visible;

                    // Hide positive and negative buttons
                    var dialog = (AlertDialog) Dialog;
                    // Called only after the dialog is shown, so the buttons exist; disabling both
                    // keeps a second tap from starting another save or cancelling a save under
                    // way.
                    var posBtn = dialog.GetButton ((int) DialogButtonType.Positive);
                    var negBtn = dialog.GetButton ((int) DialogButtonType.Negative);
                    
                    posBtn.Enabled = false;
                    negBtn.Enabled = false;
                }
                else
                {
                    _prgSaving.Visibility = ViewStates.Gone;
                    _lblInProgress.Visibility = ViewStates.Gone;

                    // The existing-search picker is shown only when at least one saved search
                    // exists.
                    if (_savedSearches != null && _savedSearches.Count > 0)
                    {
                        // Create the adapter if there isn't one
                        if (_adapter == null)
                        {
                            _adapter = new SavedJobSearchItemAdapter (Activity);
                            _spnExisting.Adapter = _adapter;
                            // Picking an existing search clears the name field, and typing a name
                            // resets the spinner to "new search", so only one of the two choices
                            // is ever active. Clearing the text fires TextChanged, but the empty
                            // check stops it from resetting the spinner again.
                            _spnExisting.ItemSelected += (object o, AdapterView.ItemSelectedEventArgs e) =>
                            {
                                if (e.Position != 0)
                                {
                                    _txtNewName.Text = String.Empty;
                                }
                            };
                            _txtNewName.TextChanged += (object o, Android.Text.TextChangedEventArgs e) =>
                            {
                                if (!String.IsNullOrEmpty (_txtNewName.Text))
                                {
                                    _spnExisting.SetSelection (0);
                                }
                            };
                        }

                        _lblExisting.Visibility = ViewStates.Visible;
                        _spnExisting.Visibility = ViewStates.Visible;
                        _lblNewName.Visibility = ViewStates.Visible;
                        _txtNewName.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        // With nothing saved, only the name field shows, under a "save new" label.
                        // The hidden _lblExisting is what OnClick later uses to choose its path.
                        _lblExisting.Visibility = ViewStates.Gone;
                        _spnExisting.Visibility = ViewStates.Gone;
                        _lblNewName.SetText (Resource.String.Fragment_SaveSearchDialog_SaveNew);

                        _lblNewName.Visibility = ViewStates.Visible;
                        _txtNewName.Visibility = ViewStates.Visible;
                    }
                }
            });
        }

        /// <summary>
        /// Buttons exist only once base.OnStart has shown the dialog. Replacing the OK listener
        /// stops AlertDialog from dismissing on its own, so dismissal happens only in the save
        /// methods.
        /// </summary>
        public override void OnStart ()
        {
            base.OnStart ();

            var dialog = (AlertDialog) this.Dialog;
            if (dialog != null)
            {
                var posBtn = dialog.GetButton ((int) DialogButtonType.Positive);
                if (posBtn == null)
                {
                    Logger.LogVerbose ("Couldn't get positive button");
                    return;
                }
                posBtn.SetOnClickListener (this);
            }
        }

        /// <summary>
        /// Compares ordinal, ignoring case, and treats a null name as empty. For example, "Nurse
        /// Jobs" clashes with an existing "nurse jobs".
        /// </summary>
        bool IsUniqueName (string name)
        {
            if (_savedSearches == null || _savedSearches.Count == 0)
            {
                return true;
            }

            return !_savedSearches.Any (s => s.Name.Equals (name ?? String.Empty, StringComparison.OrdinalIgnoreCase));
        }

        bool IsValidName (string name)
        {
            return true;
        }
        
        /// <summary>
        /// Hides any earlier error first. The path taken depends on whether BindUI showed the
        /// existing-search picker.
        /// </summary>
        public void OnClick (View v)
        {
            _lblNewNameError.Visibility = ViewStates.Gone;
            string trimmedNewName = (_txtNewName.Text ?? String.Empty).Trim ();
            if (_lblExisting.Visibility == ViewStates.Gone)
            {
                if (trimmedNewName.Length == 0)
                {
                    _lblNewNameError.SetText (Resource.String.Fragment_SaveSearchDialog_Error2);
                    _lblNewNameError.Visibility = ViewStates.Visible;
                    return;
                }
                if (!IsValidName (trimmedNewName))
                {
                    _lblNewNameError.SetText (Resource.String.Fragment_SaveSearchDialog_Error);
                    _lblNewNameError.Visibility = ViewStates.Visible;
                    return;
                }

                BindUI (true);
                SaveAsNew (trimmedNewName);       
            }
            else 
            {
                // Any position other than 0 means overwriting that saved search; the name field is
                // then ignored.
                if (_spnExisting.SelectedItemPosition != 0)
                {
                    // _adapter is set here, because the picker is only made visible after BindUI
                    // has created it.
                    var existing = _adapter.GetItem (_spnExisting.SelectedItemPosition);
                    BindUI (true);
                    SaveAsExisting (existing); 
                }
                else
                {
                    if (trimmedNewName.Length == 0)
                    {
                        _lblNewNameError.SetText (Resource.String.Fragment_SaveSearchDialog_Error2);
                        _lblNewNameError.Visibility = ViewStates.Visible;
                        return;
                    }
                    if (!IsValidName (trimmedNewName))
                    {
                        _lblNewNameError.SetText (Resource.String.Fragment_SaveSearchDialog_Error);
                        _lblNewNameError.Visibility = ViewStates.Visible;
                        return;
                    }
                    if (!IsUniqueName (trimmedNewName))
                    {
                        _lblNewNameError.SetText (Resource.String.Fragment_SaveSearchDialog_Error3);
                        _lblNewNameError.Visibility = ViewStates.Visible;
                        return;
                    }
                    
                    BindUI (true);
                    SaveAsNew (trimmedNewName);
                }
            }
        }

        /// <summary>
        /// Deserializes a fresh object from _searchXml on each call, so every save starts from the
        /// criteria passed in. CloseInput is false because the StringReader is disposed by its own
        /// using block.
        /// </summary>
        SavedJobSearch CreateSavedJobSearch ()
        {
            var ser = new System.Runtime.Serialization.DataContractSerializer (typeof (SavedJobSearch));
            using (var stringReader = new System.IO.StringReader (_searchXml))
            {
                var settings = new System.Xml.XmlReaderSettings ();
                settings.CloseInput = false;
                using (var reader = System.Xml.XmlReader.Create (stringReader, settings))
                {
                    return (SavedJobSearch) ser.ReadObject (reader, false);
                }
            }
        }

        /// <summary>
        /// Creates the record on the server, then refreshes the model so the stored copy is there.
        /// It finds that copy by exact, case-sensitive name and attaches the default push
        /// configuration. Exceptions are caught here because async void leaves the caller nothing
        /// to await.
        /// </summary>
        async void SaveAsNew (string newName)
        {            
            try
            {
                newName = newName.Trim ();

                var search = CreateSavedJobSearch ();
                search.Name = newName;

                await Client.CreateSavedJobSearch (search);

                await AppModel.RefreshSavedSearches ();

                var jobSearch = AppModel.SavedJobSearches.SingleOrDefault (s => s.Name == newName);

                if (jobSearch != null)  
                {   // We found the job search in the server collection, so link our local
                    // object to the push notify configuration
                    jobSearch.PushNotifyConfiguration = AppModel.CreateDefaultPushNotifyConfiguration ();
                    await jobSearch.SaveAlerts ();
                }

                // Success and failure both dismiss; no path goes back to the editing layout.
                Toast.MakeText (Activity, "Search saved.", ToastLength.Short).Show ();
                Dismiss ();
            }
            catch (Exception)
            {
                Toast.MakeText (Activity, "Error occurred saving the search.", ToastLength.Long).Show ();
                Dismiss ();
            }
        }

        /// <summary>
        /// Keeps the chosen item's name and ID so the server updates that record instead of adding
        /// one. The alert settings put back afterwards come from the adapter's item, which was read
        /// before the refresh.
        /// </summary>
        async void SaveAsExisting (SavedJobSearchItem existing)
        {
            try
            {
                var search = CreateSavedJobSearch ();
                search.Name = existing.SavedSearch.Name;
                search.ID = existing.SavedSearch.ID;

                await Client.ModifySavedJobSearch (search);

                await AppModel.RefreshSavedSearches ();

                // Matched by ID, since the name could equally match but ID is the server's key for
                // this record.
                var jobSearch = AppModel.SavedJobSearches.SingleOrDefault (s => s.ID == existing.SavedSearch.ID);
                if (jobSearch != null) 
                {   // Restore email/push notification configuration since the ModifySavedJobSearch has wiped it.
                    jobSearch.EmailAlertConfiguration = existing.SavedSearch.EmailAlertConfiguration;
                    jobSearch.PushNotifyConfiguration = existing.SavedSearch.PushNotifyConfiguration;
                    await jobSearch.SaveAlerts ();
                }

                Toast.MakeText (Activity, "Search updated.", ToastLength.Short).Show ();
                Dismiss ();
            }
            catch (Exception)
            {
                Toast.MakeText (Activity, "Error occurred saving the search.", ToastLength.Long).Show ();
                Dismiss ();
            }
        }
    }
}
