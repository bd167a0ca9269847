/*
 * Data-contract types for a job as the server returns it, with its agency, location and tracking
 * details. WebInteropObject and its two subclasses carry what the server finds for a web link: a
 * job, or an application form, plus the link's tracking info. Job.DeletedJob is a single shared
 * marker object that stands in for a job that can no longer be loaded.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoTo.API {
	[DataContract(Namespace = APITypes.Namespace)]
	public class Job {
		/// <summary>Stands for a job that the server no longer has.</summary>
		public static readonly Job DeletedJob = new Job { Title = "Job no longer available", Position = "Job no longer available" };

		[DataMember]
		public string PermanentID { get; set; }
		[DataMember]
		public string Title { get; set; }
		[DataMember]
		public string Position { get; set; }
		[DataMember]
		public string Description { get; set; }
		[DataMember]
		public DateTime? DatePosted { get; set; }
		[DataMember]
		public string JobType { get; set; }
		[DataMember]
		public IDCollection Industries { get; set; }
		[DataMember]
		public AdvertisedLocation AdvertisedLocation { get; set; }
		[DataMember]
		public string Salary { get; set; }
		[DataMember]
		public string Start { get; set; }
		[DataMember]
		public string Duration { get; set; }
		[DataMember]
		public Agency Agency { get; set; }
		[DataMember]
		public string RecruiterName { get; set; }
		[DataMember]
		public string AdvertiserName { get; set; }
		[DataMember]
		public string AdvertiserReference { get; set; }
		[DataMember]
		public string ContactName { get; set; }
		[DataMember]
		public string Email { get; set; }
		[DataMember]
		public string Telephone { get; set; }
		[DataMember]
		public Uri Permalink { get; set; }

		/// <summary>
		/// Compares by reference, so only the DeletedJob instance itself counts as deleted. A Job
		/// read from XML with the same Title and Position still returns false.
		/// </summary>
		public bool IsDeleted() {
			return object.ReferenceEquals(this, DeletedJob);
		}
	}

	[CollectionDataContract(Namespace = APITypes.Namespace)]
	public class JobCollection : List<Job> {
		public JobCollection() {
		}

		public JobCollection(IEnumerable<Job> jobs) : base(jobs) {
		}
	}

	[DataContract(Namespace = APITypes.Namespace)]
	public class Agency {
		[DataMember]
		public string Name { get; set; }
	}

	[DataContract(Namespace = APITypes.Namespace)]
	public class AdvertisedLocation {
		[DataMember]
		public GeoEntity Entity { get; set; }
	}

	[DataContract(Namespace = APITypes.Namespace)]
	public class GeoEntity {
		[DataMember]
		public string Name { get; set; }
	}

	[DataContract(Namespace = APITypes.Namespace)]
	public class TrackingInfo {
		[DataMember]
		public string Source { get; set; }
	}

	/// <summary>
	/// The KnownType attributes let the DataContractSerializer read a WebInteropJob or a
	/// WebInteropJobApplicationForm wherever the declared type is this abstract base. Per Wire,
	/// Success is false when the link names nothing.
	/// </summary>
	[DataContract(Namespace = APITypes.Namespace)]
	[KnownType(typeof(WebInteropJob))]
	[KnownType(typeof(WebInteropJobApplicationForm))]
	public abstract class WebInteropObject {
		[DataMember]
		public bool Success { get; set; }
		[DataMember]
		public TrackingInfo TrackingInfo { get; set; }
	}

	[DataContract(Namespace = APITypes.Namespace)]
	public class WebInteropJob : WebInteropObject {
		[DataMember]
		public Job Job { get; set; }
	}

	[DataContract(Namespace = APITypes.Namespace)]
	public class WebInteropJobApplicationForm : WebInteropObject {
		[DataMember]
		public JobApplicationForm Form { get; set; }
	}
}
