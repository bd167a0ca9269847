/*
 * A list of string IDs that serializes with each item as an ID element.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoTo.API {
	[CollectionDataContract(Namespace = APITypes.Namespace, ItemName = "ID")]
	public class IDCollection : List<string> {
		public IDCollection() {
		}

		public IDCollection(IEnumerable<string> ids) : base(ids) {
		}
	}
}
