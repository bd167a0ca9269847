/*
 * Helpers for reading server replies. They pull the request ID from the header Wire names, and
 * they turn the body into an object without letting the caller see an exception: failures come
 * back inside a DeserializationResult. ObjectValidationErrors holds object-wide and per-member
 * error messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using LanvoTo.API;

namespace LanvoTo.Shared.API {
	public static class HttpResponseMessageExtensions {
		/// <summary>The server's ID for the request (header Wire.RequestIDHeader), or null.</summary>
		public static string GetRequestID(this HttpResponseMessage response) {
			IEnumerable<string> values;
			// Returns null for a null response or a missing header. If the header has several
			// values, only the first is used.
			if (response != null && response.Headers.TryGetValues(Wire.RequestIDHeader, out values))
				return values.FirstOrDefault();
			return null;
		}

		/// <summary>Reads the response's body as the DataContract XML of a T.</summary>
		public static async Task<DeserializationResult<T>> DeserializeAs<T>(this HttpResponseMessage response) {
			// Failures in reading the body or in parsing the XML are both caught, as is a null
			// response. The caller checks Success instead of catching.
			try {
				var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
				return new DeserializationResult<T>(APITypes.FromString<T>(body, false));
			} catch (Exception ex) {
				return new DeserializationResult<T>(ex);
			}
		}
	}

	public class DeserializationResult<T> {
		public bool Success { get; private set; }
		public T Result { get; private set; }
		public Exception Exception { get; private set; }

		public DeserializationResult(T result) {
			Success = true;
			Result = result;
		}

		/// <summary>
		/// Success stays false and Result keeps its default value.
		/// </summary>
		public DeserializationResult(Exception exception) {
			Exception = exception;
		}
	}

	[DataContract(Namespace = APITypes.Namespace)]
	public class ObjectValidationErrors {
		[DataMember]
		public List<string> Errors { get; set; }
		[DataMember]
		public Dictionary<string, string> MemberErrors { get; set; }
	}
}
