/*
 * Search criteria and results exchanged with JobSearch/Search. A SavedJobSearch is a JobSearch
 * that also has a server-side ID and a name. Because of the KnownType attribute, it can travel
 * wherever a JobSearch is declared and keep its type. Clone builds an independent search object of
 * the same kind, so it can be edited before a new call. Alert configurations are an abstract base
 * with email and push variants, sent as one mixed collection.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoTo.API {
	[DataContract(Namespace = APITypes.Namespace)]
	[KnownType(typeof(SavedJobSearch))]
	public class JobSearch {
		[DataMember]
		public string Role { get; set; }
		[DataMember]
		public string Skills { get; set; }
		[DataMember]
		public IDCollection JobTypes { get; set; }
		[DataMember]
		public IDCollection Industries { get; set; }
		[DataMember]
		public LocationCollection Locations { get; set; }
		[DataMember]
		public SalaryFilter Salaries { get; set; }
		[DataMember]
		public bool ExcludeUnknownSalaries { get; set; }
		[DataMember]
		public int? MaxAge { get; set; }
		[DataMember]
		public double? MaxDistance { get; set; }
		[DataMember]
		public string SortOrder { get; set; }
		/// <summary>
		/// Per Wire, pages are 1-based and 0 is treated as 1. For example, Page 0 or 1 with
		/// PageSize 20 asks for matches 1 to 20, and Page 3 asks for 41 to 60.
		/// </summary>
		[DataMember]
		public int Page { get; set; }
		/// <summary>
		/// Null asks the server for every matching job on one page.
		/// </summary>
		[DataMember]
		public int? PageSize { get; set; }
		[DataMember]
		public bool JobIDsOnly { get; set; }

		/// <summary>A copy of the search, of its own kind: a SavedJobSearch stays one, with its ID and Name.</summary>
		public JobSearch Clone() {
			// The runtime type decides what gets built. A SavedJobSearch with ID "7" and Name
			// "Work" yields a new SavedJobSearch with the same ID and Name. Any other instance
			// yields a plain JobSearch.
			var saved = this as SavedJobSearch;
			var copy = saved != null ? new SavedJobSearch { ID = saved.ID, Name = saved.Name } : new JobSearch();
			copy.Role = Role;
			copy.Skills = Skills;
			// Members holding reference types go through APITypes.CloneAPIObject rather than being
			// assigned. Strings and nullable value types are immutable, so the lines after this
			// assign them directly.
			copy.JobTypes = APITypes.CloneAPIObject(JobTypes);
			copy.Industries = APITypes.CloneAPIObject(Industries);
			copy.Locations = APITypes.CloneAPIObject(Locations);
			copy.Salaries = APITypes.CloneAPIObject(Salaries);
			copy.ExcludeUnknownSalaries = ExcludeUnknownSalaries;
			copy.MaxAge = MaxAge;
			copy.MaxDistance = MaxDistance;
			copy.SortOrder = SortOrder;
			copy.Page = Page;
			copy.PageSize = PageSize;
			copy.JobIDsOnly = JobIDsOnly;
			return copy;
		}
	}

	[DataContract(Namespace = APITypes.Namespace)]
	public class SavedJobSearch : JobSearch {
		[DataMember]
		public string ID { get; set; }
		[DataMember]
		public string Name { get; set; }
	}

	[CollectionDataContract(Namespace = APITypes.Namespace)]
	public class SavedJobSearchCollection : List<SavedJobSearch> {
		public SavedJobSearchCollection() {
		}

		public SavedJobSearchCollection(IEnumerable<SavedJobSearch> searches) : base(searches) {
		}
	}

	[DataContract(Namespace = APITypes.Namespace)]
	public class JobSearchResults {
		/// <summary>The number of jobs that match the search, over all pages.</summary>
		[DataMember]
		public int JobCount { get; set; }
		/// <summary>The IDs of the jobs on the requested page.</summary>
		[DataMember]
		public IDCollection JobIDs { get; set; }
		/// <summary>
		/// The Search reply leaves this null. To load the jobs themselves, pass JobIDs to
		/// JobService.GetJobs.
		/// </summary>
		[DataMember]
		public JobCollection Jobs { get; set; }
	}

	[DataContract(Namespace = APITypes.Namespace)]
	public class SalaryFilter {
		[DataMember]
		public string Country { get; set; }
		[DataMember]
		public string Currency { get; set; }
		[DataMember]
		public string Frequency { get; set; }
		[DataMember]
		public decimal? Lower { get; set; }
		[DataMember]
		public decimal? Upper { get; set; }
		[DataMember]
		public IDCollection RangeIDs { get; set; }
	}

	[DataContract(Namespace = APITypes.Namespace)]
	public class Location {
		[DataMember]
		public string Text { get; set; }
		[DataMember]
		public string Country { get; set; }
		[DataMember]
		public double? Latitude { get; set; }
		[DataMember]
		public double? Longitude { get; set; }
	}

	[CollectionDataContract(Namespace = APITypes.Namespace)]
	public class LocationCollection : List<Location> {
		public LocationCollection() {
		}

		public LocationCollection(IEnumerable<Location> locations) : base(locations) {
		}
	}

	[DataContract(Namespace = APITypes.Namespace)]
	public class GeoLocation {
		[DataMember]
		public Location Location { get; set; }
	}

	/// <summary>
	/// The KnownType attributes let a SavedJobSearchAlertConfigurationCollection hold and
	/// round-trip both email and push entries under this abstract element type.
	/// </summary>
	[DataContract(Namespace = APITypes.Namespace)]
	[KnownType(typeof(SavedJobSearchEmailAlertConfiguration))]
	[KnownType(typeof(SavedJobSearchPushNotifyConfiguration))]
	public abstract class SavedJobSearchAlertConfiguration {
		/// <summary>
		/// Links the alert to a SavedJobSearch.ID. SetSavedSearchAlerts replaces all alerts of each
		/// search named here.
		/// </summary>
		[DataMember]
		public string SavedSearchID { get; set; }
		[DataMember]
		public TimeSpan? Frequency { get; set; }
	}

	[DataContract(Namespace = APITypes.Namespace)]
	public class SavedJobSearchEmailAlertConfiguration : SavedJobSearchAlertConfiguration {
		[DataMember]
		public int MaxNoOfJobs { get; set; }
		[DataMember]
		public bool PlainTextFormat { get; set; }
		[DataMember]
		public string AlternateEmailAddress { get; set; }
	}

	[DataContract(Namespace = APITypes.Namespace)]
	public class SavedJobSearchPushNotifyConfiguration : SavedJobSearchAlertConfiguration {
	}

	[CollectionDataContract(Namespace = APITypes.Namespace)]
	public class SavedJobSearchAlertConfigurationCollection : List<SavedJobSearchAlertConfiguration> {
		public SavedJobSearchAlertConfigurationCollection() {
		}

		public SavedJobSearchAlertConfigurationCollection(IEnumerable<SavedJobSearchAlertConfiguration> alerts) : base(alerts) {
		}
	}
}
