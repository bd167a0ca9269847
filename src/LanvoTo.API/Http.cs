using System;
using System.Net;
using System.Net.Http;

namespace LanvoTo.API {
	/// <summary>How the client's HTTP pipeline is set up.</summary>
	public class WebRequestParameters {
		public bool EnableCompression { get; set; }
		public TimeSpan Timeout { get; set; }

		public WebRequestParameters() {
			Timeout = TimeSpan.FromSeconds(30);
		}
	}

	/// <summary>Creates the HttpClient that every call of a Client goes through; derive to put handlers in the pipeline.</summary>
	public class DefaultHttpClientFactory {
		public virtual HttpClient CreateClient(WebRequestParameters parameters) {
			var client = new HttpClient(CreateMessageHandler(parameters), true);
			client.Timeout = parameters.Timeout;
			return client;
		}

		protected virtual HttpMessageHandler CreateMessageHandler(WebRequestParameters parameters) {
			return new ClientMessageHandler(parameters.EnableCompression);
		}
	}

	/// <summary>The innermost handler: sends the request over the network.</summary>
	public class ClientMessageHandler : HttpClientHandler {
		public ClientMessageHandler(bool enableCompression = false) {
			if (enableCompression)
				AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
		}
	}

	/// <summary>Told of each request that a Client sends, of its response, and of error replies.</summary>
	public interface IHttpRequestLog {
		void LogRequest(HttpRequestMessage request);
		void LogResponse(HttpResponseMessage response);
		void LogException(APIRequestFailedException exception);
	}
}
