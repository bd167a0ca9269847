/*
 * Data contracts in the API namespace for the signed-in candidate, messages, saved-search alert
 * messages, their list, and a push registration.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoTo.API {
	[DataContract(Namespace = APITypes.Namespace)]
	public class Candidate {
		[DataMember]
		public string DisplayName { get; set; }
		[DataMember]
		public string EmailAddress { get; set; }
	}

	[DataContract(Namespace = APITypes.Namespace)]
	[KnownType(typeof(SavedSearchMessage))]
	public class Message {
		[DataMember]
		public string ID { get; set; }
		[DataMember]
		public string Text { get; set; }
		[DataMember]
		public DateTime CreatedUTC { get; set; }
		/// <summary>
		/// Null when no read time is set.
		/// </summary>
		[DataMember]
		public DateTime? ReadUTC { get; set; }
	}

	/// <summary>An alert: new jobs for a saved search.</summary>
	[DataContract(Namespace = APITypes.Namespace)]
	public class SavedSearchMessage : Message {
		[DataMember]
		public string SavedSearchID { get; set; }
	}

	[CollectionDataContract(Namespace = APITypes.Namespace)]
	public class MessageCollection : List<Message> {
		public MessageCollection() {
		}

		/// <summary>
		/// Copies the given messages into a new list.
		/// </summary>
		public MessageCollection(IEnumerable<Message> messages) : base(messages) {
		}
	}

	[DataContract(Namespace = APITypes.Namespace)]
	public class AndroidGCMRegistration {
		[DataMember]
		public string ApplicationName { get; set; }
		[DataMember]
		public string RegistrationID { get; set; }
	}
}
