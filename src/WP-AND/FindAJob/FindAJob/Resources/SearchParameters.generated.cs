/*
 * Gives typed properties for the child views of two view hierarchies, so callers reach each view
 * by property instead of by id. SearchParametersLayout covers thirty widgets, among them text
 * boxes, spinners, a range slider, a check box and buttons. SearchResultsLayout covers a list and
 * its empty view. Each getter passes its private field by reference, with its resource id, to the
 * inherited RetrieveAndMap so the field can be filled on first read; RetrieveAndMapAll maps every
 * field at once. Each class keeps a static Invalid instance with no root. Warning 1591, missing
 * XML documentation, is off for this file and restored at its end.
 */
#pragma warning disable 1591

using Android.Views;
using Android.Widget;

namespace com.lanvoto.app.Resources
{
	/// <summary>
	/// LayoutRoot casts the inherited Root to RelativeLayout. The thirty fields below start null
	/// and are filled only when their getter or RetrieveAndMapAll asks for them.
	/// </summary>
	public class SearchParametersLayout : LayoutHelperBase
	{
		/// <summary>
		/// There is one backing field per view. Each getter tests for null on every read, so a
		/// field that a lookup leaves null is looked up again on the next read.
		/// </summary>
		LinearLayout _lytParameters;
		/// <summary>
		/// Declared as the app's ScrollViewEx rather than the platform ScrollView, so callers get
		/// its own members without casting.
		/// </summary>
		com.lanvoto.app.Views.ScrollViewEx _scrollView;
		TextView _lnkSwitchMode;
		TextView _lblRole;
		EditText _txtRole;
		TextView _lblSkills;
		EditText _txtSkills;
		TextView _lblJobType;
		com.lanvoto.app.Views.SpinnerEx _spnJobType;
		TextView _lblLocation;
		Button _btnFindLocation;
		ProgressBar _prgFindingLocation;
		EditText _txtLocationText;
		Spinner _spnCountry;
		TextView _lblMaxDistance;
		Spinner _spnMaxDistance;
		TextView _lblIndustries;
		Button _btnSelectIndustries;
		TextView _lblSalaryRateHeader;
		TextView _txtSalary;
		RangeSlider.RangeSliderView _rngSalary;
		CheckBox _chkUnknownSalaries;
		TextView _lblJobAge;
		Spinner _spnJobAge;
		TextView _lblSortOrder;
		Spinner _spnSortOrder;
		ScrollView _lytSavedSearch;
		TextView _txtIsSavedSearchNotice;
		Button _btnNewSearchFromSaved;
		Button _btnResetSearch;

		/// <summary>
		/// Root is cast again on every read. A Root that is not a RelativeLayout throws
		/// InvalidCastException here, and a null Root gives null.
		/// </summary>
		public RelativeLayout LayoutRoot { get { return (RelativeLayout)Root; } }
		public LinearLayout lytParameters
		{
			get
			{
				// The lookup runs only while the field is null, so after a successful mapping a
				// read costs one comparison. Every property below repeats this shape with its own
				// field and id, so adding a view means adding a field, a property and a line in
				// RetrieveAndMapAll.
				if (_lytParameters == null) { RetrieveAndMap (ref _lytParameters, Resource.Id.lytParameters); }
				return _lytParameters;
			}
		}
		public com.lanvoto.app.Views.ScrollViewEx scrollView
		{
			get
			{
				if (_scrollView == null) { RetrieveAndMap (ref _scrollView, Resource.Id.scrollView); }
				return _scrollView;
			}
		}
		public TextView lnkSwitchMode
		{
			get
			{
				if (_lnkSwitchMode == null) { RetrieveAndMap (ref _lnkSwitchMode, Resource.Id.lnkSwitchMode); }
				return _lnkSwitchMode;
			}
		}
		public TextView lblRole
		{
			get
			{
				if (_lblRole == null) { RetrieveAndMap (ref _lblRole, Resource.Id.lblRole); }
				return _lblRole;
			}
		}
		public EditText txtRole
		{
			get
			{
				if (_txtRole == null) { RetrieveAndMap (ref _txtRole, Resource.Id.txtRole); }
				return _txtRole;
			}
		}
		public TextView lblSkills
		{
			get
			{
				if (_lblSkills == null) { RetrieveAndMap (ref _lblSkills, Resource.Id.lblSkills); }
				return _lblSkills;
			}
		}
		public EditText txtSkills
		{
			get
			{
				if (_txtSkills == null) { RetrieveAndMap (ref _txtSkills, Resource.Id.txtSkills); }
				return _txtSkills;
			}
		}
		public TextView lblJobType
		{
			get
			{
				if (_lblJobType == null) { RetrieveAndMap (ref _lblJobType, Resource.Id.lblJobType); }
				return _lblJobType;
			}
		}
		/// <summary>
		/// Declared as the app's SpinnerEx, while spnCountry, spnMaxDistance, spnJobAge and
		/// spnSortOrder are plain Spinner.
		/// </summary>
		public com.lanvoto.app.Views.SpinnerEx spnJobType
		{
			get
			{
				if (_spnJobType == null) { RetrieveAndMap (ref _spnJobType, Resource.Id.spnJobType); }
				return _spnJobType;
			}
		}
		public TextView lblLocation
		{
			get
			{
				if (_lblLocation == null) { RetrieveAndMap (ref _lblLocation, Resource.Id.lblLocation); }
				return _lblLocation;
			}
		}
		public Button btnFindLocation
		{
			get
			{
				if (_btnFindLocation == null) { RetrieveAndMap (ref _btnFindLocation, Resource.Id.btnFindLocation); }
				return _btnFindLocation;
			}
		}
		public ProgressBar prgFindingLocation
		{
			get
			{
				if (_prgFindingLocation == null) { RetrieveAndMap (ref _prgFindingLocation, Resource.Id.prgFindingLocation); }
				return _prgFindingLocation;
			}
		}
		public EditText txtLocationText
		{
			get
			{
				if (_txtLocationText == null) { RetrieveAndMap (ref _txtLocationText, Resource.Id.txtLocationText); }
				return _txtLocationText;
			}
		}
		public Spinner spnCountry
		{
			get
			{
				if (_spnCountry == null) { RetrieveAndMap (ref _spnCountry, Resource.Id.spnCountry); }
				return _spnCountry;
			}
		}
		public TextView lblMaxDistance
		{
			get
			{
				if (_lblMaxDistance == null) { RetrieveAndMap (ref _lblMaxDistance, Resource.Id.lblMaxDistance); }
				return _lblMaxDistance;
			}
		}
		public Spinner spnMaxDistance
		{
			get
			{
				if (_spnMaxDistance == null) { RetrieveAndMap (ref _spnMaxDistance, Resource.Id.spnMaxDistance); }
				return _spnMaxDistance;
			}
		}
		public TextView lblIndustries
		{
			get
			{
				if (_lblIndustries == null) { RetrieveAndMap (ref _lblIndustries, Resource.Id.lblIndustries); }
				return _lblIndustries;
			}
		}
		public Button btnSelectIndustries
		{
			get
			{
				if (_btnSelectIndustries == null) { RetrieveAndMap (ref _btnSelectIndustries, Resource.Id.btnSelectIndustries); }
				return _btnSelectIndustries;
			}
		}
		public TextView lblSalaryRateHeader
		{
			get
			{
				if (_lblSalaryRateHeader == null) { RetrieveAndMap (ref _lblSalaryRateHeader, Resource.Id.lblSalaryRateHeader); }
				return _lblSalaryRateHeader;
			}
		}
		public TextView txtSalary
		{
			get
			{
				if (_txtSalary == null) { RetrieveAndMap (ref _txtSalary, Resource.Id.txtSalary); }
				return _txtSalary;
			}
		}
		/// <summary>
		/// The only member whose type comes from the RangeSlider namespace.
		/// </summary>
		public RangeSlider.RangeSliderView rngSalary
		{
			get
			{
				if (_rngSalary == null) { RetrieveAndMap (ref _rngSalary, Resource.Id.rngSalary); }
				return _rngSalary;
			}
		}
		public CheckBox chkUnknownSalaries
		{
			get
			{
				if (_chkUnknownSalaries == null) { RetrieveAndMap (ref _chkUnknownSalaries, Resource.Id.chkUnknownSalaries); }
				return _chkUnknownSalaries;
			}
		}
		public TextView lblJobAge
		{
			get
			{
				if (_lblJobAge == null) { RetrieveAndMap (ref _lblJobAge, Resource.Id.lblJobAge); }
				return _lblJobAge;
			}
		}
		public Spinner spnJobAge
		{
			get
			{
				if (_spnJobAge == null) { RetrieveAndMap (ref _spnJobAge, Resource.Id.spnJobAge); }
				return _spnJobAge;
			}
		}
		public TextView lblSortOrder
		{
			get
			{
				if (_lblSortOrder == null) { RetrieveAndMap (ref _lblSortOrder, Resource.Id.lblSortOrder); }
				return _lblSortOrder;
			}
		}
		public Spinner spnSortOrder
		{
			get
			{
				if (_spnSortOrder == null) { RetrieveAndMap (ref _spnSortOrder, Resource.Id.spnSortOrder); }
				return _spnSortOrder;
			}
		}
		/// <summary>
		/// A plain ScrollView, separate from the ScrollViewEx held in scrollView and mapped from
		/// its own id.
		/// </summary>
		public ScrollView lytSavedSearch
		{
			get
			{
				if (_lytSavedSearch == null) { RetrieveAndMap (ref _lytSavedSearch, Resource.Id.lytSavedSearch); }
				return _lytSavedSearch;
			}
		}
		public TextView txtIsSavedSearchNotice
		{
			get
			{
				if (_txtIsSavedSearchNotice == null) { RetrieveAndMap (ref _txtIsSavedSearchNotice, Resource.Id.txtIsSavedSearchNotice); }
				return _txtIsSavedSearchNotice;
			}
		}
		public Button btnNewSearchFromSaved
		{
			get
			{
				if (_btnNewSearchFromSaved == null) { RetrieveAndMap (ref _btnNewSearchFromSaved, Resource.Id.btnNewSearchFromSaved); }
				return _btnNewSearchFromSaved;
			}
		}
		public Button btnResetSearch
		{
			get
			{
				if (_btnResetSearch == null) { RetrieveAndMap (ref _btnResetSearch, Resource.Id.btnResetSearch); }
				return _btnResetSearch;
			}
		}

		/// <summary>
		/// Shared instance built through the private constructor, so no root is passed. As one
		/// static object, whatever its getters store is seen by every reader of Invalid.
		/// </summary>
		public static readonly SearchParametersLayout Invalid = new SearchParametersLayout ();
		/// <summary>
		/// Private, so outside code can get a root-less instance only through Invalid.
		/// </summary>
		private SearchParametersLayout() {}
		/// <summary>
		/// Hands root to LayoutHelperBase; the fields stay null until a getter or RetrieveAndMapAll
		/// runs.
		/// </summary>
		public SearchParametersLayout(View root) : base(root) { }

		/// <summary>
		/// Eager counterpart of the getters: it calls RetrieveAndMap for all thirty fields in
		/// declaration order without the null check, so fields already filled are looked up again.
		/// </summary>
		protected override void RetrieveAndMapAll()
		{
			RetrieveAndMap (ref _lytParameters, Resource.Id.lytParameters);
			RetrieveAndMap (ref _scrollView, Resource.Id.scrollView);
			RetrieveAndMap (ref _lnkSwitchMode, Resource.Id.lnkSwitchMode);
			RetrieveAndMap (ref _lblRole, Resource.Id.lblRole);
			RetrieveAndMap (ref _txtRole, Resource.Id.txtRole);
			RetrieveAndMap (ref _lblSkills, Resource.Id.lblSkills);
			RetrieveAndMap (ref _txtSkills, Resource.Id.txtSkills);
			RetrieveAndMap (ref _lblJobType, Resource.Id.lblJobType);
			RetrieveAndMap (ref _spnJobType, Resource.Id.spnJobType);
			RetrieveAndMap (ref _lblLocation, Resource.Id.lblLocation);
			RetrieveAndMap (ref _btnFindLocation, Resource.Id.btnFindLocation);
			RetrieveAndMap (ref _prgFindingLocation, Resource.Id.prgFindingLocation);
			RetrieveAndMap (ref _txtLocationText, Resource.Id.txtLocationText);
			RetrieveAndMap (ref _spnCountry, Resource.Id.spnCountry);
			RetrieveAndMap (ref _lblMaxDistance, Resource.Id.lblMaxDistance);
			RetrieveAndMap (ref _spnMaxDistance, Resource.Id.spnMaxDistance);
			RetrieveAndMap (ref _lblIndustries, Resource.Id.lblIndustries);
			RetrieveAndMap (ref _btnSelectIndustries, Resource.Id.btnSelectIndustries);
			RetrieveAndMap (ref _lblSalaryRateHeader, Resource.Id.lblSalaryRateHeader);
			RetrieveAndMap (ref _txtSalary, Resource.Id.txtSalary);
			RetrieveAndMap (ref _rngSalary, Resource.Id.rngSalary);
			RetrieveAndMap (ref _chkUnknownSalaries, Resource.Id.chkUnknownSalaries);
			RetrieveAndMap (ref _lblJobAge, Resource.Id.lblJobAge);
			RetrieveAndMap (ref _spnJobAge, Resource.Id.spnJobAge);
			RetrieveAndMap (ref _lblSortOrder, Resource.Id.lblSortOrder);
			RetrieveAndMap (ref _spnSortOrder, Resource.Id.spnSortOrder);
			RetrieveAndMap (ref _lytSavedSearch, Resource.Id.lytSavedSearch);
			RetrieveAndMap (ref _txtIsSavedSearchNotice, Resource.Id.txtIsSavedSearchNotice);
			RetrieveAndMap (ref _btnNewSearchFromSaved, Resource.Id.btnNewSearchFromSaved);
			RetrieveAndMap (ref _btnResetSearch, Resource.Id.btnResetSearch);
		}
	}

	/// <summary>
	/// Same pattern for a LinearLayout root whose two children use the platform's ids rather than
	/// the app's Resource.Id.
	/// </summary>
	public class SearchResultsLayout : LayoutHelperBase
	{
		ListView _android_list;
		TextView _android_empty;

		public LinearLayout LayoutRoot { get { return (LinearLayout)Root; } }
		public ListView android_list
		{
			get
			{
				// global:: makes Android.Resource bind to the platform class regardless of any
				// nearer Android name. The list and empty ids are the ones Android's ListActivity
				// and ListFragment look for.
				if (_android_list == null) { RetrieveAndMap (ref _android_list, global::Android.Resource.Id.List); }
				return _android_list;
			}
		}
		public TextView android_empty
		{
			get
			{
				if (_android_empty == null) { RetrieveAndMap (ref _android_empty, global::Android.Resource.Id.Empty); }
				return _android_empty;
			}
		}

		/// <summary>
		/// Root-less shared instance, like SearchParametersLayout.Invalid.
		/// </summary>
		public static readonly SearchResultsLayout Invalid = new SearchResultsLayout ();
		private SearchResultsLayout() {}
		public SearchResultsLayout(View root) : base(root) { }

		/// <summary>
		/// Maps both views unconditionally, list first.
		/// </summary>
		protected override void RetrieveAndMapAll()
		{
			RetrieveAndMap (ref _android_list, global::Android.Resource.Id.List);
			RetrieveAndMap (ref _android_empty, global::Android.Resource.Id.Empty);
		}
	}
}

#pragma warning restore 1591
