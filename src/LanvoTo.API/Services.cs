/*
 * Per-area services built on Client. The job and search services forward each request straight to
 * Client.Call, using the Wire service and method names. The lookup-list services wrap CallKept in
 * a CachedCall. Each service instance then fetches its list once and serves later requests from
 * that same task. The helper lookups await the cached list and filter it in memory, so they make
 * no further server calls after the first success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LanvoTo.API {
	/// <summary>A server call whose answer is kept once it has succeeded.</summary>
	class CachedCall<T> {
		/// <summary>
		/// This delegate is invoked only under _locker, and only when no usable task exists, so it
		/// starts at most one request at a time per CachedCall.
		/// </summary>
		readonly Func<Task<T>> _call;
		readonly object _locker = new object();
		/// <summary>
		/// Shared by all callers. Concurrent Get calls made while a request is pending receive the
		/// same task, not new requests.
		/// </summary>
		Task<T> _task;

		public CachedCall(Func<Task<T>> call) {
			_call = call;
		}

		public Task<T> Get() {
			lock (_locker) {
				// A running or successful task is returned as is. A faulted or canceled one
				// triggers a new call. For example, if the first fetch times out, the next Get
				// starts a fresh request instead of replaying the failure. A success is kept for
				// the life of the instance.
				if (_task == null || _task.IsFaulted || _task.IsCanceled)
					_task = _call();
				return _task;
			}
		}
	}

	public class JobSearchService {
		readonly Client _client;

		internal JobSearchService(Client client) {
			_client = client;
		}

		public Task<JobSearch> CreateDefaultSearch() {
			return _client.Call<JobSearch>("JobSearch", "CreateDefaultSearch");
		}

		public Task<JobSearchResults> Search(JobSearch search) {
			return _client.Call<JobSearchResults>("JobSearch", "Search", ("search", search));
		}
	}

	public class JobService {
		readonly Client _client;

		internal JobService(Client client) {
			_client = client;
		}

		public Task<Job> GetJob(string id) {
			return _client.Call<Job>("Job", "GetJob", ("id", id));
		}

		public Task<JobCollection> GetJobs(IEnumerable<string> ids) {
			// A null ids argument is sent as an empty IDCollection rather than as a null argument.
			return _client.Call<JobCollection>("Job", "GetJobs", ("ids", new IDCollection(ids ?? Enumerable.Empty<string>())));
		}
	}

	public class CountryService {
		readonly CachedCall<CountryCollection> _all;

		internal CountryService(Client client) {
			// Each CountryService owns its own CachedCall, so two service instances each fetch the
			// list once.
			_all = new CachedCall<CountryCollection>(() => client.CallKept<CountryCollection>("Country", "GetAll"));
		}

		public Task<CountryCollection> GetUnderlyingCollection() {
			return _all.Get();
		}
	}

	public class CurrencyService {
		readonly CachedCall<CurrencyCollection> _all;

		internal CurrencyService(Client client) {
			_all = new CachedCall<CurrencyCollection>(() => client.CallKept<CurrencyCollection>("Currency", "GetAll"));
		}

		public Task<CurrencyCollection> GetUnderlyingCollection() {
			return _all.Get();
		}

		public async Task<Currency> GetCurrency(string id) {
			var all = await _all.Get().ConfigureAwait(false);
			// Case-insensitive, so "gbp" finds a currency with ID "GBP". If nothing matches, the
			// result is the default value.
			return all.FirstOrDefault(c => string.Equals(c.ID, id, StringComparison.OrdinalIgnoreCase));
		}
	}

	public class IndustryService {
		readonly CachedCall<IndustryCollection> _all;

		internal IndustryService(Client client) {
			_all = new CachedCall<IndustryCollection>(() => client.CallKept<IndustryCollection>("Industry", "GetAll"));
		}

		public Task<IndustryCollection> GetUnderlyingCollection() {
			return _all.Get();
		}

		/// <summary>The industries with the given IDs, in the order of the IDs; unknown IDs are left out.</summary>
		public async Task<IndustryCollection> GetIndustries(IEnumerable<string> ids) {
			var all = await _all.Get().ConfigureAwait(false);
			var result = new IndustryCollection();
			// A LINQ join keeps the order of ids and uses case-sensitive ID equality. For example,
			// ids ["b","x","a"] against industries a and b gives [b, a]. A repeated id gives a
			// repeated entry, and a null ids throws ArgumentNullException.
			result.AddRange(from id in ids join i in all on id equals i.ID select i);
			return result;
		}
	}

	public class JobTypeService {
		readonly CachedCall<JobTypeCollection> _all;

		internal JobTypeService(Client client) {
			_all = new CachedCall<JobTypeCollection>(() => client.CallKept<JobTypeCollection>("JobType", "GetAll"));
		}

		public Task<JobTypeCollection> GetUnderlyingCollection() {
			return _all.Get();
		}
	}

	public class SalaryService {
		readonly CachedCall<SalaryBandsCollection> _all;
		readonly CachedCall<SalaryFrequencyCollection> _frequencies;

		internal SalaryService(Client client) {
			_all = new CachedCall<SalaryBandsCollection>(() => client.CallKept<SalaryBandsCollection>("Salary", "GetAll"));
			_frequencies = new CachedCall<SalaryFrequencyCollection>(() => client.CallKept<SalaryFrequencyCollection>("Salary", "GetSalaryFrequencies"));
		}

		public Task<SalaryBandsCollection> GetUnderlyingCollection() {
			return _all.Get();
		}

		public Task<SalaryFrequencyCollection> GetSalaryFrequencies() {
			return _frequencies.Get();
		}

		public async Task<SalaryFrequency> GetSalaryFrequency(string id) {
			var all = await _frequencies.Get().ConfigureAwait(false);
			return all.FirstOrDefault(f => string.Equals(f.ID, id, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>The salary bands for a country, currency and frequency; a null argument matches any.</summary>
		public async Task<SalaryBandsCollection> GetSalaryBands(string country, string currency, string frequency) {
			var all = await _all.Get().ConfigureAwait(false);
			// Bands whose Meta is null are dropped even when all three arguments are null. For
			// example, ("GB", null, null) keeps every band whose Meta.Country is "GB" or "gb",
			// whatever its currency or frequency.
			return new SalaryBandsCollection(all.Where(b => b.Meta != null
				&& Matches(b.Meta.Country, country) && Matches(b.Meta.Currency, currency) && Matches(b.Meta.Frequency, frequency)));
		}

		static bool Matches(string value, string wanted) {
			// A null wanted matches anything, including a null value. An empty wanted matches only
			// an empty value.
			return wanted == null || string.Equals(value, wanted, StringComparison.OrdinalIgnoreCase);
		}
	}

	public class JobSearchValueListsService {
		readonly CachedCall<ValueListsIndex> _index;

		internal JobSearchValueListsService(Client client) {
			_index = new CachedCall<ValueListsIndex>(() => client.CallKept<ValueListsIndex>("JobSearchValueLists", "GetIndex"));
		}

		public Task<ValueListsIndex> GetIndex() {
			return _index.Get();
		}
	}
}
