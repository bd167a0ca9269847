using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Net;
using Android.Provider;
using Android.Preferences;
using Gcm.Client;
using LanvoTo.API;
using System.Linq;
using com.lanvoto.app.Services;
using System.Runtime.CompilerServices;

namespace com.lanvoto.app {
	public partial class AppModel : AsyncBindableBase {
		/// <summary>
		/// Created on first access to Instance, and Lazy&lt;T&gt; guarantees only one AppModel is
		/// built even when several threads race.
		/// </summary>
		private static readonly Lazy<AppModel> _theModel = new Lazy<AppModel> (() => new AppModel ());
		public static AppModel Instance {
			get {
				return _theModel.Value;
			}
		}

		/// <summary>
		/// Every ReusableLazyTask is created before the handler is attached to
		/// Client.PropertyChanged, because Client_PropertyChanged resets
		/// _signedInCandidateDetailsTask and _jobBasketTask.
		/// </summary>
		private AppModel () {
			SearchCache = new ConcurrentDictionary<string, SearchModel> ();
			// Consumers see "initialising, outcome unknown" even before Init has run for the first
			// time.
			CoreDataFailedToInitialise = null;
			CoreDataInitialising = true;
			_gcmSessionSyncTask = new ReusableLazyTask (SyncNotifySessionWithServer, false, null, false);
			_coreDataTask = new ReusableLazyTask (Init, true, "Core data task", true);
			_signedInCandidateDetailsTask = CreateSignedInCandidateDetailsTask ();
			_savedJobSearchesTask = CreateSavedJobSearchesTask ();
			_candidateMessagesTask = CreateCandidateMessagesTask ();
			_jobBasketTask = CreateJobBasketTask ();
			Client.PropertyChanged += Client_PropertyChanged;
		}

		/// <summary>
		/// Posts the action and returns at once, so the action runs later on the main thread, not
		/// before this call returns.
		/// </summary>
		public static void RunOnMainThread (Action action) {
			Application.SynchronizationContext.Post (o => action (), null);
		}

		private const string _searchSortOrder_RecentFirst = "EXPLORER_DATE_DESC";

		#region Misc. Public Properties
		private bool _showingActivity = false;
		public bool ShowingActivity {
			get { return _showingActivity; }
			set { _showingActivity = value; }
		}
		#endregion

		#region UI Events
		public event Action<AggregateException> ClientError;
		#endregion

		private readonly object _searchCacheCounterLock = new object ();
		private int _searchCacheCounter = 0;
		/// <summary>
		/// The lock keeps ids unique across threads. The counter lives only as long as the process,
		/// so ids restart at "local-search-1" after a restart.
		/// </summary>
		private int GetNextSearchCacheCounter () {
			lock (_searchCacheCounterLock) {
				return ++_searchCacheCounter;
			}
		}
		private readonly ConcurrentDictionary<string, SearchModel> SearchCache;

		private string MakeSearchID () {
			return string.Format ("local-search-{0}", GetNextSearchCacheCounter ());
		}

		#region Core Data
		#region Core Data Task
		private readonly ReusableLazyTask _coreDataTask;

		private bool _coreDataTaskComplete = false;
		public Task CoreDataTask {
			get {
				_coreDataTask.EnsureHasRun ();
				return _coreDataTask.Task;
			}
		}

		public bool CoreDataTaskCompleted {
			get {
				_coreDataTask.EnsureHasRun ();
				return _coreDataTaskComplete;
			}
			private set {
				_coreDataTaskComplete = value;
			}
		}

		private bool _coreDataInitialising = false;
		public bool CoreDataInitialising {
			get {
				_coreDataTask.EnsureHasRun ();
				return _coreDataInitialising;
			}
			private set {
				SetProperty (ref _coreDataInitialising, value);
			}
		}

		private bool? _coreDataFailedToInitialise = null;
		public bool? CoreDataFailedToInitialise {
			get {
				_coreDataTask.EnsureHasRun ();
				return _coreDataFailedToInitialise;
			}
			private set {
				SetProperty (ref _coreDataFailedToInitialise, value);
			}
		}

		/// <summary>
		/// The steps run in order, and the first exception stops the rest. Values already fetched
		/// stay set, and CoreDataTaskCompleted stays false. GcmSetup logs its own failures, so it
		/// never stops the steps after it.
		/// </summary>
		private async Task Init () {
			try {
				CoreDataFailedToInitialise = null;
				CoreDataInitialising = true;
				CoreDataTaskCompleted = false;
				Logger.LogInfo ("Initialising GCM client");
				GcmSetup ();
				_defaultSearch = await APIClient.JobSearchService.CreateDefaultSearch ();
				Logger.LogInfo ("Got default search from server");
				Countries = await APIClient.CountryService.GetUnderlyingCollection ();
				Logger.LogInfo ("Got countries from server");
				Currencies = await APIClient.CurrencyService.GetUnderlyingCollection ();
				Logger.LogInfo ("Got currencies from server");
				Industries = await APIClient.IndustryService.GetUnderlyingCollection ();
				Logger.LogInfo ("Got industries from server");
				JobTypes = await APIClient.JobTypeService.GetUnderlyingCollection ();
				Logger.LogInfo ("Got job types from server");
				SalaryBands = await APIClient.SalaryService.GetUnderlyingCollection ();
				Logger.LogInfo ("Got salary bands from server");
				SalaryFrequencies = await APIClient.SalaryService.GetSalaryFrequencies ();
				Logger.LogInfo ("Got salary frequencies from server");
				SearchValueLists = await APIClient.JobSearchValueListsService.GetIndex ();
				Logger.LogInfo ("Got search value lists from server");
				Logger.LogInfo ("All search parameter tasks complete");
				// The session id is fetched last, so a non-null SessionID after a run means every
				// earlier step succeeded.
				SessionID = await APIClient.Client.GetSessionID ();
			} catch (Exception ex) {
				Logger.LogException (ex);
				CoreDataFailed ();
				return;
			}
			CoreDataFailedToInitialise = false;
			CoreDataInitialising = false;
			CoreDataTaskCompleted = true;
			// The basket is only loaded here, once core data has succeeded.
			_jobBasketTask.Reset (true);
		}

		/// <summary>
		/// Leaves CoreDataTaskCompleted false and sets the failed flag, which
		/// ReInitCoreDataAfterFail checks.
		/// </summary>
		private void CoreDataFailed () {
			Logger.LogError ("One or more search parameter tasks failed");
			CoreDataFailedToInitialise = true;
			CoreDataInitialising = false;
		}

		public void ReInitCoreDataAfterFail () {
			// Retries only after a recorded failure. Null (not yet known) and false (succeeded) do
			// nothing.
			if (_coreDataFailedToInitialise == true) {
				_coreDataTask.Reset (false);
			}
		}

		/// <summary>
		/// Returns true when t faulted, after reporting its exception to ClientError listeners.
		/// </summary>
		private bool WhenTaskIsFaultedRaiseClientError (Task t) {
			if (t.IsFaulted) {
				OnClientError (t.Exception);
				return true;
			}
			return false;
		}

		private void OnClientError (Exception ex) {
			var ev = ClientError;
			if (ev != null) {
				// Listeners always receive an AggregateException. A plain exception is wrapped,
				// and an existing aggregate is passed through unchanged.
				var agg = ex as AggregateException ?? new AggregateException (ex);
				try {
					// An exception thrown by a listener is swallowed, so it cannot break the task
					// that reported the error.
					ev (agg);
				} catch (Exception) { }
			}
		}
		#endregion

		private JobSearch _defaultSearch = null;
		public string SearchSortOrder_RecentFirst {
			get { return _searchSortOrder_RecentFirst; }
		}

		/// <summary>
		/// Returns null until the server's default search has loaded, and asks core data to run in
		/// that case. Callers get a clone, so their edits never change the cached default.
		/// </summary>
		public JobSearch CreateDefaultSearch () {
			if (_defaultSearch == null) {
				_coreDataTask.EnsureHasRun ();
				return null;
			}
			var s = _defaultSearch.Clone ();
			if (s.Locations == null) {
				s.Locations = new LocationCollection ();
			}
			// A search always leaves here with at least one location, falling back to the
			// configured default location.
			if (s.Locations.Count == 0) {
				s.Locations.Add (APITypes.CloneAPIObject (ClientSettings.DefaultLocation));
			}
			return s;
		}

		#region Search Cache
		public void SetLastSearch (SearchModel search) {
			if (search == null || search.Search == null) {
				return;
			}
			ClientSettings.SetLocal ("LastSearch", APITypes.ToString (search.Search));
		}

		public string AddDefaultSearch () {
			var sm = new SearchModel (MakeSearchID ());
			SearchCache.TryAdd (sm.ID, sm);
			return sm.ID;
		}

		/// <summary>
		/// If the stored last search cannot be read, the error is logged and a default search is
		/// used instead.
		/// </summary>
		public string AddLastSearchOrDefault () {
			var lastSearch = ClientSettings.GetLocal<string> ("LastSearch", null);
			if (lastSearch != null) {
				try {
					var search = APITypes.FromString<JobSearch> (lastSearch);
					if (search != null) {
						return AddSearchToCache (search);
					}
				} catch (Exception ex) {
					Logger.LogError ("Could not read the last search, using the default search; exception follows");
					Logger.LogException (ex);
				}
			}
			return AddDefaultSearch ();
		}

		/// <summary>
		/// Keyed by the saved search's own ID, so adding the same saved search again replaces its
		/// cache entry.
		/// </summary>
		public string AddSearchToCache (SavedJobSearch search) {
			return AddSearchToCache (search, search.ID);
		}

		public string AddSearchToCache (JobSearch search, string id = null) {
			id = id ?? MakeSearchID ();
			var sm = new SearchModel (search, id, true);
			// A reused id replaces the existing entry rather than failing.
			SearchCache.AddOrUpdate (id, sm, (k, s) => sm);
			return id;
		}

		public SearchModel GetSearchFromCache (string id) {
			SearchModel sm = null;
			// Returns null for an unknown id. A null id throws ArgumentNullException from
			// ConcurrentDictionary.
			SearchCache.TryGetValue (id, out sm);
			return sm;
		}
		#endregion

		public static int DefaultPageSizeMobile {
			get {
				return Application.Context.Resources.GetInteger (Resource.Integer.DefaultPageSizeMobile);
			}
		}

		public static int DefaultPageSizeWifi {
			get {
				return Application.Context.Resources.GetInteger (Resource.Integer.DefaultPageSizeWifi);
			}
		}

		/// <summary>
		/// A stored preference of "0" means "use the resource default". Other values go through
		/// int.Parse, so a non-numeric value throws. Wi-Fi uses the Wi-Fi settings, and every other
		/// network type uses the mobile ones.
		/// </summary>
		public static int PreferredSearchPageSize {
			get {
				var cm = (ConnectivityManager) Application.Context.GetSystemService (Context.ConnectivityService);
				if (cm == null)
					return DefaultPageSizeMobile;
				if (cm.ActiveNetworkInfo != null) {
					var preferences = PreferenceManager.GetDefaultSharedPreferences (Application.Context);
					string pageSizeText;
					if (cm.ActiveNetworkInfo.Type == ConnectivityType.Wifi) {
						pageSizeText = preferences.GetString (Application.Context.Resources.GetString (Resource.String.SettingsDefaultPageSizeWifiKey), "0");
						if (pageSizeText == "0") {
							return DefaultPageSizeWifi;
						} else {
							return int.Parse (pageSizeText);
						}
					}
					pageSizeText = preferences.GetString (Application.Context.Resources.GetString (Resource.String.SettingsDefaultPageSizeMobileKey), "0");
					if (pageSizeText == "0") {
						return DefaultPageSizeMobile;
					} else {
						return int.Parse (pageSizeText);
					}
				}
				// No active network falls back to the mobile default.
				return Application.Context.Resources.GetInteger (Resource.Integer.DefaultPageSizeMobile);
			}
		}

		#region Notification Preferences
		#region Conversion from SharedPreferences to API Types
		public static bool EnablePushNotifications { 
			get {
				var preferences = PreferenceManager.GetDefaultSharedPreferences (Application.Context);
				return preferences.GetBoolean (Application.Context.GetString (Resource.String.SettingsEnablePushNotificationsKey), true);
			}
		}

		public static string NotificationSound { 
			get {
				var preferences = PreferenceManager.GetDefaultSharedPreferences (Application.Context);
				return preferences.GetString (Application.Context.GetString (Resource.String.SettingsNotificationSoundKey), Settings.System.DefaultNotificationUri.ToString ());
			}
		}

		/// <summary>
		/// Always false while push notifications are off, whatever is stored.
		/// </summary>
		public static bool EnableQuietHours {
			get {
				if (!EnablePushNotifications) {
					return false;
				}
				var preferences = PreferenceManager.GetDefaultSharedPreferences (Application.Context);
				return preferences.GetBoolean (Application.Context.GetString (Resource.String.SettingsEnableQuietHoursKey), false);
			}
		}

		/// <summary>
		/// Null while quiet hours are off, or when the stored text does not give exactly two times.
		/// The default is "7:30-20:30".
		/// </summary>
		public static TimeSpan[] AllowPushBetween {
			get {
				if (!EnableQuietHours) {
					return null;
				}
				var preferences = PreferenceManager.GetDefaultSharedPreferences (Application.Context);
				var timeStr = preferences.GetString (Application.Context.GetString (Resource.String.SettingsAllowPushBetweenKey), "7:30-20:30");
				var allowPushBetween = timeStr.ToTimes ().ToArray ();
				if (allowPushBetween == null || allowPushBetween.Length != 2) {
					return null;
				}
				return allowPushBetween;
			}
		}

		public static int DefaultAlertPushInterval { 
			get {
				var preferences = PreferenceManager.GetDefaultSharedPreferences (Application.Context);
				return preferences.GetInt (Application.Context.GetString (Resource.String.SettingsDefaultAlertPushIntervalKey), Application.Context.Resources.GetInteger (Resource.Integer.DefaultAlertPushInterval));
			}
		}

		public static int DefaultAlertEmailPushInterval { 
			get {
				var preferences = PreferenceManager.GetDefaultSharedPreferences (Application.Context);
				return preferences.GetInt (Application.Context.GetString (Resource.String.SettingsDefaultAlertEmailPushIntervalKey), Application.Context.Resources.GetInteger (Resource.Integer.DefaultAlertEmailPushInterval));
			}
		}

		public static int DefaultAlertEmailMaxJobs { 
			get {
				var preferences = PreferenceManager.GetDefaultSharedPreferences (Application.Context);
				return preferences.GetInt (Application.Context.GetString (Resource.String.SettingsDefaultAlertEmailMaxJobsKey), Application.Context.Resources.GetInteger (Resource.Integer.DefaultAlertEmailMaxJobs));
			}
		}

		public static bool DefaultAlertEmailPlainText { 
			get {
				var preferences = PreferenceManager.GetDefaultSharedPreferences (Application.Context);
				return preferences.GetBoolean (Application.Context.GetString (Resource.String.SettingsDefaultAlertEmailPlainTextKey), Application.Context.Resources.GetBoolean (Resource.Boolean.DefaultAlertEmailPlainText));
			}
		}

		public static string DefaultAlertEmailAlternate { 
			get {
				var preferences = PreferenceManager.GetDefaultSharedPreferences (Application.Context);
				return preferences.GetString (Application.Context.GetString (Resource.String.SettingsDefaultAlertEmailAlternateKey), null);
			}
		}

		public static SavedJobSearchPushNotifyConfiguration CreateDefaultPushNotifyConfiguration () {
			var config = new SavedJobSearchPushNotifyConfiguration ();
			// The preference is in hours: a stored 24 gives a one-day frequency.
			config.Frequency = TimeSpan.FromHours (DefaultAlertPushInterval);
			return config;
		}

		public static SavedJobSearchEmailAlertConfiguration CreateDefaultEmailAlertConfiguration () {
			var preferences = PreferenceManager.GetDefaultSharedPreferences (Application.Context);
			var config = new SavedJobSearchEmailAlertConfiguration ();
			// Frequency is stored in hours here as well: a stored 12 gives 12 hours.
			config.Frequency = TimeSpan.FromHours (preferences.GetInt (Application.Context.GetString (Resource.String.SettingsDefaultAlertEmailPushIntervalKey), Application.Context.Resources.GetInteger (Resource.Integer.DefaultAlertEmailPushInterval)));
			config.MaxNoOfJobs = preferences.GetInt (Application.Context.GetString (Resource.String.SettingsDefaultAlertEmailMaxJobsKey), Application.Context.Resources.GetInteger (Resource.Integer.DefaultAlertEmailMaxJobs));
			config.PlainTextFormat = preferences.GetBoolean (Application.Context.GetString (Resource.String.SettingsDefaultAlertEmailPlainTextKey), Application.Context.Resources.GetBoolean (Resource.Boolean.DefaultAlertEmailPlainText));
			config.AlternateEmailAddress = preferences.GetString (Application.Context.GetString (Resource.String.SettingsDefaultAlertEmailAlternateKey), null);
			return config;
		}
		#endregion

		public static bool ShouldShowChangeLog {
			get {
				return Instance.ClientSettings.GetLocal ("showchangelog", false);
			}
			set {
				Instance.ClientSettings.SetLocal ("showchangelog", value);
			}
		}

		public static string LastRunVersion {
			get {
				return Instance.ClientSettings.GetLocal<string> ("lastrunversion", null);
			}
			set {
				Instance.ClientSettings.SetLocal ("lastrunversion", value);
			}
		}

		public static bool HideNewVersionChangeLogPrompt {
			get {
				return Instance.ClientSettings.GetLocal ("hidenewversionchangelogprompt", false);
			}
			set {
				Instance.ClientSettings.SetLocal ("hidenewversionchangelogprompt", value);
			}
		}
		#endregion
		#endregion

		#region Job Types
		/// <summary>
		/// Reads 0 until job types load. After that it is the index of the "any" entry, or -1 when
		/// there is none.
		/// </summary>
		private int _anyJobTypePosition = 0;
		public int AnyJobTypePosition {
			get { return _anyJobTypePosition; }
		}

		private JobTypeCollection _jobTypes;
		public JobTypeCollection JobTypes {
			get {
				if (_jobTypes == null) {
					_coreDataTask.EnsureHasRun ();
				}
				return _jobTypes;
			}
			private set {
				if (SetProperty (ref _jobTypes, value)) {
					if (value != null) {
						// Matching is case-insensitive, so "Any" and "ANY" are found too.
						_anyJobTypePosition = _jobTypes.FindIndex (jt => jt.ID.Equals ("any", StringComparison.OrdinalIgnoreCase));
					} else {
						_anyJobTypePosition = -1;
					}
				}
			}
		}

		private IndustryCollection _industries = null;
		public IndustryCollection Industries {
			get {
				if (_industries == null) {
					_coreDataTask.EnsureHasRun ();
				}
				return _industries;
			}
			private set {
				SetProperty (ref _industries, value);
			}
		}

		private CountryCollection _countries = null;
		public CountryCollection Countries {
			get {
				if (_countries == null) {
					_coreDataTask.EnsureHasRun ();
				}
				return _countries;
			}
			private set {
				SetProperty (ref _countries, value);
			}
		}

		private LanvoTo.API.CurrencyCollection _currencies = null;
		public LanvoTo.API.CurrencyCollection Currencies {
			// Unlike its siblings, reading this never starts core data; it stays null until Init
			// sets it.
			get {
				return _currencies;
			}
			private set {
				SetProperty (ref _currencies, value);
			}
		}

		private ValueListsIndex _searchValueLists = null;
		public ValueListsIndex SearchValueLists {
			get {
				if (_searchValueLists == null) {
					_coreDataTask.EnsureHasRun ();
				}
				return _searchValueLists;
			}
			private set {
				SetProperty (ref _searchValueLists, value);
			}
		}

		private IReadOnlyList<SalaryFrequency> _salaryFrequencies = null;
		public IReadOnlyList<SalaryFrequency> SalaryFrequencies {
			get {
				if (_salaryFrequencies == null) {
					_coreDataTask.EnsureHasRun ();
				}
				return _salaryFrequencies;
			}
			private set {
				SetProperty (ref _salaryFrequencies, value);
			}
		}

		private SalaryBandsCollection _salaryBands = null;
		public SalaryBandsCollection SalaryBands {
			get {
				if (_salaryBands == null) {
					_coreDataTask.EnsureHasRun ();
				}
				return _salaryBands;
			}
			private set {
				SetProperty (ref _salaryBands, value);
			}
		}
		#endregion

		#region Session
		private string _sessionID = null;

		public string SessionID {
			get {
				if (_sessionID == null) {
					_coreDataTask.EnsureHasRun ();
				}
				return _sessionID;
			}
			private set {
				SetProperty (ref _sessionID, value);
			}
		}
		#endregion

		#region Job Basket
		public event Action JobBasketChanged;

		private bool _syncJobBasketOnSignInOrOut = true;
		public bool SyncJobBasketOnSignInOrOut {
			get { return _syncJobBasketOnSignInOrOut; }
			set { SetProperty (ref _syncJobBasketOnSignInOrOut, value); }
		}

		IDCollection _jobBasket = new IDCollection ();
		HashSet<string> _jobBasketLookup = new HashSet<string> ();
		readonly object _jobBasketLocker = new object ();

		void OnJobBasketChanged () {
			// Listeners always run on the main thread, and their exceptions are swallowed.
			RunOnMainThread (() => {
				Action jbc = JobBasketChanged;
				if (jbc != null) {
					try {
						jbc ();
					}
					catch (Exception) { }
				}
			});
		}

		public IDCollection JobBasket {
			get {
				lock (_jobBasketLocker) {
					return _jobBasket;
				}
			}
			// Null or empty clears the basket, raising the event only if it held anything. Other
			// input is de-duplicated through a HashSet, so the stored order follows set
			// enumeration, not the input. A set equal to the current one returns early with no
			// event.
			private set {
				bool changed = false;
				lock (_jobBasketLocker) {
					if (value == null || value.Count == 0) {
						if (_jobBasket.Count != 0) {
							_jobBasketLookup = new HashSet<string> ();
							_jobBasket = new IDCollection ();
							changed = true;
						}
					} else {
						// The lookup and the list are replaced together under the lock, so readers
						// never see them out of step.
						var lookup = new HashSet<string> (value);
						value = new IDCollection (lookup);
						if (_jobBasketLookup.SetEquals (lookup)) {
							return;
						}
						_jobBasketLookup = lookup;
						_jobBasket = value;
						changed = true;
					}
				}
				// The event is raised outside the lock; listeners can then read JobBasket without
				// waiting on it.
				if (changed) {
					OnJobBasketChanged ();
				}
			}
		}

		HashSet<string> JobBasketLookup {
			get {
				lock (_jobBasketLocker) {
					return _jobBasketLookup;
				}
			}
		}

		readonly ReusableLazyTask _jobBasketTask;
		public Task JobBasketTask { get { _jobBasketTask.EnsureHasRun (); return _jobBasketTask.Task; } }

		ReusableLazyTask CreateJobBasketTask () {
			return new ReusableLazyTask (async () => {
				Logger.LogInfo ("Getting job basket...");
				JobBasket = await APIClient.Client.GetJobBasket ();
			}, init: false);
		}

		public bool IsInJobBasket (string permanentID) {
			var r = JobBasketLookup.Contains (permanentID);
			Logger.LogVerbose ("IsInJobBasket returning {0} for {1}", r, permanentID);
			return r;
		}

		public Task AddToJobBasket (string permanentID) {
			return AddToJobBasket (new string[] { permanentID });
		}

		/// <summary>
		/// Waits for the basket load to finish, whether or not it failed, before merging. Ids
		/// already present are skipped, and no change means no event and no server call.
		/// </summary>
		public Task AddToJobBasket (IEnumerable<string> permanentIDs) {
			_jobBasketTask.EnsureHasRun ();
			return _jobBasketTask.Task.ContinueWith (t => {
				IDCollection basket;
				lock (_jobBasketLocker) {
					bool chg = false;
					foreach (var pi in permanentIDs) {
						if (!_jobBasketLookup.Contains (pi)) {
							_jobBasket.Add (pi);
							_jobBasketLookup.Add (pi);
							chg = true;
						}
					}
					if (!chg) {
						return TaskHelpers.CompletedTask;
					}
					// A copy is taken under the lock so the server call sends a snapshot that
					// later edits cannot alter.
					basket = new IDCollection (_jobBasket);
				}
				OnJobBasketChanged ();
				// While signed out, changes stay local only.
				if (!Client.CandidateIsSignedIn) {
					return TaskHelpers.CompletedTask;
				}
				return APIClient.Client.SetJobBasket (basket);
			}).Unwrap ();
		}

		public Task RemoveFromJobBasket (params string [] permanentIDs) {
			return RemoveFromJobBasket ((IEnumerable<string>) permanentIDs);
		}

		/// <summary>
		/// The same rules as adding: unknown ids are ignored, and the server is updated only while
		/// signed in.
		/// </summary>
		public Task RemoveFromJobBasket (IEnumerable<string> permanentIDs) {
			_jobBasketTask.EnsureHasRun ();
			return _jobBasketTask.Task.ContinueWith (t => {
				if (_jobBasket.Count == 0) {
					return TaskHelpers.CompletedTask;
				}
				bool chg = false;
				lock (_jobBasketLocker) {
					{
						foreach (var pi in permanentIDs) {
							if (_jobBasketLookup.Contains (pi)) {
								_jobBasket.Remove (pi);
								_jobBasketLookup.Remove (pi);
								chg = true;
							}
						}
						if (!chg) {
							return TaskHelpers.CompletedTask;
						}
						OnJobBasketChanged ();
						if (!Client.CandidateIsSignedIn) {
							return TaskHelpers.CompletedTask;
						}
						return APIClient.Client.SetJobBasket (new IDCollection (_jobBasket));
					}
				}
			}).Unwrap ();
		}

		public Task RefreshJobBasket () {
			_jobBasketTask.Reset (true);
			return _jobBasketTask.Task;
		}
		#endregion

		#region Signed In Candidate Details
		private Candidate _signedInCandidateDetails = null;
		public Candidate SignedInCandidate { 
			get {
				// A stored password keeps the candidate readable even while the client reports
				// signed out.
				if (!Client.CandidateIsSignedIn && Client.Settings.UserPassword == null) {
					return null;
				}
				if (_signedInCandidateDetails == null) {
					_signedInCandidateDetailsTask.EnsureHasRun ();
				}
				return _signedInCandidateDetails;
			}
			private set {
				Logger.LogVerbose ("Request to set to candidate details to {0}.", value != null ? "not-null" : "null");
				// Going from a candidate to null resets the details task so the next read loads
				// again.
				if (value == null && _signedInCandidateDetails != null)
					_signedInCandidateDetailsTask.Reset (false);
				var before = _signedInCandidateDetails;
				if (SetProperty (ref _signedInCandidateDetails, value)) {
					// The same email means the same person, so saved searches and messages are
					// kept rather than reloaded.
					if (_signedInCandidateDetails != null && before != null && _signedInCandidateDetails.EmailAddress == before.EmailAddress) {
						// no need to reset anything on this case
						return;
					}
					Logger.LogVerbose ("Candidate details set to {0}, resetting saved job searches and messages task.", value != null ? "not-null" : "null");
					_savedJobSearchesTask.Reset (true);
					_candidateMessagesTask.Reset (true);
				}
			}
		}

		private readonly ReusableLazyTask _signedInCandidateDetailsTask;
		public Task SignedInCandidateTask { get { _signedInCandidateDetailsTask.EnsureHasRun (); return _signedInCandidateDetailsTask.Task; } }

		public Task RefreshSignedInCandidate () {
			_signedInCandidateDetailsTask.Reset (true);
			return _signedInCandidateDetailsTask.Task;
		}

		private bool _loadingSignedInCandidate = false;
		public bool LoadingSignedInCandidate {
			get { return _loadingSignedInCandidate; }
			private set { SetProperty (ref _loadingSignedInCandidate, value); }
		}

		private ReusableLazyTask CreateSignedInCandidateDetailsTask () {
			return new ReusableLazyTask (async () => {
				// Core data must finish first. Both a token and a password are needed, otherwise
				// the candidate is cleared.
				await CoreDataTask;
				Logger.LogVerbose ("In CreateSignedInCandidateDetailsTask; ClientSettings.UserToken is {0}", ClientSettings.UserToken != null ? "not null" : "null");
				if (ClientSettings.UserToken == null || ClientSettings.UserPassword == null) {
					Logger.LogVerbose ("In CreateSignedInCandidateDetailsTask; Clearing SignedInCandidate");
					LoadingSignedInCandidate = false;
					SignedInCandidate = null;
					return;
				}
				LoadingSignedInCandidate = true;
				Logger.LogInfo ("In CreateSignedInCandidateDetailsTask; Getting candidate details from client");
				try {
					var candidateDetails = await Client.GetCurrentCandidateDetails ();
					Logger.LogInfo ("Setting candidate details");
					LoadingSignedInCandidate = false;
					SignedInCandidate = candidateDetails;
				} catch (Exception ex) {
					OnClientError (ex);
					Logger.LogError ("Exception occurred getting candidate details; error follows");
					Logger.LogException (ex);
					LoadingSignedInCandidate = false;
					// Only a sign-in-required error clears the candidate. Other errors keep the
					// last known details.
					if (ex is CandidateSignInRequiredException) {
						SignedInCandidate = null;
					}
				}
			}, init: false, name: "Candidate Details Task");
		}
		#endregion

		#region Saved Job Searches (and Candidate Messages)
		private bool _loadingSavedJobSearches = false;
		public bool LoadingSavedJobSearches {
			get { return _loadingSavedJobSearches; }
			private set { SetProperty (ref _loadingSavedJobSearches, value); }
		}

		private bool _deletingSavedJobSearch = false;
		public bool DeletingSavedJobSearch {
			get { return _deletingSavedJobSearch; }
			private set { SetProperty (ref _deletingSavedJobSearch, value); }
		}

		private bool _loadingCandidateMessages = false;
		public bool LoadingCandidateMessages {
			get { return _loadingCandidateMessages; }
			private set { SetProperty (ref _loadingCandidateMessages, value); }
		}

		private SavedJobSearchModelCollection _savedJobSearches = null;
		public SavedJobSearchModelCollection SavedJobSearches {
			get {
				if (SignedInCandidate == null) {
					return null;
				}
				if (_savedJobSearches == null) {
					_savedJobSearchesTask.EnsureHasRun ();
				}
				return _savedJobSearches;
			}
			private set {
				// Assigning null again still raises PropertyChanged, so bound views refresh even
				// when the value stays null.
				if (SetProperty (ref _savedJobSearches, value)) {
					Logger.LogVerbose ("Saved searches set to {0}.", value != null ? "not-null" : "null");
				} else if (value == null) {
					OnPropertyChanged ("SavedJobSearches");
				}
			}
		}

		private ReusableLazyTask _savedJobSearchesTask;
		public Task SavedJobSearchesTask { get { _savedJobSearchesTask.EnsureHasRun (); return _savedJobSearchesTask.Task; } }

		private ReusableLazyTask CreateSavedJobSearchesTask () {
			return new ReusableLazyTask (async () => {
				// Waits for candidate details, so the signed-in check below sees the latest state.
				await SignedInCandidateTask;
				Logger.LogVerbose ("Clearing saved job search exception");
				LoadingSavedJobSearches = true;
				SavedJobSearchException = null;
				if (SignedInCandidate == null) {
					Logger.LogInfo ("Candidate not signed in - setting null saved searches in task");
					LoadingSavedJobSearches = false;
					SavedJobSearches = null;
					Logger.LogInfo ("Deleting all job views/applications and all stored answers");
					// Signing out also removes locally stored applications, job views and stored
					// answers.
					await SQLiteData.Instance.ClearAppsAndJobViewsAndStoredAnswers ();
					return;
				}
				Logger.LogInfo ("Getting saved searches (and alerts) from client...");
				try {
					var smc = await SavedJobSearchModelCollection.Load ();
					// The candidate may have signed out while this was loading; a result is then
					// dropped.
					if (_signedInCandidateDetails != null) {
						Logger.LogInfo ("Setting Saved Job Searches");
						LoadingSavedJobSearches = false;
						SavedJobSearches = smc;
					} else {
						LoadingSavedJobSearches = false;
						Logger.LogInfo ("No candidate details - not setting Saved Job Searches");
					}
				} catch (Exception ex) {
					OnClientError (ex);
					Logger.LogError ("Saved Job Searches Task failed, error follows");
					Logger.LogException (ex);
					Logger.LogVerbose ("Setting saved job search exception");
					SavedJobSearchException = ex;
					LoadingSavedJobSearches = false;
					if (ex is CandidateSignInRequiredException) {
						SavedJobSearches = null;
					}
				}
			}, init: false, name: "Saved Searches Task");
		}

		public Exception SavedJobSearchException { get; set; }

		public async Task EnablePushNotificationsOnAllSearches () {
			await SignedInCandidateTask;
			if (SignedInCandidate == null) {
				return;
			}
			await SavedJobSearchesTask;
			var savedSearches = SavedJobSearches;
			if (savedSearches == null)
				return;
			var searchesWithoutPush = savedSearches.Where (i => i.PushNotifyConfiguration == null).ToList ();
			if (!searchesWithoutPush.Any ())
				return;
			// Each search's existing email alert is sent together with its new push alert.
			var conf = new SavedJobSearchAlertConfigurationCollection ();
			foreach (var ss in searchesWithoutPush) {
				if (ss.EmailAlertConfiguration != null) {
					conf.Add (ss.EmailAlertConfiguration);
				}
				ss.PushNotifyConfiguration = CreateDefaultPushNotifyConfiguration ();
				conf.Add (ss.PushNotifyConfiguration);
			}
			try {
				LoadingSavedJobSearches = true;
				await APIClient.Client.SetSavedSearchAlerts (conf);
				LoadingSavedJobSearches = false;
				OnPropertyChanged ("SavedJobSearches");
			} catch (Exception) {
				LoadingSavedJobSearches = false;
				// On failure the push configurations added above are removed again, so the local
				// state matches the server.
				foreach (var ss in searchesWithoutPush)
					ss.PushNotifyConfiguration = null;
			}
		}

		/// <summary>
		/// Messages tied to the deleted search are removed too. Any error is swallowed, and the
		/// deleting flag is always cleared.
		/// </summary>
		public async Task DeleteSavedJobSearch (string id) {
			try {
				DeletingSavedJobSearch = true;
				await Client.DeleteSavedJobSearch (id);
				var messages = CandidateMessages;
				if (messages != null && messages.Count > 0) {
					var smids = messages.Where (mm => mm.TheMessage is SavedSearchMessage && ((SavedSearchMessage) mm.TheMessage).SavedSearchID == id).Select (m => m.TheMessage.ID).ToArray ();
					if (smids.Length > 0) {
						await messages.Delete (smids);
					}
				}
				await RefreshSavedSearches ();
			} catch (Exception) { } finally {
				DeletingSavedJobSearch = false;
			}
		}

		public Task RefreshSavedSearches () {
			_savedJobSearchesTask.Reset (true);
			return _savedJobSearchesTask.Task;
		}
		#endregion

		#region Candidate Messages
		private MessageCollectionModel _candidateMessages = null;

		public MessageCollectionModel CandidateMessages {
			get {
				if (SignedInCandidate == null) {
					// Never returns null: signed out or not yet loaded both give
					// MessageCollectionModel.Empty.
					return MessageCollectionModel.Empty;
				}
				if (_candidateMessages == null) {
					_candidateMessagesTask.EnsureHasRun ();
				}
				return _candidateMessages ?? MessageCollectionModel.Empty;
			}
			set {

				var before = _candidateMessages;
				// The change handler moves from the old model to the new one, so only the current
				// model raises CandidateMessages changes.
				if (SetProperty (ref _candidateMessages, value)) {
					Logger.LogVerbose ("CandidateMessages set to {0}", value != null ? "not-null" : "null");
					if (before != null)
						before.PropertyChanged -= OnCandidateMessagesChanged;
					if (_candidateMessages != null)
						_candidateMessages.PropertyChanged += OnCandidateMessagesChanged;
				} else if (value == null) {
					OnPropertyChanged ("CandidateMessages");
				}
			}
		}

		protected void OnCandidateMessagesChanged (object sender, PropertyChangedEventArgs args) {
			OnPropertyChanged ("CandidateMessages");
		}

		public Task CandidateMessagesTask { get { _candidateMessagesTask.EnsureHasRun (); return _candidateMessagesTask.Task; } }

		public Task RefreshCandidateMessages () {
			_candidateMessagesTask.Reset (true);
			return _candidateMessagesTask.Task;
		}

		private ReusableLazyTask _candidateMessagesTask;
		private ReusableLazyTask CreateCandidateMessagesTask () {
			return new ReusableLazyTask (async () => {
				await SignedInCandidateTask;
				if (SignedInCandidate == null) {
					Logger.LogInfo ("Candidate not signed in - setting null messages in task");
					CandidateMessagesException = null;
					LoadingCandidateMessages = false;
					CandidateMessages = null;
					return;
				}
				try {
					LoadingCandidateMessages = true;
					Logger.LogInfo ("Getting messages from client...");
					var model = await MessageCollectionModel.Load ();
					// The result is applied on the main thread. Whether the candidate is still
					// signed in is checked there, at the moment of applying.
					RunOnMainThread (() => {
						if (_signedInCandidateDetails != null) {
							Logger.LogInfo ("Setting Candidate Messages");
							LoadingCandidateMessages = false;
							CandidateMessages = model;
						} else {
							LoadingCandidateMessages = false;
							Logger.LogInfo ("No candidate details - not setting messages");
						}
					});
				} catch (Exception ex) {
					OnClientError (ex);
					Logger.LogError ("Candidate messages task failed, error follows");
					Logger.LogException (ex);
					Logger.LogVerbose ("Setting Candidate Messages Exception");
					CandidateMessagesException = ex;
					LoadingCandidateMessages = false;
					if (ex is CandidateSignInRequiredException) {
						CandidateMessages = null;
					}
				}
			}, init: false, name: "Candidate messages task");
		}

		public Exception CandidateMessagesException { get; set; }
		#endregion

		#region Client
		private IClient Client {
			get { return APIClient.Client; }
		}

		private IClientSettings ClientSettings {
			get { return APIClient.ClientSettings; }
		}

		private void Client_PropertyChanged (object sender, PropertyChangedEventArgs e) {
			// An empty or null property name means every property changed, so it is handled like a
			// sign-in change.
			if (!string.IsNullOrEmpty (e.PropertyName) && e.PropertyName != "CandidateIsSignedIn") {
				return;
			}
			Logger.LogVerbose ("Client sign-in state changed; signed in is {0}", Client.CandidateIsSignedIn);
			// Nothing to do when the sign-in state already matches whether candidate details are
			// held. Only a real transition reloads.
			if (Client.CandidateIsSignedIn == (_signedInCandidateDetails != null)) {
				return;
			}
			_signedInCandidateDetailsTask.Reset (true);
			if (SyncJobBasketOnSignInOrOut) {
				if (Client.CandidateIsSignedIn) {
					_jobBasketTask.Reset (true);
				} else {
					// Signing out empties the local basket. Signing in reloads it from the server.
					JobBasket = null;
				}
			}
		}

		#region Push Notify Session
		private string PushNotifySessionID {
			get {
				// While push is off this reads null, so nothing is deleted from the server then.
				if (!EnablePushNotifications) {
					return null;
				}
				return ClientSettings.GetRoaming<string> ("pushNotifySessionID", null);
			}
			set {
				ClientSettings.SetRoaming ("pushNotifySessionID", value);
			}
		}

		#region GCM
		public string GCMRegistrationID {
			get { return _gcmRegistrationID; }
			set { 
				_gcmRegistrationID = value;
				// A new registration id is sent to the server by resetting the sync task.
				_gcmSessionSyncTask.Reset (true);
			}
		}

		internal void GcmSetup () {
			if (EnablePushNotifications) {
				// Registers only when no id is known yet. The id arrives later through the setter
				// above.
				if (GCMRegistrationID == null) {
					try {
						GcmClient.CheckDevice (Application.Context);
						GcmClient.CheckManifest (Application.Context);
						GcmClient.Register (Application.Context, GcmBroadcastReceiver.SENDER_IDS);
					} catch (Exception ex) {
						Logger.LogError ("Failed to get GCM Registration ID, exception follows");
						Logger.LogException (ex);
					}
				}
			} else {
				Logger.LogInfo ("Push notifications have been disabled by user");
			}
		}

		// Before the setting is kept: the session to delete is known only while push is on.
		public void SetPushNotificationsEnabled (bool enabled) {
			if (enabled) {
				RunOnMainThread (GcmSetup);
			} else {
				// Set through the field, not the property, so the sync task is not reset here.
				_gcmRegistrationID = null;
				DeleteNotifySessionFromServer ();
			}
		}

		private string _gcmRegistrationID = null;
		private ReusableLazyTask _gcmSessionSyncTask;
		async Task SyncNotifySessionWithServer () {
			if (EnablePushNotifications && GCMRegistrationID != null) {
				try {
					Logger.LogVerbose ("Sending GCM Session #{0} to server", GCMRegistrationID);
					PushNotifySessionID = await APIClient.Client.SetPushNotifyRegistration (new AndroidGCMRegistration () {
						ApplicationName = Application.Context.ApplicationInfo.PackageName,
						RegistrationID = GCMRegistrationID
					});
				} catch (Exception ex) {
					Logger.LogError ("Failed to sync GCM registration to server - exception follows");
					Logger.LogException (ex);
				}
			} else {
				// A session left on the server without a registration id is deleted.
				if (GCMRegistrationID == null && PushNotifySessionID != null) {
					await DeleteNotifySessionFromServer ();
				}
			}
		}

		async Task DeleteNotifySessionFromServer () {
			if (PushNotifySessionID != null) {
				try {
					Logger.LogVerbose ("Deleting GCM notification session on server");
					await APIClient.Client.DeletePushNotifyRegistration (PushNotifySessionID);
				} catch (Exception ex) {
					Logger.LogError ("Failed to sync GCM registration to server - exception follows");
					Logger.LogException (ex);
				} finally {
					// The stored session id is cleared even when the server call fails, so it is
					// never retried.
					PushNotifySessionID = null;
				}
			}
		}
		#endregion
		#endregion
		#endregion
	}
}
