// Stand-in for the job board's public services: core data, job search, jobs, geolocation, web links, version.
using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.API;

namespace JobServer {
	public class JobBoard {
		const double EarthRadiusMiles = 3958.8;
		readonly Data _data;

		public JobBoard(Data data) {
			_data = data;
		}

		public void AddRoutes(IDictionary<string, Func<Call, object>> routes) {
			routes[Wire.Path("Client", "GetSessionID")] = c => Guid.NewGuid().ToString("N");
			routes[Wire.Path("Client", "GetCurrentVersion")] = c => _data.Version;
			routes[Wire.Path("Client", "GeoLocate")] = c => GeoLocate(c.Arg<double>("latitude"), c.Arg<double>("longitude"), c.Arg<string>("countryCode"));
			routes[Wire.Path("Client", "GetJobFromUrl")] = c => {
				var job = JobFromUrl(c.Arg<string>("url"));
				return new WebInteropJob { Job = job != null ? job.Job : null, Success = job != null, TrackingInfo = TrackingFromUrl(c.Arg<string>("url")) };
			};
			routes[Wire.Path("JobSearch", "CreateDefaultSearch")] = c => _data.DefaultSearch.Clone();
			routes[Wire.Path("JobSearch", "Search")] = c => Search(Required(c.Arg<JobSearch>("search"), "search"));
			routes[Wire.Path("Job", "GetJob")] = c => GetJob(c.Arg<string>("id"));
			routes[Wire.Path("Job", "GetJobs")] = c => new JobCollection((c.Arg<IDCollection>("ids") ?? new IDCollection()).Select(FindJob).Where(j => j != null).Select(j => j.Job));
			routes[Wire.Path("Country", "GetAll")] = c => _data.Countries;
			routes[Wire.Path("Currency", "GetAll")] = c => _data.Currencies;
			routes[Wire.Path("Industry", "GetAll")] = c => _data.Industries;
			routes[Wire.Path("JobType", "GetAll")] = c => _data.JobTypes;
			routes[Wire.Path("Salary", "GetAll")] = c => _data.SalaryBands;
			routes[Wire.Path("Salary", "GetSalaryFrequencies")] = c => _data.SalaryFrequencies;
			routes[Wire.Path("JobSearchValueLists", "GetIndex")] = c => _data.ValueLists;
		}

		public static T Required<T>(T value, string name) where T : class {
			if (value == null)
				throw new ApiException(Wire.ErrorKind.Invalid, "Missing argument: " + name);
			return value;
		}

		public JobRecord FindJob(string id) {
			return id == null ? null : _data.Jobs.FirstOrDefault(j => j.Job.PermanentID.Equals(id.Trim(), StringComparison.OrdinalIgnoreCase));
		}

		Job GetJob(string id) {
			var job = FindJob(id);
			if (job == null)
				throw new ApiException(Wire.ErrorKind.NotFound, "No job with ID " + id);
			return job.Job;
		}

		#region Geolocation
		static double Miles(double lat1, double lon1, double lat2, double lon2) {
			Func<double, double> rad = d => d * Math.PI / 180;
			var dLat = rad(lat2 - lat1);
			var dLon = rad(lon2 - lon1);
			var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(rad(lat1)) * Math.Cos(rad(lat2)) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
			return EarthRadiusMiles * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
		}

		GeoLocation GeoLocate(double latitude, double longitude, string countryCode) {
			string country = null;
			if (!string.IsNullOrEmpty(countryCode) && !_data.CountryCodes.TryGetValue(countryCode, out country))
				throw new ApiException(Wire.ErrorKind.NotFound, "Unknown country " + countryCode);
			var nearest = _data.Places
				.Where(p => country == null || p.Country == country)
				.OrderBy(p => Miles(latitude, longitude, p.Latitude, p.Longitude))
				.FirstOrDefault();
			if (nearest == null)
				throw new ApiException(Wire.ErrorKind.NotFound, "No known place near " + latitude + "," + longitude);
			return new GeoLocation { Location = Data.ToLocation(nearest) };
		}

		/// <summary>The centre of a search location: its own coordinates, else the known place that its text names.</summary>
		Location Centre(Location location) {
			if (location == null)
				return null;
			if (location.Latitude.HasValue && location.Longitude.HasValue)
				return location;
			var place = _data.FindPlace(location.Text, string.IsNullOrEmpty(location.Country) ? null : location.Country);
			return place == null ? null : Data.ToLocation(place);
		}
		#endregion

		#region Web links
		/// <summary>The job that a web link names in its query (jobid=, id=, or any value that is a job's ID); null if none.</summary>
		public JobRecord JobFromUrl(string url) {
			var query = Query(url);
			string id;
			if (!query.TryGetValue("jobid", out id) && !query.TryGetValue("id", out id))
				id = query.Values.FirstOrDefault(v => FindJob(v) != null);
			return FindJob(id);
		}

		public TrackingInfo TrackingFromUrl(string url) {
			string source;
			var query = Query(url);
			return query.TryGetValue("source", out source) || query.TryGetValue("utm_source", out source) ? new TrackingInfo { Source = source } : null;
		}

		static Dictionary<string, string> Query(string url) {
			var query = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			Uri uri;
			if (url == null || !Uri.TryCreate(url, UriKind.Absolute, out uri))
				return query;
			foreach (var pair in uri.Query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)) {
				var i = pair.IndexOf('=');
				var key = Uri.UnescapeDataString(i < 0 ? pair : pair.Substring(0, i));
				query[key] = i < 0 ? "" : Uri.UnescapeDataString(pair.Substring(i + 1).Replace('+', ' '));
			}
			return query;
		}
		#endregion

		#region Search
		class Match {
			public JobRecord Job;
			public int Score;
			public double? Distance;
		}

		static string[] Terms(string text, params char[] separators) {
			return string.IsNullOrWhiteSpace(text) ? new string[0] : text.Split(separators, StringSplitOptions.RemoveEmptyEntries).Select(t => t.Trim()).Where(t => t.Length > 0).ToArray();
		}

		static bool Contains(string text, string term) {
			return text != null && text.IndexOf(term, StringComparison.OrdinalIgnoreCase) >= 0;
		}

		/// <summary>The job's salary range, converted to a currency and frequency; null when it has none.</summary>
		Tuple<decimal, decimal> Salary(JobRecord job, string currency, string frequency) {
			if (job.SalaryFrom == null && job.SalaryTo == null)
				return null;
			decimal perYear, perUSD;
			var factor = 1m;
			if (frequency != null && _data.PerYear.TryGetValue(frequency, out perYear))
				factor = _data.PerYear[job.Frequency] / perYear;
			if (currency != null && _data.PerUSD.TryGetValue(currency, out perUSD))
				factor *= perUSD / _data.PerUSD[job.Currency];
			return Tuple.Create((job.SalaryFrom ?? job.SalaryTo.Value) * factor, (job.SalaryTo ?? job.SalaryFrom.Value) * factor);
		}

		bool SalaryMatches(JobRecord job, JobSearch search) {
			var filter = search.Salaries;
			var bounded = filter != null && (filter.Lower.HasValue || filter.Upper.HasValue || (filter.RangeIDs != null && filter.RangeIDs.Count > 0));
			var currency = filter != null ? filter.Currency : null;
			if (bounded && currency == null && filter.Country != null)
				_data.CountryCurrencies.TryGetValue(filter.Country, out currency);
			var salary = Salary(job, currency, filter != null ? filter.Frequency ?? "Annual" : "Annual");
			if (salary == null)
				return !search.ExcludeUnknownSalaries;
			if (!bounded)
				return true;
			Func<decimal?, decimal?, bool> overlaps = (lower, upper) => (lower == null || salary.Item2 >= lower) && (upper == null || salary.Item1 <= upper);
			if ((filter.Lower.HasValue || filter.Upper.HasValue) && !overlaps(filter.Lower, filter.Upper))
				return false;
			if (filter.RangeIDs != null && filter.RangeIDs.Count > 0) {
				var ranges = _data.SalaryBands.SelectMany(b => b.Ranges).Where(r => filter.RangeIDs.Contains(r.ID)).ToList();
				if (!ranges.Any(r => overlaps(r.Lower, r.Upper)))
					return false;
			}
			return true;
		}

		static bool IsAll(IDCollection ids, int count) {
			return ids == null || ids.Count == 0 || ids.Any(i => "any".Equals(i, StringComparison.OrdinalIgnoreCase)) || ids.Count >= count;
		}

		Match Filter(JobRecord record, JobSearch search, List<Location> locations, DateTime now) {
			var job = record.Job;
			var match = new Match { Job = record };
			foreach (var term in Terms(search.Role, ' ', ',')) {
				if (Contains(job.Title, term))
					match.Score += 3;
				else if (Contains(record.Skills, term))
					match.Score += 1;
				else
					return null;
			}
			var skills = Terms(search.Skills, ',', ';');
			if (skills.Length > 0) {
				var found = skills.Count(s => Contains(record.Skills, s) || Contains(job.Title, s) || Contains(job.Description, s));
				if (found == 0)
					return null;
				match.Score += found * 2;
			}
			if (!IsAll(search.JobTypes, _data.JobTypes.Count(t => t.ID != "any")) && !search.JobTypes.Contains(job.JobType, StringComparer.OrdinalIgnoreCase))
				return null;
			if (!IsAll(search.Industries, _data.Industries.Count) && !job.Industries.Any(i => search.Industries.Contains(i, StringComparer.OrdinalIgnoreCase)))
				return null;
			if (search.MaxAge.HasValue && search.MaxAge.Value > 0 && job.DatePosted < now.AddDays(-search.MaxAge.Value))
				return null;
			if (!SalaryMatches(record, search))
				return null;
			if (locations.Count > 0) {
				var near = false;
				foreach (var location in locations) {
					if (!string.IsNullOrEmpty(location.Country) && !location.Country.Equals(record.Place.Country, StringComparison.OrdinalIgnoreCase))
						continue;
					var centre = Centre(location);
					double? distance = null;
					if (centre != null)
						distance = Miles(centre.Latitude.Value, centre.Longitude.Value, record.Place.Latitude, record.Place.Longitude);
					else if (!string.IsNullOrWhiteSpace(location.Text) && !Contains(record.Place.Name, location.Text.Trim()))
						continue;
					if (distance.HasValue && search.MaxDistance.HasValue && search.MaxDistance.Value > 0 && distance.Value > search.MaxDistance.Value)
						continue;
					near = true;
					if (distance.HasValue && (match.Distance == null || distance < match.Distance))
						match.Distance = distance;
				}
				if (!near)
					return null;
			}
			return match;
		}

		public List<Job> Matches(JobSearch search) {
			var now = DateTime.UtcNow;
			var locations = (search.Locations ?? new LocationCollection()).Where(l => l != null && (!string.IsNullOrWhiteSpace(l.Text) || !string.IsNullOrEmpty(l.Country) || l.Latitude.HasValue)).ToList();
			var matches = _data.Jobs.Select(j => Filter(j, search, locations, now)).Where(m => m != null);
			Func<Match, decimal> annualUSD = m => {
				var s = Salary(m.Job, "USD", "Annual");
				return s == null ? -1 : s.Item2;
			};
			IOrderedEnumerable<Match> sorted;
			switch ((search.SortOrder ?? "").ToUpperInvariant()) {
			case "EXPLORER_DATE_ASC":
				sorted = matches.OrderBy(m => m.Job.Job.DatePosted);
				break;
			case "EXPLORER_SALARY_DESC":
				sorted = matches.OrderByDescending(annualUSD);
				break;
			case "EXPLORER_DISTANCE_ASC":
				sorted = matches.OrderBy(m => m.Distance ?? double.MaxValue);
				break;
			case "EXPLORER_RELEVANCE":
				sorted = matches.OrderByDescending(m => m.Score);
				break;
			default:
				sorted = matches.OrderByDescending(m => m.Job.Job.DatePosted);
				break;
			}
			return sorted.ThenByDescending(m => m.Job.Job.DatePosted).ThenBy(m => m.Job.Job.PermanentID).Select(m => m.Job.Job).ToList();
		}

		JobSearchResults Search(JobSearch search) {
			var all = Matches(search);
			var size = search.PageSize.HasValue && search.PageSize.Value > 0 ? search.PageSize.Value : Math.Max(all.Count, 1);
			var page = Math.Max(search.Page, 1);
			return new JobSearchResults {
				JobCount = all.Count,
				JobIDs = new IDCollection(all.Skip((page - 1) * size).Take(size).Select(j => j.PermanentID))
			};
		}
		#endregion
	}
}
