// Stand-in for the job board's database: loads the job server's data file (jobs.xml) into memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using LanvoTo.API;

namespace JobServer {
	public class Place {
		public string Name;
		public string Country;
		public double Latitude;
		public double Longitude;
	}

	public class JobRecord {
		public Job Job;
		public string Skills;
		public Place Place;
		public decimal? SalaryFrom;
		public decimal? SalaryTo;
		public string Currency;
		public string Frequency;
	}

	public class CandidateRecord {
		public string Password;
		public Dictionary<string, string> Details = new Dictionary<string, string>();
		public IDCollection Basket = new IDCollection();
		public List<SavedJobSearch> Searches = new List<SavedJobSearch>();
		public List<SavedJobSearchAlertConfiguration> Alerts = new List<SavedJobSearchAlertConfiguration>();
		public List<Message> Messages = new List<Message>();
		public FormFieldFileValue CV;

		public string Email { get { return Details["email"]; } }
	}

	public class Data {
		public string PermalinkFormat;
		public CountryCollection Countries = new CountryCollection();
		public Dictionary<string, string> CountryCodes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		public Dictionary<string, string> CountryCurrencies = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		public CurrencyCollection Currencies = new CurrencyCollection();
		public Dictionary<string, decimal> PerUSD = new Dictionary<string, decimal>(StringComparer.OrdinalIgnoreCase);
		public IndustryCollection Industries = new IndustryCollection();
		public JobTypeCollection JobTypes = new JobTypeCollection();
		public SalaryFrequencyCollection SalaryFrequencies = new SalaryFrequencyCollection();
		public Dictionary<string, decimal> PerYear = new Dictionary<string, decimal>(StringComparer.OrdinalIgnoreCase);
		public SalaryBandsCollection SalaryBands = new SalaryBandsCollection();
		public ValueListsIndex ValueLists = new ValueListsIndex();
		public JobSearch DefaultSearch;
		public List<Place> Places = new List<Place>();
		public List<JobRecord> Jobs = new List<JobRecord>();
		public List<CandidateRecord> Candidates = new List<CandidateRecord>();
		public XElement Form;
		public WebServiceVersion Version;

		public static Data Load(string path) {
			var root = XDocument.Load(path).Root;
			var now = DateTime.UtcNow;
			var data = new Data {
				PermalinkFormat = (string)root.Attribute("permalink"),
				Form = root.Element("Form")
			};
			var version = root.Element("Version");
			data.Version = new WebServiceVersion { CodeVersion = (string)version.Attribute("code"), CodeTimestamp = (string)version.Attribute("codeTimestamp"), ConfigTimestamp = (string)version.Attribute("configTimestamp") };
			foreach (var e in root.Element("Currencies").Elements()) {
				data.Currencies.Add(new Currency { ID = (string)e.Attribute("id"), DisplayName = (string)e.Attribute("name"), Symbol = (string)e.Attribute("symbol") });
				data.PerUSD[(string)e.Attribute("id")] = (decimal)e.Attribute("perUSD");
			}
			foreach (var e in root.Element("Countries").Elements()) {
				data.Countries.Add(new Country { ID = (string)e.Attribute("id"), DisplayName = (string)e.Attribute("name") });
				data.CountryCodes[(string)e.Attribute("code")] = (string)e.Attribute("id");
				data.CountryCodes[(string)e.Attribute("id")] = (string)e.Attribute("id");
				data.CountryCurrencies[(string)e.Attribute("id")] = (string)e.Attribute("currency");
			}
			foreach (var e in root.Element("Locations").Elements())
				data.Places.Add(new Place { Name = (string)e.Attribute("name"), Country = (string)e.Attribute("country"), Latitude = (double)e.Attribute("lat"), Longitude = (double)e.Attribute("lon") });
			foreach (var e in root.Element("Industries").Elements())
				data.Industries.Add(new Industry { ID = (string)e.Attribute("id"), DisplayName = (string)e.Attribute("name") });
			foreach (var e in root.Element("JobTypes").Elements())
				data.JobTypes.Add(new JobType { ID = (string)e.Attribute("id"), Text = (string)e.Attribute("name") });
			foreach (var e in root.Element("SalaryFrequencies").Elements()) {
				data.SalaryFrequencies.Add(new SalaryFrequency { ID = (string)e.Attribute("id"), DisplayName = (string)e.Attribute("name") });
				data.PerYear[(string)e.Attribute("id")] = (decimal)e.Attribute("perYear");
			}
			foreach (var e in root.Element("SalaryBands").Elements())
				data.SalaryBands.Add(LoadBands(e));
			foreach (var e in root.Element("ValueLists").Elements()) {
				var items = new ValueListItemCollection();
				items.AddRange(e.Elements().Select(i => new ValueListItem { Value = (string)i.Attribute("value"), Description = (string)i.Attribute("text") }));
				data.ValueLists.Add(new ValueList { Name = (string)e.Attribute("name"), Items = items });
			}
			data.DefaultSearch = data.LoadSearch(root.Element("DefaultSearch"), new JobSearch());
			foreach (var e in root.Element("Jobs").Elements())
				data.Jobs.Add(data.LoadJob(e, now));
			foreach (var e in root.Element("Candidates").Elements())
				data.Candidates.Add(data.LoadCandidate(e, now));
			return data;
		}

		public Place FindPlace(string name, string country) {
			if (string.IsNullOrWhiteSpace(name))
				return null;
			name = name.Trim();
			var places = Places.Where(p => country == null || p.Country.Equals(country, StringComparison.OrdinalIgnoreCase)).ToList();
			return places.FirstOrDefault(p => p.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
				?? places.FirstOrDefault(p => p.Name.StartsWith(name, StringComparison.OrdinalIgnoreCase))
				?? places.FirstOrDefault(p => name.StartsWith(p.Name + ",", StringComparison.OrdinalIgnoreCase));
		}

		public static Location ToLocation(Place place) {
			return new Location { Text = place.Name, Country = place.Country, Latitude = place.Latitude, Longitude = place.Longitude };
		}

		static SalaryBands LoadBands(XElement e) {
			var country = (string)e.Attribute("country");
			var frequency = (string)e.Attribute("frequency");
			var steps = ((string)e.Attribute("steps")).Split(' ').Select(s => decimal.Parse(s, CultureInfo.InvariantCulture)).ToList();
			var ranges = new SalaryRangeCollection();
			for (int i = 0; i <= steps.Count; i++) {
				ranges.Add(new SalaryRange {
					ID = string.Format("{0}-{1}-{2:00}", country, frequency, i),
					Lower = i == 0 ? (decimal?)null : steps[i - 1],
					Upper = i == steps.Count ? (decimal?)null : steps[i]
				});
			}
			return new SalaryBands {
				Meta = new SalaryBandsMeta { Country = country, Currency = (string)e.Attribute("currency"), Frequency = frequency },
				Ranges = ranges
			};
		}

		static IDCollection Ids(XElement e, string attribute) {
			var s = (string)e.Attribute(attribute);
			return s == null ? null : new IDCollection(s.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries));
		}

		T LoadSearch<T>(XElement e, T search) where T : JobSearch {
			search.Role = (string)e.Attribute("role");
			search.Skills = (string)e.Attribute("skills");
			search.JobTypes = Ids(e, "jobTypes");
			search.Industries = Ids(e, "industries");
			var country = (string)e.Attribute("country");
			var place = FindPlace((string)e.Attribute("location"), country);
			search.Locations = new LocationCollection();
			search.Locations.Add(place != null ? ToLocation(place) : new Location { Country = country });
			search.MaxDistance = (double?)e.Attribute("maxDistance");
			search.MaxAge = (int?)e.Attribute("maxAge");
			search.SortOrder = (string)e.Attribute("sortOrder");
			search.PageSize = (int?)e.Attribute("pageSize");
			search.Page = 1;
			return search;
		}

		JobRecord LoadJob(XElement e, DateTime now) {
			var place = Places.First(p => p.Name == (string)e.Attribute("location"));
			var record = new JobRecord {
				Skills = (string)e.Element("Skills"),
				Place = place,
				SalaryFrom = (decimal?)e.Attribute("salaryFrom"),
				SalaryTo = (decimal?)e.Attribute("salaryTo"),
				Currency = (string)e.Attribute("currency"),
				Frequency = (string)e.Attribute("frequency")
			};
			var id = (string)e.Attribute("id");
			var recruiter = (string)e.Attribute("recruiter");
			record.Job = new Job {
				PermanentID = id,
				Title = (string)e.Element("Title"),
				Position = (string)e.Element("Title"),
				Description = (string)e.Element("Description"),
				DatePosted = now.AddDays(-(double)e.Attribute("age")).AddMinutes(-Jobs.Count),
				JobType = (string)e.Attribute("type"),
				Industries = Ids(e, "industries"),
				AdvertisedLocation = new AdvertisedLocation { Entity = new GeoEntity { Name = place.Name } },
				Salary = SalaryText(record),
				Start = (string)e.Attribute("start"),
				Duration = (string)e.Attribute("duration"),
				Agency = new Agency { Name = recruiter },
				RecruiterName = recruiter,
				AdvertiserName = (string)e.Attribute("advertiser"),
				AdvertiserReference = (string)e.Attribute("ref"),
				ContactName = (string)e.Attribute("contact"),
				Email = (string)e.Attribute("email"),
				Telephone = (string)e.Attribute("telephone"),
				Permalink = new Uri(string.Format(PermalinkFormat, id))
			};
			return record;
		}

		string SalaryText(JobRecord record) {
			if (record.SalaryFrom == null && record.SalaryTo == null)
				return null;
			var symbol = Currencies.First(c => c.ID == record.Currency).Symbol;
			var frequency = SalaryFrequencies.First(f => f.ID == record.Frequency).DisplayName;
			Func<decimal?, string> amount = v => symbol + v.Value.ToString("#,0.##", CultureInfo.InvariantCulture);
			if (record.SalaryFrom == null || record.SalaryTo == null || record.SalaryFrom == record.SalaryTo)
				return amount(record.SalaryFrom ?? record.SalaryTo) + " " + frequency;
			return amount(record.SalaryFrom) + " - " + amount(record.SalaryTo) + " " + frequency;
		}

		CandidateRecord LoadCandidate(XElement e, DateTime now) {
			var candidate = new CandidateRecord {
				Password = (string)e.Attribute("password"),
				Basket = Ids(e, "basket") ?? new IDCollection()
			};
			foreach (var a in e.Attributes().Where(a => a.Name != "password" && a.Name != "basket"))
				candidate.Details[a.Name.LocalName] = a.Value;
			foreach (var s in e.Elements("SavedSearch")) {
				var search = LoadSearch(s, new SavedJobSearch { ID = (string)s.Attribute("id"), Name = (string)s.Attribute("name") });
				candidate.Searches.Add(search);
				if ((bool?)s.Attribute("push") == true)
					candidate.Alerts.Add(new SavedJobSearchPushNotifyConfiguration { SavedSearchID = search.ID, Frequency = TimeSpan.FromHours((double)s.Attribute("pushHours")) });
				if ((bool?)s.Attribute("email") == true)
					candidate.Alerts.Add(new SavedJobSearchEmailAlertConfiguration { SavedSearchID = search.ID, Frequency = TimeSpan.FromHours((double)s.Attribute("emailHours")), MaxNoOfJobs = (int)s.Attribute("emailMaxJobs") });
			}
			foreach (var m in e.Elements("Message")) {
				var created = now.AddDays(-(double)m.Attribute("age")).AddMinutes(-5);
				var savedSearch = (string)m.Attribute("savedSearch");
				var message = savedSearch != null ? new SavedSearchMessage { SavedSearchID = savedSearch } : new Message();
				message.ID = (string)m.Attribute("id");
				message.Text = (string)m.Attribute("subject");
				message.CreatedUTC = created;
				message.ReadUTC = (bool?)m.Attribute("read") == true ? created.AddHours(1) : (DateTime?)null;
				candidate.Messages.Add(message);
			}
			return candidate;
		}
	}
}
