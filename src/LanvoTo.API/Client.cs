/*
 * Talks to the job server by turning each API method into an HTTP POST: the path comes from a
 * service and method name, and Wire builds the body from named arguments. Every request goes
 * through Send, which logs it, wraps transport and read errors in APIRequestException, and turns
 * error replies into APIRequestFailedException or CandidateSignInRequiredException. Send also
 * signs the candidate out when a request that carried a token is refused for lack of sign-in. The
 * candidate's token lives in settings and is added as a header to each request made while it is
 * set. CallKept lets services keep answers in the repository, tied to the server version that
 * CheckVersion records.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using LanvoTo.API.Data;

namespace LanvoTo.API {
	/// <summary>The app's settings store, kept by the app (local values stay on the device, roaming ones follow the user).</summary>
	public interface IClientSettings {
		T GetLocal<T>(string key, T defaultValue = default(T));
		void SetLocal<T>(string key, T value, bool saveNow = false);
		T GetRoaming<T>(string key, T defaultValue = default(T));
		void SetRoaming<T>(string key, T value, bool saveNow = false);
		/// <summary>The signed-in candidate's token, null when signed out.</summary>
		string UserToken { get; set; }
		/// <summary>The signed-in candidate's password, null when signed out.</summary>
		string UserPassword { get; set; }
		/// <summary>The location that a new search starts with.</summary>
		Location DefaultLocation { get; }
	}

	public interface IClient : INotifyPropertyChanged {
		IClientSettings Settings { get; }
		bool CandidateIsSignedIn { get; }
		bool CandidateIsSigningIn { get; }

		Task<string> GetSessionID();
		Task<WebServiceVersion> GetCurrentVersion();
		/// <summary>True when signed in; false when the server refuses the email and password.</summary>
		Task<bool> CandidateSignIn(string email, string password);
		void CandidateSignOut();
		Task<Candidate> GetCurrentCandidateDetails();

		Task<IDCollection> GetJobBasket();
		Task SetJobBasket(IDCollection basket);

		Task<SavedJobSearchCollection> GetSavedJobSearches();
		Task<string> CreateSavedJobSearch(SavedJobSearch search);
		Task ModifySavedJobSearch(SavedJobSearch search);
		Task DeleteSavedJobSearch(string id);
		Task<SavedJobSearchAlertConfigurationCollection> GetSavedSearchAlerts();
		Task SetSavedSearchAlerts(SavedJobSearchAlertConfigurationCollection alerts);
		Task DeleteSavedSearchAlerts(IDCollection savedSearchIDs);

		Task<MessageCollection> GetMessages(bool includeRead);
		Task MarkMessagesRead(IDCollection ids);
		Task DeleteMessages(IDCollection ids);

		Task<string> SetPushNotifyRegistration(AndroidGCMRegistration registration);
		Task DeletePushNotifyRegistration(string id);

		Task<GeoLocation> GeoLocate(double latitude, double longitude, string countryCode);

		Task<WebInteropJob> GetJob(Uri url);
		Task<WebInteropJobApplicationForm> GetApplicationForm(Uri url);
		Task<JobApplicationForm> GetApplicationForm(IEnumerable<string> jobIDs);
		/// <summary>Uploads a file for a form's file field; factory makes the HttpClient for this upload, e.g. with a progress handler.</summary>
		Task<FormFieldFileValue> UploadFile(FormFileField field, string fileName, byte[] content, DefaultHttpClientFactory factory);
		Task<JobApplicationResult> Apply(JobApplicationForm form);
	}

	/// <summary>
	/// Raises PropertyChanged for CandidateIsSigningIn and CandidateIsSignedIn only; the other
	/// members do not notify.
	/// </summary>
	public class Client : IClient {
		/// <summary>
		/// The constructor makes this always end in a slash, so relative paths resolve beneath it.
		/// </summary>
		readonly Uri _baseAddress;
		/// <summary>
		/// Made on the first call by the factory given to the constructor, then reused for every
		/// Call; UploadFile uses its own.
		/// </summary>
		readonly Lazy<HttpClient> _http;
		readonly IAPIRepository _repository;
		/// <summary>
		/// Supplies the checked-version ID that CallKept compares kept answers against; it is built
		/// around CheckVersion.
		/// </summary>
		readonly CachedCall<int> _checkedVersionID;
		bool _candidateIsSigningIn;

		/// <summary>
		/// A client of the job server at baseAddress. Every call is an HTTP request (see Wire) sent through
		/// one HttpClient that factory creates; the candidate's token is kept in settings, the core data in repository.
		/// </summary>
		public Client(IClientSettings settings, DefaultHttpClientFactory factory, Uri baseAddress, IAPIRepository repository) {
			Settings = settings;
			// A missing trailing slash is added: for a base ending in segment api, a relative path
			// x would otherwise replace api instead of following it.
			_baseAddress = baseAddress.AbsoluteUri.EndsWith("/") ? baseAddress : new Uri(baseAddress.AbsoluteUri + "/");
			// Lazy, so no HttpClient exists until the first request; the default Lazy mode lets
			// only one thread create it.
			_http = new Lazy<HttpClient>(() => factory.CreateClient(new WebRequestParameters()));
			_repository = repository;
			_checkedVersionID = new CachedCall<int>(CheckVersion);
			JobSearchService = new JobSearchService(this);
			JobService = new JobService(this);
			CountryService = new CountryService(this);
			CurrencyService = new CurrencyService(this);
			IndustryService = new IndustryService(this);
			JobTypeService = new JobTypeService(this);
			SalaryService = new SalaryService(this);
			JobSearchValueListsService = new JobSearchValueListsService(this);
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public IClientSettings Settings { get; private set; }
		/// <summary>Told of every request, response and error reply, if set.</summary>
		public IHttpRequestLog RequestLog { get; set; }

		public JobSearchService JobSearchService { get; private set; }
		public JobService JobService { get; private set; }
		public CountryService CountryService { get; private set; }
		public CurrencyService CurrencyService { get; private set; }
		public IndustryService IndustryService { get; private set; }
		public JobTypeService JobTypeService { get; private set; }
		public SalaryService SalaryService { get; private set; }
		public JobSearchValueListsService JobSearchValueListsService { get; private set; }

		public bool CandidateIsSignedIn {
			// Depends only on whether a token is stored; the server is not asked.
			get { return Settings.UserToken != null; }
		}

		public bool CandidateIsSigningIn {
			get { return _candidateIsSigningIn; }
			private set {
				// Raises the event only on a real change.
				if (_candidateIsSigningIn == value)
					return;
				_candidateIsSigningIn = value;
				OnPropertyChanged("CandidateIsSigningIn");
			}
		}

		protected void OnPropertyChanged(string propertyName) {
			var handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

		public Task<string> GetSessionID() {
			return Call<string>("Client", "GetSessionID");
		}

		public Task<WebServiceVersion> GetCurrentVersion() {
			return Call<WebServiceVersion>("Client", "GetCurrentVersion");
		}

		public async Task<bool> CandidateSignIn(string email, string password) {
			// Set before the request and cleared in finally, so listeners see true then false even
			// when the call throws.
			CandidateIsSigningIn = true;
			try {
				string token;
				try {
					token = await Call<string>("Client", "CandidateSignIn", ("email", email), ("password", password)).ConfigureAwait(false);
				} catch (CandidateSignInRequiredException) {
					token = null;
				}
				// A null token is also treated as a refusal, and nothing is stored.
				if (token == null)
					return false;
				// The token is stored before the event, so handlers already see
				// CandidateIsSignedIn as true.
				Settings.UserToken = token;
				Settings.UserPassword = password;
				OnPropertyChanged("CandidateIsSignedIn");
				return true;
			} finally {
				CandidateIsSigningIn = false;
			}
		}

		public void CandidateSignOut() {
			// Captured first so the event is raised only when a token was actually cleared;
			// signing out twice raises it once.
			var wasSignedIn = CandidateIsSignedIn;
			Settings.UserToken = null;
			Settings.UserPassword = null;
			if (wasSignedIn)
				OnPropertyChanged("CandidateIsSignedIn");
		}

		public Task<Candidate> GetCurrentCandidateDetails() {
			return Call<Candidate>("Client", "GetCurrentCandidateDetails");
		}

		public Task<IDCollection> GetJobBasket() {
			return Call<IDCollection>("Client", "GetJobBasket");
		}

		public Task SetJobBasket(IDCollection basket) {
			// Methods with no answer use Call<object> and discard the read result.
			return Call<object>("Client", "SetJobBasket", ("basket", basket));
		}

		public Task<SavedJobSearchCollection> GetSavedJobSearches() {
			return Call<SavedJobSearchCollection>("Client", "GetSavedJobSearches");
		}

		public Task<string> CreateSavedJobSearch(SavedJobSearch search) {
			return Call<string>("Client", "CreateSavedJobSearch", ("search", search));
		}

		public Task ModifySavedJobSearch(SavedJobSearch search) {
			return Call<object>("Client", "ModifySavedJobSearch", ("search", search));
		}

		public Task DeleteSavedJobSearch(string id) {
			return Call<object>("Client", "DeleteSavedJobSearch", ("id", id));
		}

		public Task<SavedJobSearchAlertConfigurationCollection> GetSavedSearchAlerts() {
			return Call<SavedJobSearchAlertConfigurationCollection>("Client", "GetSavedSearchAlerts");
		}

		public Task SetSavedSearchAlerts(SavedJobSearchAlertConfigurationCollection alerts) {
			return Call<object>("Client", "SetSavedSearchAlerts", ("alerts", alerts));
		}

		public Task DeleteSavedSearchAlerts(IDCollection savedSearchIDs) {
			return Call<object>("Client", "DeleteSavedSearchAlerts", ("savedSearchIDs", savedSearchIDs));
		}

		public Task<MessageCollection> GetMessages(bool includeRead) {
			return Call<MessageCollection>("Client", "GetMessages", ("includeRead", includeRead));
		}

		public Task MarkMessagesRead(IDCollection ids) {
			return Call<object>("Client", "MarkMessagesRead", ("ids", ids));
		}

		public Task DeleteMessages(IDCollection ids) {
			return Call<object>("Client", "DeleteMessages", ("ids", ids));
		}

		public Task<string> SetPushNotifyRegistration(AndroidGCMRegistration registration) {
			return Call<string>("Client", "SetPushNotifyRegistration", ("registration", registration));
		}

		public Task DeletePushNotifyRegistration(string id) {
			return Call<object>("Client", "DeletePushNotifyRegistration", ("id", id));
		}

		public Task<GeoLocation> GeoLocate(double latitude, double longitude, string countryCode) {
			return Call<GeoLocation>("Client", "GeoLocate", ("latitude", latitude), ("longitude", longitude), ("countryCode", countryCode));
		}

		public Task<WebInteropJob> GetJob(Uri url) {
			return Call<WebInteropJob>("Client", "GetJobFromUrl", ("url", url.AbsoluteUri));
		}

		public Task<WebInteropJobApplicationForm> GetApplicationForm(Uri url) {
			return Call<WebInteropJobApplicationForm>("Client", "GetApplicationFormFromUrl", ("url", url.AbsoluteUri));
		}

		public Task<JobApplicationForm> GetApplicationForm(IEnumerable<string> jobIDs) {
			// The IDs are wrapped in an IDCollection so they serialize as a data-contract list.
			return Call<JobApplicationForm>("Client", "GetApplicationForm", ("jobIDs", new IDCollection(jobIDs)));
		}

		public async Task<FormFieldFileValue> UploadFile(FormFileField field, string fileName, byte[] content, DefaultHttpClientFactory factory) {
			// A separate HttpClient comes from the caller's factory with a five-minute timeout and
			// is disposed when the upload ends; the shared one is left untouched.
			using (var http = factory.CreateClient(new WebRequestParameters { Timeout = TimeSpan.FromMinutes(5) })) {
				// The object cast makes the array one of (string, object) tuples, matching
				// CreateRequest. Content travels as Base64, which grows it by a third: 3 MB of
				// file becomes 4 MB of text.
				var request = CreateRequest("Client", "UploadFile", new[] { ("fieldID", (object)field.ID), ("fileName", fileName), ("content", Convert.ToBase64String(content)) });
				return await Send<FormFieldFileValue>(http, request).ConfigureAwait(false);
			}
		}

		public Task<JobApplicationResult> Apply(JobApplicationForm form) {
			return Call<JobApplicationResult>("Client", "Apply", ("form", form));
		}

		/// <summary>
		/// A call whose answer the repository keeps for the server version that GetCurrentVersion reports:
		/// the kept answer is used while that version is the latest checked one, else the server is asked again.
		/// </summary>
		internal async Task<T> CallKept<T>(string service, string method) {
			// The key is the request path, so each service method has one kept answer.
			var key = Wire.Path(service, method);
			// The version ID is fetched first; a kept answer stored under any other ID is ignored.
			var versionID = await _checkedVersionID.Get().ConfigureAwait(false);
			var kept = await _repository.GetObjectCache(key).ConfigureAwait(false);
			// Kept answers are XML written by APITypes.ToString; a null answer was kept as null
			// data and reads back as null for a reference type.
			if (kept != null && kept.CheckedWebServiceVersionID == versionID)
				return APITypes.FromString<T>(kept.Data);
			var result = await Call<T>(service, method).ConfigureAwait(false);
			// Stored under the version ID obtained before the call.
			await _repository.SetObjectCache(key, versionID, APITypes.ToString(result)).ConfigureAwait(false);
			return result;
		}

		// The ID of the checked version that is the server's current one, stored as a new one when it differs from the latest.
		async Task<int> CheckVersion() {
			var current = await GetCurrentVersion().ConfigureAwait(false);
			var latest = await _repository.GetLatestCheckedWebServiceVersion().ConfigureAwait(false);
			// No stored version, or a difference in any of the three strings, adds a new record;
			// an identical version reuses its ID, so kept answers stay valid.
			if (latest == null || latest.CodeVersion != current.CodeVersion || latest.CodeTimestamp != current.CodeTimestamp || latest.ConfigTimestamp != current.ConfigTimestamp)
				latest = await _repository.AddCheckedWebServiceVersion(current).ConfigureAwait(false);
			return latest.ID;
		}

		internal async Task<T> Call<T>(string service, string method, params (string Name, object Value)[] args) {
			// Each call builds a fresh request; the shared HttpClient is created here on first
			// use.
			return await Send<T>(_http.Value, CreateRequest(service, method, args)).ConfigureAwait(false);
		}

		HttpRequestMessage CreateRequest(string service, string method, (string Name, object Value)[] args) {
			// Always a POST, to the base address plus the path that Wire makes from the service
			// and method.
			var request = new HttpRequestMessage(HttpMethod.Post, new Uri(_baseAddress, Wire.Path(service, method)));
			request.Content = new StringContent(Wire.BuildCall(args), Encoding.UTF8, Wire.ContentType);
			// Read at request time, so a sign-in or sign-out affects every later request.
			var token = Settings.UserToken;
			if (token != null)
				request.Headers.Add(Wire.TokenHeader, token);
			return request;
		}

		async Task<T> Send<T>(HttpClient http, HttpRequestMessage request) {
			var log = RequestLog;
			if (log != null)
				log.LogRequest(request);
			HttpResponseMessage response;
			try {
				response = await http.SendAsync(request).ConfigureAwait(false);
			} catch (APIRequestException) {
				throw;
			} catch (Exception ex) {
				throw new APIRequestException(request, "The request to " + request.RequestUri + " failed: " + ex.Message, ex);
			}
			// The response is disposed on every path out, including throws.
			using (response) {
				if (log != null)
					log.LogResponse(response);
				string body;
				try {
					// The body is read even for error statuses, because CreateFailure looks in it
					// for an error reply.
					body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
				} catch (Exception ex) {
					throw new APIRequestException(request, "The reply from " + request.RequestUri + " could not be read: " + ex.Message, ex);
				}
				if (!response.IsSuccessStatusCode) {
					var failure = CreateFailure(request, response, body);
					// Only requests that carried a token sign the candidate out, so a refused
					// sign-in with no token stored changes nothing.
					if (failure is CandidateSignInRequiredException && request.Headers.Contains(Wire.TokenHeader))
						CandidateSignOut();
					// Only this failure reaches LogException; errors wrapped elsewhere in Send are
					// not logged there.
					if (log != null)
						log.LogException(failure);
					throw failure;
				}
				try {
					// A reply that Wire cannot turn into T also becomes an APIRequestException.
					return Wire.ReadResult<T>(body);
				} catch (Exception ex) {
					throw new APIRequestException(request, "The reply from " + request.RequestUri + " could not be read: " + ex.Message, ex);
				}
			}
		}

		static APIRequestFailedException CreateFailure(HttpRequestMessage request, HttpResponseMessage response, string body) {
			Wire.ErrorKind kind;
			string message;
			// When the body is not an error reply, the status decides: 401 gives a message such as
			// "HTTP 401 Unauthorized from" the URL and a sign-in-required failure, while 500 or
			// any other status gives a plain failure.
			if (!Wire.TryReadError(body, out kind, out message)) {
				message = "HTTP " + (int)response.StatusCode + " " + response.ReasonPhrase + " from " + request.RequestUri;
				kind = response.StatusCode == HttpStatusCode.Unauthorized ? Wire.ErrorKind.SignInRequired : Wire.ErrorKind.Failed;
			}
			// Sign-in-required failures get their own exception type, which CandidateSignIn
			// catches and Send uses to sign out.
			if (kind == Wire.ErrorKind.SignInRequired)
				return new CandidateSignInRequiredException(request, message);
			return new APIRequestFailedException(request, message);
		}
	}
}
