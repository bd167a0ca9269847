/*
 * Data contracts for the search's reference data (countries, currencies, industries, job types,
 * salary frequencies, salary bands and named value lists) plus the server version record. Each
 * item type has a matching list type that serializes as a collection in the API namespace. Client
 * keeps answers made of these types as XML in its repository, so their member names are part of
 * that stored form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace LanvoTo.API {
	[DataContract(Namespace = APITypes.Namespace)]
	public class Country {
		[DataMember]
		public string ID { get; set; }
		[DataMember]
		public string DisplayName { get; set; }
	}

	[CollectionDataContract(Namespace = APITypes.Namespace)]
	public class CountryCollection : List<Country> {
	}

	[DataContract(Namespace = APITypes.Namespace)]
	public class Currency {
		[DataMember]
		public string ID { get; set; }
		[DataMember]
		public string DisplayName { get; set; }
		[DataMember]
		public string Symbol { get; set; }
	}

	[CollectionDataContract(Namespace = APITypes.Namespace)]
	public class CurrencyCollection : List<Currency> {
	}

	[DataContract(Namespace = APITypes.Namespace)]
	public class Industry {
		[DataMember]
		public string ID { get; set; }
		[DataMember]
		public string DisplayName { get; set; }
	}

	[CollectionDataContract(Namespace = APITypes.Namespace)]
	public class IndustryCollection : List<Industry> {
	}

	[DataContract(Namespace = APITypes.Namespace)]
	public class JobType {
		[DataMember]
		public string ID { get; set; }
		[DataMember]
		public string Text { get; set; }
	}

	[CollectionDataContract(Namespace = APITypes.Namespace)]
	public class JobTypeCollection : List<JobType> {
	}

	[DataContract(Namespace = APITypes.Namespace)]
	public class SalaryFrequency {
		[DataMember]
		public string ID { get; set; }
		[DataMember]
		public string DisplayName { get; set; }
	}

	[CollectionDataContract(Namespace = APITypes.Namespace)]
	public class SalaryFrequencyCollection : List<SalaryFrequency> {
	}

	[DataContract(Namespace = APITypes.Namespace)]
	public class SalaryBandsMeta {
		[DataMember]
		public string Country { get; set; }
		[DataMember]
		public string Currency { get; set; }
		[DataMember]
		public string Frequency { get; set; }
	}

	[DataContract(Namespace = APITypes.Namespace)]
	public class SalaryRange {
		/// <summary>IDs sort (ordinally) in the order of the ranges.</summary>
		[DataMember]
		public string ID { get; set; }
		/// <summary>
		/// Both bounds are nullable, so a range may lack one bound or both.
		/// </summary>
		[DataMember]
		public decimal? Lower { get; set; }
		[DataMember]
		public decimal? Upper { get; set; }
	}

	[CollectionDataContract(Namespace = APITypes.Namespace)]
	public class SalaryRangeCollection : List<SalaryRange> {
	}

	[DataContract(Namespace = APITypes.Namespace)]
	public class SalaryBands {
		/// <summary>
		/// Meta holds the country, currency and frequency strings for this set of ranges.
		/// </summary>
		[DataMember]
		public SalaryBandsMeta Meta { get; set; }
		[DataMember]
		public SalaryRangeCollection Ranges { get; set; }
	}

	[CollectionDataContract(Namespace = APITypes.Namespace)]
	public class SalaryBandsCollection : List<SalaryBands> {
		public SalaryBandsCollection() {
		}

		/// <summary>
		/// Copies the given bands into a new list.
		/// </summary>
		public SalaryBandsCollection(IEnumerable<SalaryBands> bands) : base(bands) {
		}
	}

	[DataContract(Namespace = APITypes.Namespace)]
	public class ValueListItem {
		[DataMember]
		public string Value { get; set; }
		[DataMember]
		public string Description { get; set; }
	}

	[CollectionDataContract(Namespace = APITypes.Namespace)]
	public class ValueListItemCollection : List<ValueListItem> {
	}

	[DataContract(Namespace = APITypes.Namespace)]
	public class ValueList {
		[DataMember]
		public string Name { get; set; }
		[DataMember]
		public ValueListItemCollection Items { get; set; }
	}

	/// <summary>The search's value lists by name: MaxDistance, MaxAge, SortOrder.</summary>
	[CollectionDataContract(Namespace = APITypes.Namespace)]
	public class ValueListsIndex : List<ValueList> {
		/// <summary>
		/// Matches Name exactly and case-sensitively, and the first match wins. When nothing
		/// matches, list is set to null, and since it is a ref parameter the caller must assign it
		/// before the call.
		/// </summary>
		public bool TryGetValue(string name, ref ValueList list) {
			list = this.FirstOrDefault(l => l.Name == name);
			return list != null;
		}
	}

	[DataContract(Namespace = APITypes.Namespace)]
	public class WebServiceVersion {
		/// <summary>
		/// Client.CheckVersion compares all three strings; a change in any of them counts as a new
		/// server version, so kept answers are fetched again.
		/// </summary>
		[DataMember]
		public string CodeVersion { get; set; }
		[DataMember]
		public string CodeTimestamp { get; set; }
		[DataMember]
		public string ConfigTimestamp { get; set; }
	}
}
