/*
 * Android fragment that edits a cached job search: it binds a SearchModel's JobSearch to text
 * boxes, spinners, an industries dialog, a salary range slider and a device-location lookup, and
 * writes each user change straight back into that search. Once the activity exists,
 * OnActivityCreated loads the model from the cache and InitialBind waits for core data, builds the
 * adapters and handlers, then calls BindUIToSearch. OnNewIntent swaps in another cached search and
 * binds again. Binding flags such as _initialBind, _bindingLocation and the per-field _bindingX
 * guards keep programmatic UI updates from writing back into the search or resetting the salary.
 * Each view carries a Simple or Advanced tag, and views tagged Advanced are shown or hidden
 * according to a search mode persisted in client settings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Linq;

using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.App;
using Android.Views;
using Android.Widget;
using Android.Support.V4.App;
using Android.Text;
using Android.Provider;
using Android.Locations;
using Android.Preferences;
using Android.Text.Style;

using LanvoTo.API;
using com.lanvoto;
using com.lanvoto.app;
using com.lanvoto.app.Activities;
using com.lanvoto.app.Resources;
using com.lanvoto.app.Views;

using APILocation = LanvoTo.API.Location;

namespace com.lanvoto.app.Fragments
{
	public partial class SearchParameters : BaseFragment, ILocationListener, ISharedPreferencesOnSharedPreferenceChangeListener
	{
		/// <summary>
		/// Wrapper over the inflated view that exposes the named child views; it is created in
		/// OnCreateView and disposed in OnDestroyView.
		/// </summary>
		private SearchParametersLayout _layout;
		public SearchParametersLayout Layout { get { return _layout; } }
		public ScrollViewEx ScrollView { get { return Layout.scrollView; } }
		/// <summary>
		/// Created in InitialBind and disposed in OnDestroy; it stops page swiping and scrolling
		/// while the salary slider is being dragged.
		/// </summary>
		private SalaryOnTouchListener _salaryListener;
		private BindableDelegatingSpinnerAdapter<JobTypeCollection, JobType> _jobTypesAdapter;
		private BindableDelegatingSpinnerAdapter<CountryCollection, Country> _countriesAdapter;
		private BindableDelegatingSpinnerAdapter<ValueListItemCollection, ValueListItem> _maxDistanceAdapter;
		private BindableDelegatingSpinnerAdapter<ValueListItemCollection, ValueListItem> _jobAgeAdapter;
		private BindableDelegatingSpinnerAdapter<ValueListItemCollection, ValueListItem> _sortOrderAdapter;
		/// <summary>
		/// Key used to fetch the SearchModel from AppModel's search cache; it is read from the
		/// activity intent's "searchid" extra.
		/// </summary>
		private string _searchID;
		private SearchModel _model;
		/// <summary>
		/// Set when BindUIToSearch is called while the model is still loading;
		/// Search_PropertyChanged then binds again once IsLoadingSearch turns false.
		/// </summary>
		private bool _searchIsDelayLoaded = false;
		/// <summary>
		/// While true, the job type and country spinner handlers reconfigure salary without
		/// clearing the search's salary filter, so selections made by binding code keep the loaded
		/// salary.
		/// </summary>
		private bool _initialBind = false;
		/// <summary>
		/// Salary bands last applied to the slider; ConfigureSalary compares their Meta to decide
		/// whether the slider, currency and number format need rebuilding.
		/// </summary>
		private SalaryBands _salaryBands;
		private Currency _salaryCurrency;
		private SalaryFrequency _salaryFrequency;
		/// <summary>
		/// Clone of the UI culture's number format with the band currency's symbol, used by
		/// BindSalaryText for "C0" formatting.
		/// </summary>
		private NumberFormatInfo _numberFormat;

		/// <summary>
		/// Cached preference value; null means it must be re-read, and OnResume and
		/// OnSharedPreferenceChanged reset it to null.
		/// </summary>
		private bool? _autoCheckUnknownSalaries = null;
		/// <summary>
		/// When true, the exclude-unknown-salaries flag follows the salary filter automatically:
		/// any bound set turns it on and a fully open range turns it off. It reads the default
		/// shared preferences once, falls back to true when the key is absent, and caches the
		/// result.
		/// </summary>
		private bool AutoCheckUnknownSalaries
		{
			get
			{
				if (!_autoCheckUnknownSalaries.HasValue)
				{
					var prefs = PreferenceManager.GetDefaultSharedPreferences(Android.App.Application.Context);
					_autoCheckUnknownSalaries = prefs.GetBoolean(Resources.GetString(Resource.String.preferences_autoCheckSalaries), true);
				}
				return _autoCheckUnknownSalaries.Value;
			}
		}

		/// <summary>
		/// None is the default value, so a view whose tag fails Enum.TryParse ends up in None and
		/// never counts as an advanced field.
		/// </summary>
		enum SearchMode { None, Simple, Advanced }
		/// <summary>
		/// Tag strings are static and loaded from resources once, on the first OnCreateView of any
		/// instance.
		/// </summary>
		private static string _simpleModeTag, _advancedModeTag, _noneTag;
		/// <summary>
		/// Both sequences are deferred LINQ queries over Layout.AllViews, so the tag filter runs
		/// again on every enumeration.
		/// </summary>
		private IEnumerable<View> _simpleModeViews;
		private IEnumerable<View> _advancedModeViews;

		/// <summary>
		/// Mode parsed from each input view's tag; only fields whose mode is Advanced are compared
		/// to the default search and reset when switching back to simple mode.
		/// </summary>
		private SearchMode SearchMode_Role;
		private SearchMode SearchMode_Keywords;
		private SearchMode SearchMode_JobType;
		private SearchMode SearchMode_Location;
		private SearchMode SearchMode_Distance;
		private SearchMode SearchMode_Industries;
		private SearchMode SearchMode_SalaryRate;
		private SearchMode SearchMode_Age;
		private SearchMode SearchMode_Sort;

		/// <summary>
		/// The mode the user last picked with the switch link, persisted locally and defaulting to
		/// Simple; it decides whether a simple-looking search may drop the UI back to simple mode.
		/// </summary>
		private SearchMode PreferredSearchMode
		{
			get { return ClientSettings.GetLocal("PreferredSearchMode", SearchMode.Simple); }
			set { ClientSettings.SetLocal("PreferredSearchMode", value); }
		}

		/// <summary>
		/// The mode the UI is showing, persisted locally and defaulting to Simple; the setter
		/// stores the value and then refreshes which advanced views are visible.
		/// </summary>
		private SearchMode CurrentSearchMode
		{
			get { return ClientSettings.GetLocal("CurrentSearchMode", SearchMode.Simple); }
			set
			{
				ClientSettings.SetLocal("CurrentSearchMode", value);
				UpdateUIToCurrentSearchMode();
			}
		}

		public com.lanvoto.app.Activities.Search SearchActivity { get { return Activity as com.lanvoto.app.Activities.Search; } }
		public SearchModel Model { get { return _model; } }

		public JobSearch Search { get { return _model.Search; } }

		public SearchParameters()
		{
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// The view is inflated without attaching it to the container, since the fragment
			// manager adds the returned view itself.
			var view = inflater.Inflate(Resource.Layout.SearchParameters, container, false);
			_layout = new SearchParametersLayout(view);

			if (_simpleModeTag == null)
			{
				_simpleModeTag = Resources.GetString(Resource.String.advancedsearch_tag_simple);
				_advancedModeTag = Resources.GetString(Resource.String.advancedsearch_tag_advanced);
				_noneTag = Resources.GetString(Resource.String.advancedsearch_tag_none);
			}

			// Matches views whose tag text equals the resource tag string; views without a tag are
			// skipped before ToString is called.
			_simpleModeViews = Layout.AllViews.Where(v => v.Tag != null && v.Tag.ToString().Equals(_simpleModeTag));
			_advancedModeViews = Layout.AllViews.Where(v => v.Tag != null && v.Tag.ToString().Equals(_advancedModeTag));

			// Each tag is parsed as a SearchMode name; on a failed parse Enum.TryParse sets the
			// out field to the default value, SearchMode.None.
			var tag = Layout.spnJobAge.Tag.ToString();
			Enum.TryParse(tag, out SearchMode_Age);

			tag = Layout.spnMaxDistance.Tag.ToString();
			Enum.TryParse(tag, out SearchMode_Distance);

			tag = Layout.btnSelectIndustries.Tag.ToString();
			Enum.TryParse(tag, out SearchMode_Industries);

			tag = Layout.spnJobType.Tag.ToString();
			Enum.TryParse(tag, out SearchMode_JobType);

			tag = Layout.txtSkills.Tag.ToString();
			Enum.TryParse(tag, out SearchMode_Keywords);

			tag = Layout.txtLocationText.Tag.ToString();
			Enum.TryParse(tag, out SearchMode_Location);

			tag = Layout.txtRole.Tag.ToString();
			Enum.TryParse(tag, out SearchMode_Role);

			tag = Layout.rngSalary.Tag.ToString();
			Enum.TryParse(tag, out SearchMode_SalaryRate);

			tag = Layout.spnSortOrder.Tag.ToString();
			Enum.TryParse(tag, out SearchMode_Sort);

			// Only the text and mode-switch handlers are attached here; the remaining handlers
			// depend on the model and core data and are attached in InitialBind.
			Layout.txtSkills.TextChanged += this.txtSkills_TextChanged;
			Layout.txtRole.TextChanged += this.txtRole_TextChanged;
			Layout.txtLocationText.TextChanged += this.txtLocationText_TextChanged;
			Layout.lnkSwitchMode.Click += lnkSwitchMode_Click;

			return view;
		}

		/// <summary>
		/// Only the views tagged Advanced change visibility; views tagged Simple are left as the
		/// layout declares them. The work is posted to the UI thread because the CurrentSearchMode
		/// setter can run from other call paths.
		/// </summary>
		void UpdateUIToCurrentSearchMode()
		{
			RunOnUiThread(() =>
			{
				if (CurrentSearchMode == SearchMode.Simple)
				{
					Layout.lnkSwitchMode.SetText(Resource.String.advancedmode_switch_toadvanced);

					foreach (var v in _advancedModeViews)
					{
						v.Visibility = ViewStates.Gone;
					}
				}
				else
				{
					Layout.lnkSwitchMode.SetText(Resource.String.advancedmode_switch_tosimple);

					foreach (var v in _advancedModeViews)
					{
						v.Visibility = ViewStates.Visible;
					}
				}
			});
		}

		/// <summary>
		/// The chained assignment runs the CurrentSearchMode setter first, which refreshes the
		/// views, then stores the same value as the preferred mode.
		/// </summary>
		void lnkSwitchMode_Click(object sender, EventArgs e)
		{
			if (CurrentSearchMode == SearchMode.Simple)
			{
				PreferredSearchMode = CurrentSearchMode = SearchMode.Advanced;
			}
			else
			{
				// Leaving advanced mode first returns every Advanced-tagged field to its default
				// and rebinds without re-deriving the mode, because the mode is then set
				// explicitly to Simple.
				ResetAdvancedParameters();
				BindUIToSearch(false);

				PreferredSearchMode = CurrentSearchMode = SearchMode.Simple;
			}
		}


		public override void OnDestroyView()
		{
			base.OnDestroyView();
			// Detaches from the model so a destroyed view is not rebound when a later load
			// finishes.
			if (_model != null)
			{
				_model.PropertyChanged -= Search_PropertyChanged;
			}
			Layout.Dispose();
		}

		private void txtLocationText_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
		{
			// Ignored while a search is loading and while BindLocation is writing the text itself,
			// so only user typing changes the search.
			if (!Model.IsLoadingSearch && !_bindingLocation)
			{
				// Passing true replaces a location that came from geolocation with a plain text
				// location, so typed text overrides a found place.
				EnsureLocationAddedToSearch(true);
				var text = Layout.txtLocationText.Text.Trim();
				// Trimmed empty text is stored as null, e.g. "  " becomes null rather than an
				// empty string.
				Search.Locations[0].Text = (text.Length == 0 ? null : text);

				// Copies the country spinner's current selection into the location; if the lookup
				// throws, for example on a position with no matching country, the country is left
				// as it was.
				try { Search.Locations[0].Country = AppModel.Countries[Layout.spnCountry.SelectedItemPosition].ID; }
				catch (Exception) { }

				// Clearing the geolocated reference means later edits treat slot 0 as an ordinary
				// text location.
				_apiLocation = null;
			}
		}

		void txtRole_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
		{
			if (!_model.IsLoadingSearch)
			{
				_model.Search.Role = Layout.txtRole.Text;
			}
		}

		void txtSkills_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
		{
			if (!_model.IsLoadingSearch)
			{
				_model.Search.Skills = Layout.txtSkills.Text;
			}
		}

		public override bool UserVisibleHint
		{
			get
			{
				return base.UserVisibleHint;
			}
			// Hides the soft keyboard when the page is hidden, then lets the activity refresh its
			// search or refresh action for the new visibility.
			set
			{
				if (!value) HideSoftKeyboard();

				base.UserVisibleHint = value;

				var searchActivity = SearchActivity;
				if (searchActivity != null)
				{
					searchActivity.UpdateSearchOrRefreshAction();
				}
			}
		}
		
		public override void OnActivityCreated(Bundle savedInstanceState)
		{
			base.OnActivityCreated(savedInstanceState);

			// Registers itself with the activity so the activity can reach this fragment.
			SearchActivity.ParametersFragment = this;

			_searchID = Activity.Intent.GetStringExtra("searchid");
			// Without a search ID the fragment shows a toast and stops, leaving _model null;
			// InitialBind is then never reached.
			if (_searchID == null)
			{
				Toast.MakeText(Activity, "Error - searchid was null in OnActivityCreated", ToastLength.Long).Show();
				return;
			}
			_model = AppModel.GetSearchFromCache(_searchID);

			InitialBind();
		}


		/// <summary>
		/// Rebinds the fragment to the search named by the activity's current intent: it moves the
		/// PropertyChanged subscription from the old model to the new one before binding.
		/// </summary>
		internal void OnNewIntent()
		{
			if (_model != null)
			{
				_model.PropertyChanged -= Search_PropertyChanged;
			}

			_searchID = Activity.Intent.GetStringExtra("searchid");
			if (_searchID == null)
			{
				Toast.MakeText(Activity, "Error - searchid was null", ToastLength.Long).Show();
				return;
			}

			_model = AppModel.GetSearchFromCache(_searchID);
			_model.PropertyChanged += Search_PropertyChanged;

			// The industries dialog was built around the previous model, so it is dismissed,
			// detached and disposed; the next button click creates one for the new model.
			if (_industriesDialog != null)
			{
				_industriesDialog.Dismiss();
				var tx = FragmentManager.BeginTransaction();
				tx.Detach(_industriesDialog).CommitAllowingStateLoss();
				_industriesDialog.Dispose();
				_industriesDialog = null;
			}

			// With auto-check on, any salary filter, whether a lower bound, an upper bound or at
			// least one range ID, excludes unknown salaries; no filter includes them.
			if (AutoCheckUnknownSalaries)
			{
				if (Search.Salaries != null
				 && (Search.Salaries.Lower.HasValue || Search.Salaries.Upper.HasValue
				 || (Search.Salaries.RangeIDs != null && Search.Salaries.RangeIDs.Count > 0)))
				{
					Search.ExcludeUnknownSalaries = true;
				}
				else
				{
					Search.ExcludeUnknownSalaries = false;
				}
			}

			BindUIToSearch(true);
		}

		public override void OnResume()
		{
			base.OnResume();
			var prefs = PreferenceManager.GetDefaultSharedPreferences(Android.App.Application.Context);
			prefs.RegisterOnSharedPreferenceChangeListener(this);

			// Forces the auto-check preference to be re-read, since it may have changed while the
			// fragment was paused.
			_autoCheckUnknownSalaries = null;

			UpdateUIToCurrentSearchMode();
		}
		public override void OnPause()
		{
			base.OnPause();
			var prefs = PreferenceManager.GetDefaultSharedPreferences(Android.App.Application.Context);
			prefs.UnregisterOnSharedPreferenceChangeListener(this);
		}

		public override void OnDestroy()
		{
			if (_salaryListener != null) _salaryListener.Dispose();
			base.OnDestroy();
		}

		private Dictionary<int, DelegatingSpinnerSelectedHandler> _spinnerEvents = new Dictionary<int, DelegatingSpinnerSelectedHandler>();

		/// <summary>
		/// Performs one-time setup once core data is available; while it is still initialising, the
		/// method reschedules itself on the UI thread after AppModel.CoreDataTask completes and
		/// returns.
		/// </summary>
		private void InitialBind()
		{
			if (AppModel.CoreDataInitialising)
			{
				AppModel.CoreDataTask.ContinueWith((t) => { RunOnUiThread(() => { InitialBind(); }); });
				return;
			}

			// Set before any spinner is bound so that their selection events do not clear the
			// search's salary filter; it is reset at the end of the method.
			_initialBind = true;

			if (_model == null)
			{
				return;
			}

			Layout.btnNewSearchFromSaved.Click += this._btnNewSearchFromSaved_Click;
			Layout.btnResetSearch.Click += this._btnResetSearch_Click;
			Layout.btnFindLocation.Click += this._btnFindLocation_Click;

			Layout.btnSelectIndustries.Click += this._btnSelectIndustries_Click;

			_model.PropertyChanged += Search_PropertyChanged;

			// The listener attaches itself to the slider in its constructor.
			_salaryListener = new SalaryOnTouchListener(this, Layout.rngSalary);
			Layout.chkUnknownSalaries.Click += _chkUnknownSalaries_Click;
			if (AutoCheckUnknownSalaries)
			{
				if (Search.Salaries != null
				 && (Search.Salaries.Lower.HasValue || Search.Salaries.Upper.HasValue
				 || (Search.Salaries.RangeIDs != null && Search.Salaries.RangeIDs.Count > 0)))
				{
					Search.ExcludeUnknownSalaries = true;
				}
				else
				{
					Search.ExcludeUnknownSalaries = false;
				}
			}

			// The job type and country adapters draw directly from AppModel's collections, so
			// spinner positions match indexes into AppModel.JobTypes and AppModel.Countries used
			// by the handlers.
			Layout.spnJobType.Adapter = _jobTypesAdapter = new BindableDelegatingSpinnerAdapter<JobTypeCollection, JobType>(
				Activity,
				AppModel.JobTypes, (j) => j.Text);

			Layout.spnCountry.Adapter = _countriesAdapter = new BindableDelegatingSpinnerAdapter<CountryCollection, Country>(
				Activity,
				AppModel.Countries, (c) => c.DisplayName);

			ValueList vl = null;
			// A missing value list hides its spinner; BindMaxDistance, BindJobAge and
			// BindSortOrder check for Gone and skip binding, so their null adapters are never
			// read.
			AppModel.SearchValueLists.TryGetValue("MaxDistance", ref vl);
			if (vl == null)
			{
				Layout.spnMaxDistance.Visibility = ViewStates.Gone;
			}
			else
			{
				Layout.spnMaxDistance.Adapter = _maxDistanceAdapter = new BindableDelegatingSpinnerAdapter<ValueListItemCollection, ValueListItem>(
					Activity,
					vl.Items, (v) => v.Description);
			}

			AppModel.SearchValueLists.TryGetValue("MaxAge", ref vl);
			if (vl == null)
			{
				Layout.spnJobAge.Visibility = ViewStates.Gone;
			}
			else
			{
				Layout.spnJobAge.Adapter = _jobAgeAdapter = new BindableDelegatingSpinnerAdapter<ValueListItemCollection, ValueListItem>(
					Activity,
					vl.Items, (v) => v.Description);
			}

			AppModel.SearchValueLists.TryGetValue("SortOrder", ref vl);
			if (vl == null)
			{
				Layout.spnSortOrder.Visibility = ViewStates.Gone;
			}
			else
			{
				Layout.spnSortOrder.Adapter = _sortOrderAdapter = new BindableDelegatingSpinnerAdapter<ValueListItemCollection, ValueListItem>(
					Activity,
					vl.Items, (v) => v.Description);
			}

			// Runs before the slider handlers are attached and before the first bind, so the
			// slider maximum and currency format already match the search's country and job type.
			ConfigureSalary();

			Layout.rngSalary.LeftValueChanged += _rngSalary_LeftValueChanged;
			Layout.rngSalary.RightValueChanged += _rngSalary_RightValueChanged;

			// Spinner handlers go through DelegatingSpinnerSelectedHandler, which drops each
			// spinner's first selection event.
			BindSpinnerEvents();
			BindUIToSearch(true);

			_initialBind = false;
		}

		void _btnResetSearch_Click(object sender, EventArgs e)
		{
			SearchActivity.ResetSearch();
		}

		void _btnNewSearchFromSaved_Click(object sender, EventArgs e)
		{
			SearchActivity.NewSearchFromSaved();
		}

		void _chkUnknownSalaries_Click(object sender, EventArgs e)
		{
			// Skips the programmatic update made by BindUnknownSalaries so the checkbox only
			// writes to the search on user clicks.
			if (_bindingUnknownSalaries) return;
			Search.ExcludeUnknownSalaries = Layout.chkUnknownSalaries.Checked;
		}

		/// <summary>
		/// Keeps one delegating wrapper per spinner ID, so further handlers for the same spinner
		/// share the wrapper and its first-event suppression.
		/// </summary>
		private void BindSpinnerEvent(Spinner spinner, EventHandler<AdapterView.ItemSelectedEventArgs> handler)
		{
			DelegatingSpinnerSelectedHandler selectedHandler = null;
			if (!_spinnerEvents.TryGetValue(spinner.Id, out selectedHandler))
			{
				_spinnerEvents[spinner.Id] = selectedHandler = new DelegatingSpinnerSelectedHandler(spinner);
			}

			selectedHandler.ItemSelected += handler;
		}
		private void BindSpinnerEvents()
		{
			BindSpinnerEvent(Layout.spnJobType, _spnJobType_ItemSelected);
			BindSpinnerEvent(Layout.spnCountry, _spnCountry_ItemSelected);
			BindSpinnerEvent(Layout.spnMaxDistance, _spnMaxDistance_ItemSelected);
			BindSpinnerEvent(Layout.spnJobAge, _spnJobAge_ItemSelected);
			BindSpinnerEvent(Layout.spnSortOrder, _spnSortOrder_ItemSelected);
		}

		void _rngSalary_RightValueChanged(float value)
		{
			SyncSalaries();
			BindSalaryText();
		}

		void _rngSalary_LeftValueChanged(float value)
		{
			SyncSalaries();
			BindSalaryText();
		}

		/// <summary>
		/// Converts the slider thumbs into the search's salary filter. A thumb at an end of the
		/// slider means that bound is open. Example with MinValue 0 and MaxValue 100001: left 0 and
		/// right 100001 clear the filter; left 0 and right 50000 give Upper 50000 and no Lower;
		/// left 20000 and right 100001 give Lower 20000 and no Upper. With auto-check on, an open
		/// range clears exclude-unknown and any bound sets it, and the checkbox is then rebound.
		/// </summary>
		private void SyncSalaries()
		{
			var left = (int)Layout.rngSalary.LeftValue;
			var right = (int)Layout.rngSalary.RightValue;

			if (left <= Layout.rngSalary.MinValue)
			{
				if (right >= Layout.rngSalary.MaxValue)
				{
					Search.Salaries = null;
					if (AutoCheckUnknownSalaries && Search.ExcludeUnknownSalaries)
					{
						Search.ExcludeUnknownSalaries = false;
						BindUnknownSalaries();
					}
				}
				else
				{
					EnsureSalaryOnSearch();
					Search.Salaries.Upper = right;
					Search.Salaries.Lower = null;
					if (AutoCheckUnknownSalaries && !Search.ExcludeUnknownSalaries)
					{
						Search.ExcludeUnknownSalaries = true;
						BindUnknownSalaries();
					}
				}
			}
			else
			{
				EnsureSalaryOnSearch();
				Search.Salaries.Lower = left;
				if (right >= Layout.rngSalary.MaxValue)
				{
					Search.Salaries.Upper = null;
				}
				else
				{
					Search.Salaries.Upper = right;
				}

				if (AutoCheckUnknownSalaries && !Search.ExcludeUnknownSalaries)
				{
					Search.ExcludeUnknownSalaries = true;
					BindUnknownSalaries();
				}
			}
		}
		/// <summary>
		/// A new filter takes its country, currency and frequency from the bands currently on the
		/// slider, so the stored amounts are read in those units.
		/// </summary>
		private void EnsureSalaryOnSearch()
		{
			if (Search.Salaries == null)
			{
				Search.Salaries = new SalaryFilter()
				{
					Country = _salaryBands.Meta.Country,
					Currency = _salaryBands.Meta.Currency,
					Frequency = _salaryBands.Meta.Frequency
				};
			}
		}

		IndustriesFragment _industriesDialog;
		void _btnSelectIndustries_Click(object sender, EventArgs e)
		{
			// The dialog is created once with the current model and reused on later clicks; its Ok
			// event refreshes the button caption.
			var ts = Activity.SupportFragmentManager.BeginTransaction();
			if (_industriesDialog == null)
			{
				_industriesDialog = new IndustriesFragment(_model);
				_industriesDialog.Ok += _industriesDialog_Ok;
			}

			HideSoftKeyboard();

			_industriesDialog.Show(ts, "industries");
		}

		void _industriesDialog_Ok(object sender, EventArgs e)
		{
			BindIndustryButtonText();
		}

		/// <summary>
		/// Builds the caption from the model's industry selection: the hint when nothing is
		/// filtered or all are selected, the name for one, both names for two, and the count for
		/// three or more, e.g. 5 selected uses the multiple-selected format with 5.
		/// </summary>
		internal void BindIndustryButtonText()
		{
			var industries = _model.Industries;
			if (industries == null || industries.AllSelected)
			{
				Layout.btnSelectIndustries.SetText(Resource.String.Search_Industries_Hint);
			}
			else if (industries.SelectedCount == 1)
			{
				Layout.btnSelectIndustries.Text = industries.SelectedIndustries.First().DisplayName;
			}
			else if (industries.SelectedCount == 2)
			{
				var names = industries.SelectedIndustries.Select(i => i.DisplayName).ToArray();
				Layout.btnSelectIndustries.Text = string.Format(Resources.GetString(Resource.String.Search_Industries_Hint_TwoSelected), names[0], names[1]);
			}
			else
			{
				Layout.btnSelectIndustries.Text = string.Format(Resources.GetString(Resource.String.Search_Industries_Hint_MultipleSelected), industries.SelectedCount);
			}
		}

		/// <summary>
		/// Moves the UI to advanced mode whenever the search uses an advanced field, but returns to
		/// simple mode only when the search uses none and the user's preferred mode is Simple.
		/// Example: a saved search with a non-default max distance opens in advanced mode; a
		/// default search keeps advanced mode if the user chose advanced.
		/// </summary>
		private void SelectSearchModeForSearch()
		{
			var derivedMode = DeriveSearchModeForCurrentSearch();

			if (derivedMode == SearchMode.Advanced && CurrentSearchMode == SearchMode.Simple)
			{
				CurrentSearchMode = derivedMode;
			}
			else if (derivedMode == SearchMode.Simple && PreferredSearchMode == SearchMode.Simple && CurrentSearchMode == SearchMode.Advanced)
			{
				CurrentSearchMode = derivedMode;
			}
		}

		private SearchMode DeriveSearchModeForCurrentSearch()
		{
			// Without a default search nothing can be compared, so simple mode is assumed.
			var defaultSearch = AppModel.CreateDefaultSearch();
			if (defaultSearch == null)
			{
				return SearchMode.Simple;
			}

			// A field counts as advanced only if its view is tagged Advanced and its string form
			// differs from the default's; an empty string is treated as null, so blank text
			// matches an unset default.
			Func<SearchMode, object, object, bool> isAdvanced = (mode, value, defaultValue) =>
			{
				if ("".Equals(value)) value = null;
				return mode == SearchMode.Advanced && APITypes.ToString(value, false) != APITypes.ToString(defaultValue, false);
			};

			if (isAdvanced(SearchMode_Age, Search.MaxAge, defaultSearch.MaxAge)
			 || isAdvanced(SearchMode_Distance, Search.MaxDistance, defaultSearch.MaxDistance)
			 || isAdvanced(SearchMode_Industries, Search.Industries, defaultSearch.Industries)
			 || isAdvanced(SearchMode_JobType, Search.JobTypes, defaultSearch.JobTypes)
			 || isAdvanced(SearchMode_Keywords, Search.Skills, defaultSearch.Skills)
			 || isAdvanced(SearchMode_Location, Search.Locations, defaultSearch.Locations)
			 || isAdvanced(SearchMode_Role, Search.Role, defaultSearch.Role)
			 || isAdvanced(SearchMode_SalaryRate, Search.Salaries, defaultSearch.Salaries)
			 || isAdvanced(SearchMode_Sort, Search.SortOrder, defaultSearch.SortOrder))
			{
				return SearchMode.Advanced;
			}
			return SearchMode.Simple;
		}

		/// <summary>
		/// Sets every Advanced-tagged field back to the default search's value. Collection and
		/// salary values are assigned through APITypes.CloneAPIObject rather than the default's own
		/// instance, and a null default clears the field.
		/// </summary>
		private void ResetAdvancedParameters()
		{

			var defaultSearch = AppModel.CreateDefaultSearch();

			if (SearchMode_Age == SearchMode.Advanced)
			{
				Search.MaxAge = defaultSearch.MaxAge;
			}
			if (SearchMode_Distance == SearchMode.Advanced)
			{
				Search.MaxDistance = defaultSearch.MaxDistance;
			}
			if (SearchMode_Industries == SearchMode.Advanced)
			{
				// Industries are held by the model's selection rather than written to the search
				// here.
				Model.Industries.SetSelected(defaultSearch.Industries);
			}
			if (SearchMode_JobType == SearchMode.Advanced)
			{
				if (defaultSearch.JobTypes != null)
				{
					Search.JobTypes = APITypes.CloneAPIObject(defaultSearch.JobTypes);
				}
				else
				{
					Search.JobTypes = null;
				}
			}
			if (SearchMode_Keywords == SearchMode.Advanced)
			{
				Search.Skills = defaultSearch.Skills;
			}
			if (SearchMode_Location == SearchMode.Advanced)
			{
				if (defaultSearch.Locations != null)
				{
					Search.Locations = APITypes.CloneAPIObject(defaultSearch.Locations);
				}
				else
				{
					Search.Locations = null;
				}
			}
			if (SearchMode_Role == SearchMode.Advanced)
			{
				Search.Role = defaultSearch.Role;
			}
			if (SearchMode_SalaryRate == SearchMode.Advanced)
			{
				if (defaultSearch.Salaries != null)
				{
					Search.Salaries = APITypes.CloneAPIObject(defaultSearch.Salaries);
				}
				else
				{
					Search.Salaries = null;
				}
				// The exclude-unknown flag belongs with the salary fields and is reset along with
				// them.
				Search.ExcludeUnknownSalaries = defaultSearch.ExcludeUnknownSalaries;
			}
			if (SearchMode_Sort == SearchMode.Advanced)
			{
				Search.SortOrder = defaultSearch.SortOrder;
			}
		}

		bool _bindingUnknownSalaries = false;
		/// <summary>
		/// Pushes the search's exclude-unknown flag into the checkbox; the flag makes the checkbox
		/// click handler ignore this update.
		/// </summary>
		private void BindUnknownSalaries()
		{
			if (_bindingUnknownSalaries) return;
			_bindingUnknownSalaries = true;
			Layout.chkUnknownSalaries.Checked = Search.ExcludeUnknownSalaries;
			_bindingUnknownSalaries = false;
		}

		/// <summary>
		/// Copies the whole search into the UI. It does nothing without a model or layout, and
		/// while the model is loading it only marks the bind as delayed for Search_PropertyChanged.
		/// </summary>
		private void BindUIToSearch(bool selectSearchMode)
		{
			if (_model == null || Layout == null)
			{
				return;
			}
			if (_model.IsLoadingSearch)
			{
				_searchIsDelayLoaded = true;
				return;
			}

			if (selectSearchMode)
			{
				SelectSearchModeForSearch();
			}

			// Keeps the caller's _initialBind state and forces it true while binding, so spinner
			// selection events raised here do not clear the salary filter; the saved value is
			// restored at the end.
			var initialBind = _initialBind;
			_initialBind = true;

			Layout.txtRole.Text = Search.Role ?? "";
			Layout.txtSkills.Text = Search.Skills ?? "";
			BindSelectedJobType();
			BindLocation();
			BindMaxDistance();
			BindIndustryButtonText();
			// The salary configuration is refreshed before BindSalary so the slider maximum and
			// currency match the bound job type and country.
			ConfigureSalary();
			BindSalary();
			BindUnknownSalaries();
			BindJobAge();
			BindSortOrder();

			var savedSearch = Search as SavedJobSearch;
			if (savedSearch != null)
			{
				Layout.txtIsSavedSearchNotice.Text = string.Format(Resources.GetString(Resource.String.Search_IsSavedSearch), savedSearch.Name);
			}
			Layout.txtIsSavedSearchNotice.Visibility = savedSearch != null ? ViewStates.Visible : ViewStates.Gone;
			Layout.btnNewSearchFromSaved.Visibility = savedSearch != null ? ViewStates.Visible : ViewStates.Gone;

			_initialBind = initialBind;
		}

		bool _bindingJobType = false;
		/// <summary>
		/// Selects the first job type ID in the spinner, or AppModel.AnyJobTypePosition when there
		/// are none; the spinner shows a single job type even if the search holds several.
		/// </summary>
		internal void BindSelectedJobType()
		{
			if (_bindingJobType) return;
			_bindingJobType = true;
			if (_model.Search.JobTypes == null || _model.Search.JobTypes.Count == 0)
			{
				Layout.spnJobType.SetSelection(AppModel.AnyJobTypePosition);
			}
			else
			{
				var jobTypeID = _model.Search.JobTypes[0];
				Layout.spnJobType.SetSelection(AppModel.JobTypes.FindIndex(jt => jt.ID.Equals(jobTypeID)));
			}
			_bindingJobType = false;
		}

		bool _bindingLocation = false;
		/// <summary>
		/// Shows the search's first location, or a clone of the client's default location when the
		/// first slot is missing or null. The flag makes txtLocationText_TextChanged ignore the
		/// text written here; the country spinner only moves when the location names a country.
		/// </summary>
		private void BindLocation()
		{
			if (_bindingLocation) return;
			_bindingLocation = true;
			var loc = APITypes.CloneAPIObject(APIClient.ClientSettings.DefaultLocation);
			if (Search.Locations != null && Search.Locations.Count > 0 && Search.Locations[0] != null)
			{
				loc = Search.Locations[0];
			}
			Layout.txtLocationText.Text = loc.Text ?? "";

			if (loc.Country != null)
			{
				Layout.spnCountry.SetSelection(AppModel.Countries.FindIndex(ct => ct.ID.Equals(loc.Country)));
			}
			_bindingLocation = false;
		}

		/// <summary>
		/// Guarantees Search.Locations[0] is a non-null location. A null or missing slot, or with
		/// replaceFoundLocation set a slot holding the geolocated _apiLocation, becomes a new
		/// location built from the trimmed location text, with empty text stored as null.
		/// </summary>
		private void EnsureLocationAddedToSearch(bool replaceFoundLocation)
		{
			if (Search.Locations == null)
			{
				Search.Locations = new LocationCollection();
			}
			if (Search.Locations.Count == 0)
			{
				Search.Locations.Add(null);
			}
			if (Search.Locations[0] == null || (replaceFoundLocation && _apiLocation != null && Search.Locations[0] == _apiLocation))
			{
				var text = Layout.txtLocationText.Text.Trim();
				Search.Locations[0] = new APILocation() { Text = (text.Length == 0 ? null : text) };
			}
		}

		bool _bindingJobAge = false;
		/// <summary>
		/// Matches the search's max age against the list item values as strings, e.g. MaxAge 7
		/// selects the item whose Value is "7".
		/// </summary>
		private void BindJobAge()
		{
			if (_bindingJobAge || Layout.spnJobAge.Visibility == ViewStates.Gone) return;
			_bindingJobAge = true;
			ValueListItem vli = null;
			if (Search.MaxAge != null)
			{
				var valueString = Search.MaxAge.Value.ToString();
				var index = _jobAgeAdapter.GetPosition((vlit) => vlit.Value == valueString);
				if (index >= 0)
				{
					Layout.spnJobAge.SetSelection(index);
					_bindingJobAge = false;
					return;
				}
			}
			// else if the max age is still null, or doesn't correlate to one of our values, select the last index in the list
			// and set the max age to the value selected
			vli = _jobAgeAdapter[_jobAgeAdapter.Count - 1];
			// If the last item's value does not parse as an int, MaxAge is left unchanged while
			// the last item is still selected.
			int maxAge = 0;
			if (int.TryParse(vli.Value, out maxAge))
			{
				Search.MaxAge = maxAge;
			}
			Layout.spnJobAge.SetSelection(_jobAgeAdapter.Count - 1);

			_bindingJobAge = false;
		}

		bool _bindingSortOrder = false;
		/// <summary>
		/// Sort order values are compared to the item values as plain strings.
		/// </summary>
		private void BindSortOrder()
		{
			if (_bindingSortOrder || Layout.spnSortOrder.Visibility == ViewStates.Gone) return;
			_bindingSortOrder = true;
			ValueListItem vli = null;
			if (Search.SortOrder != null)
			{
				var valueString = Search.SortOrder;
				var index = _sortOrderAdapter.GetPosition((vlit) => vlit.Value == valueString);
				if (index >= 0)
				{
					Layout.spnSortOrder.SetSelection(index);
					_bindingSortOrder = false;
					return;
				}
			}
			// else if the sort order is still null, or doesn't correlate to one of our values, select the last index in the list
			// and set the sort order to the value selected
			vli = _sortOrderAdapter[_sortOrderAdapter.Count - 1];
			// The fallback writes the last item's value into the search, so a bound search always
			// carries a value from the list.
			Search.SortOrder = vli.Value;
			Layout.spnSortOrder.SetSelection(_sortOrderAdapter.Count - 1);

			_bindingSortOrder = false;
		}

		bool _bindingMaxDistance = false;
		/// <summary>
		/// The distance is turned into a string with double.ToString before matching, e.g. 10.0
		/// becomes "10" and matches an item valued "10".
		/// </summary>
		private void BindMaxDistance()
		{
			if (_bindingMaxDistance || Layout.spnMaxDistance.Visibility == ViewStates.Gone) return;
			_bindingMaxDistance = true;
			ValueListItem vli = null;
			if (Search.MaxDistance != null)
			{
				var valueString = Search.MaxDistance.Value.ToString();
				var index = _maxDistanceAdapter.GetPosition((vlit) => vlit.Value == valueString);
				if (index >= 0)
				{
					Layout.spnMaxDistance.SetSelection(index);
					_bindingMaxDistance = false;
					return;
				}
			}
			// else if the max distance is still null, or doesn't correlate to one of our values, set it to the "no limit" (last) index in the list
			// and set the max distance to the value selected
			vli = _maxDistanceAdapter[_maxDistanceAdapter.Count - 1];
			// A last item whose value does not parse as a double leaves MaxDistance unchanged
			// while still being selected.
			double maxDistance = 0;
			if (double.TryParse(vli.Value, out maxDistance))
			{
				Search.MaxDistance = maxDistance;
			}

			Layout.spnMaxDistance.SetSelection(_maxDistanceAdapter.Count - 1);

			_bindingMaxDistance = false;
		}

		/// <summary>
		/// Chooses salary bands for the first location's country, or the default location's
		/// country, and for a frequency of "Hourly" when the first job type is "Contract" and
		/// "Annual" otherwise. Service calls are awaited with Wait. When the new bands' Meta equals
		/// the current one with ==, the method returns before touching the slider or the search, so
		/// resetSearchSalary only takes effect when the bands change.
		/// </summary>
		private void ConfigureSalary(bool resetSearchSalary = false)
		{
			LogVerbose("Configuring salary");
			var country = ClientSettings.DefaultLocation.Country;
			if (Search.Locations != null && Search.Locations.Count > 0)
			{
				country = Search.Locations[0].Country ?? ClientSettings.DefaultLocation.Country;
			}
			LogVerbose("Country for salary: {0}", country);
			var frequency = "Annual";
			if (Search.JobTypes != null && Search.JobTypes.Count > 0 && Search.JobTypes[0].Equals("Contract", StringComparison.OrdinalIgnoreCase))
			{
				frequency = "Hourly";
			}
			LogVerbose("Frequency for salary: {0}", frequency);

			var tfreq = APIClient.SalaryService.GetSalaryFrequency(frequency);
			tfreq.Wait();

			var salaryBands = GetSalaryBands(country, frequency);
			if (salaryBands == null)
			{
				// When no bands exist for the country, the bands for "GBR" are used.
				salaryBands = GetSalaryBands("GBR", frequency);
			}
			LogVerbose("Bands returned Country: {0}, Frequency: {1}, Currency: {2}", salaryBands.Meta.Country, salaryBands.Meta.Frequency, salaryBands.Meta.Currency);

			var tcurrency = APIClient.CurrencyService.GetCurrency(salaryBands.Meta.Currency);
			tcurrency.Wait();

			if (_salaryBands != null && salaryBands.Meta == _salaryBands.Meta)
			{
				return;
			}

			LogVerbose("Got new salary bands here.");
			_salaryBands = salaryBands;
			_salaryCurrency = tcurrency.Result;
			_salaryFrequency = tfreq.Result;

			// The cloned format keeps the UI culture's separators and patterns but uses the band
			// currency's symbol.
			var format = (NumberFormatInfo)System.Threading.Thread.CurrentThread.CurrentUICulture.NumberFormat.Clone();
			format.CurrencySymbol = _salaryCurrency.Symbol;
			_numberFormat = format;
			
			// The open-ended band (no upper bound) sets the slider maximum one above its lower
			// bound, e.g. a top band starting at 100000 gives a maximum of 100001; the right thumb
			// at that maximum means no upper limit.
			var sr = _salaryBands.Ranges.FirstOrDefault(s => s.Upper == null);
			float max = (int)sr.Lower.Value + 1;

			Layout.rngSalary.MaxValue = max;
			// Set when the job type or country changes outside binding: the old filter is dropped
			// and the slider moves to the full range.
			if (resetSearchSalary)
			{
				Search.Salaries = null;
				BindSalary();
			}
		}

		/// <summary>
		/// Returns the first band set from the salary service, or null when the result is null or
		/// empty.
		/// </summary>
		private SalaryBands GetSalaryBands(string country, string salaryFrequency)
		{
			var t = APIClient.SalaryService.GetSalaryBands(country, null, salaryFrequency);
			t.Wait();

			if (t.Result != null && t.Result.Count > 0)
			{
				return t.Result[0];
			}
			else
			{
				return null;
			}
		}

		bool _bindingSalary = false;
		/// <summary>
		/// Moves the slider thumbs to the search's salary filter. With range IDs, the lowest ID's
		/// band gives the left value and the highest ID's band the right value; otherwise Lower and
		/// Upper are used directly. A missing lower end maps to 0 and a missing upper end to the
		/// slider maximum, e.g. ranges whose bands span 20000 to 40000 put the thumbs at 20000 and
		/// 40000.
		/// </summary>
		private void BindSalary()
		{
			if (_bindingSalary) return;
			_bindingSalary = true;

			if (Search.Salaries == null)
			{
				Layout.rngSalary.LeftValue = Layout.rngSalary.MinValue;
				Layout.rngSalary.RightValue = Layout.rngSalary.MaxValue;
			}
			else
			{
				if (Search.Salaries.RangeIDs != null && Search.Salaries.RangeIDs.Count > 0)
				{
					// IDs are ordered by value, so the lowest and highest IDs are assumed to name
					// the lowest and highest bands.
					var lowerID = Search.Salaries.RangeIDs.OrderBy(sb => sb).First();
					var upperID = Search.Salaries.RangeIDs.OrderByDescending(sb => sb).First();

					var lowerRange = _salaryBands.Ranges.FirstOrDefault(s => s.ID == lowerID);
					var upperRange = _salaryBands.Ranges.FirstOrDefault(s => s.ID == upperID);

					if (lowerRange != null && lowerRange.Lower != null)
					{
						Layout.rngSalary.LeftValue = (int)lowerRange.Lower.Value;
					}
					else
					{
						Layout.rngSalary.LeftValue = 0;
					}
					if (upperRange != null && upperRange.Upper != null)
					{
						Layout.rngSalary.RightValue = (int)upperRange.Upper.Value;
					}
					else
					{
						Layout.rngSalary.RightValue = Layout.rngSalary.MaxValue;
					}
				}
				else
				{
					if (Search.Salaries.Lower != null)
					{
						Layout.rngSalary.LeftValue = (int)Search.Salaries.Lower.Value;
					}
					else
					{
						Layout.rngSalary.LeftValue = 0;
					}
					if (Search.Salaries.Upper != null)
					{
						Layout.rngSalary.RightValue = (int)Search.Salaries.Upper.Value;
					}
					else
					{
						Layout.rngSalary.RightValue = Layout.rngSalary.MaxValue;
					}

				}
			}

			BindSalaryText();
			_bindingSalary = false;
		}

		/// <summary>
		/// Formats the label from the thumbs: both at the ends shows the "any" text, an open upper
		/// end shows the lower amount with "+", and otherwise both amounts with no decimals and the
		/// band currency symbol, e.g. left 20000 with the right thumb at maximum gives 20,000
		/// followed by "+" in the culture's currency pattern.
		/// </summary>
		private void BindSalaryText()
		{
			var left = (int)Layout.rngSalary.LeftValue;
			var right = (int)Layout.rngSalary.RightValue;

			if (left <= Layout.rngSalary.MinValue && right >= Layout.rngSalary.MaxValue)
			{
				Layout.txtSalary.SetText(Resource.String.Search_Salary_Rate_Any);
			}
			else if (right >= Layout.rngSalary.MaxValue)
			{
				Layout.txtSalary.Text = string.Format(_numberFormat, "{0:C0}+", left);
			}
			else
			{
				Layout.txtSalary.Text = string.Format(_numberFormat, "{0:C0} - {1:C0}", left, right);
			}
		}

		void _spnSortOrder_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
		{
			var vli = _sortOrderAdapter[e.Position];
			Search.SortOrder = vli.Value;
		}

		/// <summary>
		/// An item whose value is not an integer clears the max age, so such an item means no age
		/// limit.
		/// </summary>
		void _spnJobAge_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
		{
			var vli = _jobAgeAdapter[e.Position];
			var age = 0;
			if (int.TryParse(vli.Value, out age))
			{
				Search.MaxAge = age;
			}
			else
			{
				Search.MaxAge = null;
			}
		}

		/// <summary>
		/// An item whose value is not a number clears the max distance, so such an item means no
		/// distance limit.
		/// </summary>
		void _spnMaxDistance_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
		{
			var vli = _maxDistanceAdapter[e.Position];
			var distance = 0d;
			if (double.TryParse(vli.Value, out distance))
			{
				Search.MaxDistance = distance;
			}
			else
			{
				Search.MaxDistance = null;
			}
		}

		/// <summary>
		/// The selected type becomes the search's only job type, whether the list was null or
		/// already held several IDs.
		/// </summary>
		void _spnJobType_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
		{
			if (_model.Search.JobTypes == null)
			{
				_model.Search.JobTypes = new IDCollection() { AppModel.JobTypes[e.Position].ID };
			}
			else
			{
				_model.Search.JobTypes.Clear();
				_model.Search.JobTypes.Add(AppModel.JobTypes[e.Position].ID);
			}

			// Salary bands may change with the job type; outside binding, the current salary
			// filter is cleared as well.
			ConfigureSalary(!_initialBind);
		}

		/// <summary>
		/// Writes the selected country into the first location, replacing a geolocated one, and
		/// reconfigures salary because bands depend on country.
		/// </summary>
		void _spnCountry_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
		{
			EnsureLocationAddedToSearch(true);
			Search.Locations[0].Country = AppModel.Countries[e.Position].ID;
			_apiLocation = null;
			ConfigureSalary(!_initialBind);
		}

		/// <summary>
		/// Used only to finish a delayed bind: when IsLoadingSearch changes to false after
		/// BindUIToSearch was skipped, the UI is bound with mode selection.
		/// </summary>
		void Search_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (_searchIsDelayLoaded)
			{
				if (e.PropertyName == "IsLoadingSearch" && !_model.IsLoadingSearch)
				{
					LogInfo("Binding delay-loaded search");
					_searchIsDelayLoaded = false;
					BindUIToSearch(true);
				}
			}
		}

		#region Find Location

		/// <summary>
		/// True from the start of a location lookup until a fix arrives, fails or times out; it
		/// blocks repeated clicks on the find button.
		/// </summary>
		bool _findingLocation = false;
		/// <summary>
		/// The location returned by geolocation; its presence lets text or country edits replace it
		/// with a user-entered location.
		/// </summary>
		APILocation _apiLocation = null;

		private bool FindingLocation
		{
			get { return _findingLocation; }
			// Swaps the find button and the progress indicator on the UI thread while the flag
			// itself is set immediately on the calling thread.
			set
			{
				RunOnUiThread(() =>
				{
					if (value)
					{
						Layout.btnFindLocation.Visibility = ViewStates.Invisible;
						Layout.prgFindingLocation.Visibility = ViewStates.Visible;
					}
					else
					{
						Layout.btnFindLocation.Visibility = ViewStates.Visible;
						Layout.prgFindingLocation.Visibility = ViewStates.Invisible;
					}
				});
				_findingLocation = value;
			}
		}

		/// <summary>
		/// Shared lazily by all instances: coarse accuracy, low power, no altitude, bearing or
		/// speed, and cost allowed.
		/// </summary>
		static readonly Lazy<Criteria> _criteria = new Lazy<Criteria>(() => new Criteria()
		{
			Accuracy = Accuracy.Coarse,
			PowerRequirement = Power.Low,
			AltitudeRequired = false,
			BearingRequired = false,
			SpeedRequired = false,
			CostAllowed = true,
		});

		LocationManager _locationManager;
		/// <summary>
		/// Cached best enabled provider; it is cleared when providers are enabled or disabled so
		/// the next click chooses again.
		/// </summary>
		string _locationProvider;

		/// <summary>
		/// Starts a location lookup: it resolves the location service and a provider, shows a toast
		/// when no enabled provider matches, then requests updates every 2500 ms with no minimum
		/// distance and starts the 15 second fallback.
		/// </summary>
		void _btnFindLocation_Click(object sender, EventArgs e)
		{
			if (Activity == null) return;
			if (FindingLocation) return;

			if (_locationManager == null)
			{
				_locationManager = (LocationManager)Activity.GetSystemService(Context.LocationService);
			}

			if (_locationProvider == null)
			{
				_locationProvider = _locationManager.GetBestProvider(_criteria.Value, true);
				if (_locationProvider == null)
				{
					Toast.MakeText(Activity, Resource.String.search_parameters_error_gettinglocation, ToastLength.Long).Show();
					return;
				}
			}

			LogInfo("Using location provider {0}", _locationProvider);

			FindingLocation = true;
			_locationManager.RequestLocationUpdates(_locationProvider, 2500, 0, this);

			LocationUpdateFallback();
		}

		/// <summary>
		/// After 15 seconds it stops updates and offers the provider's last known location to
		/// OnLocationChanged; any exception here is ignored. If no fix has arrived by then, an
		/// error toast is shown and the lookup ends.
		/// </summary>
		private async void LocationUpdateFallback()
		{
			await Task.Delay(15000);
			try
			{
				_locationManager.RemoveUpdates(this);
				var loc = _locationManager.GetLastKnownLocation(_locationProvider);
				if (loc != null)
				{
					OnLocationChanged(loc);
				}
			}
			catch (Exception)
			{
			}

			// A fix that arrived before the timeout has already cleared FindingLocation, so no
			// error toast is shown in that case.
			if (FindingLocation && Activity != null)
			{
				Toast.MakeText(Activity, Resource.String.search_parameters_error_gettinglocation, ToastLength.Long).Show();
				FindingLocation = false;
			}
		}

		/// <summary>
		/// Resolves the coordinates to a location through the GeoLocate API, stores it as
		/// _apiLocation and as the search's first location, then rebinds the location views on the
		/// UI thread. Without a match the search is left unchanged but the views are still rebound.
		/// </summary>
		async Task SetLocationFromAndroid(Android.Locations.Location location)
		{
			LogInfo("Calling GeoLocate API with latitude {0} and longitude {1}", location.Latitude, location.Longitude);
			var geoMatch = await APIClient.Client.GeoLocate(location.Latitude, location.Longitude, null);
			if (geoMatch != null && geoMatch.Location != null)
			{
				_apiLocation = geoMatch.Location;
				EnsureLocationAddedToSearch(false);
				Search.Locations[0] = _apiLocation;
			}

			RunOnUiThread(() =>
			{
				BindLocation();
			});
		}
		
		/// <summary>
		/// Handles location fixes: once the lookup has ended or the activity is gone, it only
		/// unsubscribes from updates. The search is updated by SetLocationFromAndroid, and a
		/// faulted lookup shows an error toast.
		/// </summary>
		public void OnLocationChanged(Android.Locations.Location location)
		{
			if (Activity == null || !FindingLocation)
			{
				_locationManager.RemoveUpdates(this);
				return;
			}

			if (location == null)
			{
				Toast.MakeText(Activity, "(TO RESOURCE) Failure getting location (null location)", ToastLength.Long).Show();
				FindingLocation = false;
				return;
			}

			SetLocationFromAndroid(location).ContinueWith(t => RunOnUiThread(() =>
			{
				if (Activity != null)
				{
					Toast.MakeText(Activity, Resource.String.search_parameters_error_gettinglocation, ToastLength.Long).Show();
				}
			}), TaskContinuationOptions.OnlyOnFaulted);

			// The lookup state is cleared as soon as geolocation starts, not when it completes, so
			// later fixes unsubscribe instead of geolocating again.
			FindingLocation = false;
		}

		public void OnProviderDisabled(string provider)
		{
			// Only the provider in use is forgotten when it is disabled.
			if (_locationProvider == provider)
			{
				_locationProvider = null;
			}
		}

		public void OnProviderEnabled(string provider)
		{
			_locationProvider = null;
		}

		public void OnStatusChanged(string provider, Availability status, Bundle extras)
		{
		}
		#endregion

		/// <summary>
		/// Invalidates the cached auto-check flag when that preference changes, so the next read
		/// goes to shared preferences.
		/// </summary>
		public void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key)
		{
			if (key.Equals(Resources.GetString(Resource.String.preferences_autoCheckSalaries)))
			{
				_autoCheckUnknownSalaries = null;
			}
		}

		/// <summary>
		/// Touch listener on the salary slider: a press focuses the slider and stops page swiping
		/// and scrolling so drags move the thumbs, and release or cancel restores both. Returning
		/// false leaves the touch to the slider's own handling.
		/// </summary>
		private class SalaryOnTouchListener : Java.Lang.Object, View.IOnTouchListener
		{
			private readonly SearchParameters ParametersFragment;
			private readonly RangeSlider.RangeSliderView Slider;

			public SalaryOnTouchListener(SearchParameters parametersFragment, RangeSlider.RangeSliderView slider)
			{
				ParametersFragment = parametersFragment;
				Slider = slider;
				Slider.SetOnTouchListener(this);
			}

			public bool OnTouch(View v, MotionEvent e)
			{
				if (e.ActionMasked == MotionEventActions.Down || e.ActionMasked == MotionEventActions.PointerDown)
				{
					if (!Slider.HasFocus)
					{
						Slider.RequestFocus();
					}

					var searchActivity = ParametersFragment.SearchActivity;
					if (searchActivity != null)
					{
						searchActivity.ViewPager.SwipeEnabled = false;
					}
					ParametersFragment.ScrollView.ScrollEnabled = false;
				}
				else if (e.ActionMasked == MotionEventActions.Up || e.ActionMasked == MotionEventActions.PointerUp || e.ActionMasked == MotionEventActions.Cancel)
				{
					var searchActivity = ParametersFragment.SearchActivity;
					if (searchActivity != null)
					{
						searchActivity.ViewPager.SwipeEnabled = true;
					}
					ParametersFragment.ScrollView.ScrollEnabled = true;
				}

				return false;
			}
		}

		/// <summary>
		/// Wraps a spinner's ItemSelected event and drops the first event it receives, so the
		/// spinner's initial selection does not overwrite the search; every later event is passed
		/// on to ItemSelected.
		/// </summary>
		private class DelegatingSpinnerSelectedHandler
		{
			private bool _firstFired;
			private Spinner _spinner;

			public event EventHandler<AdapterView.ItemSelectedEventArgs> ItemSelected;

			public DelegatingSpinnerSelectedHandler(Spinner spinner)
			{
				_spinner = spinner;
				_spinner.ItemSelected += _spinner_ItemSelected;
				_firstFired = false;
			}

			void _spinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
			{
				if (!_firstFired)
				{
					_firstFired = true;
					return;
				}

				var handler = ItemSelected;
				if (handler != null)
				{
					handler(sender, e);
				}
			}
		}
	}
}
