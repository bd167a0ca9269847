using System;
using System.Net.Http;

namespace LanvoTo.API {
	/// <summary>A call to the server that could not be made or answered (network failure, timeout, unreadable reply).</summary>
	public class APIRequestException : Exception {
		public HttpRequestMessage Request { get; private set; }

		public APIRequestException(HttpRequestMessage request, string message) : base(message) {
			Request = request;
		}

		public APIRequestException(HttpRequestMessage request, string message, Exception innerException) : base(message, innerException) {
			Request = request;
		}
	}

	/// <summary>The server answered a call with an error.</summary>
	public class APIRequestFailedException : APIRequestException {
		public APIRequestFailedException(HttpRequestMessage request, string message) : base(request, message) {
		}
	}

	/// <summary>The call needs a signed-in candidate, and the server has none for this client.</summary>
	public class CandidateSignInRequiredException : APIRequestFailedException {
		public CandidateSignInRequiredException(HttpRequestMessage request, string message)
			: base(request, message) {
		}
	}
}
