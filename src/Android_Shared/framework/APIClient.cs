/*
 * Builds the app's single LanvoTo.API client on first use, then hands out that client and its
 * services. The Lazy is thread-safe, so concurrent first callers still run CreateClient only once
 * and share its result. The client gets settings backed by shared preferences, a
 * ConnectivityAwareClientFactory for its HttpClient, the base address as read at that moment, the
 * SQLiteData repository and a request log.
 */
using System;
using Android.App;
using LanvoTo.API;

namespace com.lanvoto.app
{
	/// <summary>
	/// The app's one LanvoTo.API client and its services. The job server's address is the
	/// string resource ApiBaseUrl, or the environment variable LANVOTO_API_URL when that is set.
	/// </summary>
	public static class APIClient
	{
		public const string ApiUrlVariable = "LANVOTO_API_URL";

		static readonly Lazy<LanvoTo.API.Client> _client = new Lazy<LanvoTo.API.Client>(CreateClient, true);

		static LanvoTo.API.Client CreateClient()
		{
			var settings = new SharedPreferencesClientSettings(Application.Context);
			var client = new LanvoTo.API.Client(settings, new ConnectivityAwareClientFactory(), BaseAddress, SQLiteData.Instance);
			client.RequestLog = new HttpRequestLog();
			return client;
		}

		public static Uri BaseAddress
		{
			get
			{
				// The address is read again on every access, but the client keeps the address it
				// saw when it was created, so a later change of the variable does not reach it.
				var url = Environment.GetEnvironmentVariable(ApiUrlVariable);
				if (string.IsNullOrWhiteSpace(url))
					url = Application.Context.Resources.GetString(Resource.String.ApiBaseUrl);
				// Surrounding spaces are trimmed; a relative or malformed address throws here, on
				// first use of the client.
				return new Uri(url.Trim(), UriKind.Absolute);
			}
		}

		public static IClient Client
		{
			get { return _client.Value; }
		}

		public static IClientSettings ClientSettings
		{
			get { return _client.Value.Settings; }
		}

		public static JobSearchService JobSearchService
		{
			get { return _client.Value.JobSearchService; }
		}

		public static JobService JobService
		{
			get { return _client.Value.JobService; }
		}

		public static CountryService CountryService
		{
			get { return _client.Value.CountryService; }
		}

		public static CurrencyService CurrencyService
		{
			get { return _client.Value.CurrencyService; }
		}

		public static IndustryService IndustryService
		{
			get { return _client.Value.IndustryService; }
		}

		public static JobTypeService JobTypeService
		{
			get { return _client.Value.JobTypeService; }
		}

		public static SalaryService SalaryService
		{
			get { return _client.Value.SalaryService; }
		}

		public static JobSearchValueListsService JobSearchValueListsService
		{
			get { return _client.Value.JobSearchValueListsService; }
		}
	}
}
