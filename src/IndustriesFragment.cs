/*
 * A dialog fragment that lets the user choose industries for a SearchModel, listing
 * _search.Industries through an adapter and offering select-all and select-none buttons. OK
 * commits the edits with SaveToSearch and refreshes the Search activity's industry button; cancel
 * discards them with LoadFromSearch. Before Honeycomb it builds a styled Dialog that uses the
 * layout's own buttons, and from Honeycomb on it uses an AlertDialog. The search ID is stored in
 * the saved state so that a recreated fragment can look the search up again in the AppModel cache.
 */
using System;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Runtime;

namespace com.lanvoto.app.Fragments
{
    public class IndustriesFragment : Android.Support.V4.App.DialogFragment
    {
        private SearchModel _search;

        /// <summary>
        /// Used when the system recreates the fragment; _search is then restored in OnCreateDialog.
        /// </summary>
        public IndustriesFragment()  { }
        public IndustriesFragment(SearchModel search) 
        {
            _search = search;
        }

	    public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
	    {
		    return base.OnCreateView (inflater, container, savedInstanceState);
	    }

	    public override Dialog OnCreateDialog(Bundle bundle)
	    {
			// Recovers the search from the cache using the "searchid" key written by
			// OnSaveInstanceState.
			if (_search == null && bundle != null)
			{
				string id = bundle.GetString("searchid");
				if (id != null)
					_search = AppModel.Instance.GetSearchFromCache(id);
			
				// If the search cannot be found, the fragment dismisses itself and returns a
				// default dialog.
				if (_search == null)
				{
					Dismiss();
					return base.OnCreateDialog(bundle);
				}
			}
			
			View view = Activity.LayoutInflater.Inflate(Resource.Layout.industries_list, null);
			ListView list;
			view.FindViewById<ListView>(out list, Resource.Id.list);
			IndustrySelections.Adapter adapter = new IndustrySelections.Adapter(this.Activity, _search.Industries);
			list.Adapter = adapter;
			
			Button select_all;
			Button select_none;
			view.FindViewById<Button>(out select_all, Resource.Id.select_all);
			view.FindViewById<Button>(out select_none, Resource.Id.select_none);
			
			select_all.Click += (object o, EventArgs evt) => { adapter.SelectAll(); };
			select_none.Click += (object o, EventArgs evt) => { adapter.SelectNone(); };
			
			// On older versions the layout supplies the buttons: Button2 is wired as OK and
			// Button1 as cancel.
			if (Android.OS.Build.VERSION.SdkInt < BuildVersionCodes.Honeycomb)
			{
			    Button ok;
			    Button cancel;

                view.FindViewById<Button>(out ok, Android.Resource.Id.Button2);

                view.FindViewById<Button>(out cancel, Android.Resource.Id.Button1);

                // The adapter edits the Industries selection directly, so OK saves it into the
                // search and cancel reloads it, undoing the edits.
                ok.Click += (object o, EventArgs e) => 
                {
                    _search.Industries.SaveToSearch();
                    OnOk();
                    Dismiss();
                };
                cancel.Click += (object o, EventArgs evt) => 
                {
                    _search.Industries.LoadFromSearch();
                    Dismiss();
                };
                
                var dialog = new Dialog(this.Activity, Resource.Style.LanvoTo_Dialog);
                dialog.SetContentView(view);
                return dialog;
			}
			else
			{
			    var builder = new AlertDialog.Builder(this.Activity);
			    builder.SetView(view);
                // AlertDialog buttons close the dialog on their own, so, unlike the older branch,
                // these handlers do not call Dismiss.
                builder.SetPositiveButton(Android.Resource.String.Ok, (object o, DialogClickEventArgs evt)=>
                 {
                    _search.Industries.SaveToSearch();
                    OnOk();
                 });
                builder.SetNegativeButton(Android.Resource.String.Cancel, (object o, DialogClickEventArgs evt)=>
                 {
                    _search.Industries.LoadFromSearch();
                 });

			    return builder.Create();
            }
		}

        private void OnOk()
        {
            // The industry button text is refreshed only when the host is the Search activity and
            // its ParametersFragment exists.
            com.lanvoto.app.Activities.Search searchActivity = this.Activity as com.lanvoto.app.Activities.Search;
            if (searchActivity != null && searchActivity.ParametersFragment != null)
              searchActivity.ParametersFragment.BindIndustryButtonText();
        }

	    public override void OnSaveInstanceState (Bundle outState)
	    {
		    base.OnSaveInstanceState (outState);
		    if (outState == null)
		      outState = new Bundle();

		    outState.PutString ("searchid", this._search.ID);
	    }

	    public event EventHandler Ok;
    }
}
