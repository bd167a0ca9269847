// Stand-in for the job board's web API host: serves LanvoTo.API's calls (see Wire) over HTTP on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using LanvoTo.API;

namespace JobServer {
	public class ApiException : Exception {
		public ApiException(Wire.ErrorKind kind, string message) : base(message) {
			Kind = kind;
		}

		public Wire.ErrorKind Kind { get; private set; }
	}

	public class Call {
		public IDictionary<string, XElement> Args;
		public string Token;

		public T Arg<T>(string name) {
			return Wire.GetArg<T>(Args, name);
		}
	}

	public static class Program {
		static readonly object _lock = new object();
		static Dictionary<string, Func<Call, object>> _routes;

		public static int Main(string[] args) {
			int port = 5080;
			var setting = Environment.GetEnvironmentVariable("JOBSERVER_PORT");
			for (int i = 0; i < args.Length - 1; i++) {
				if (args[i] == "--port")
					setting = args[i + 1];
			}
			if (!string.IsNullOrEmpty(setting) && !int.TryParse(setting, out port)) {
				Console.Error.WriteLine("Invalid port: {0}", setting);
				return 2;
			}

			var data = Data.Load(Path.Combine(AppContext.BaseDirectory, "jobs.xml"));
			var board = new JobBoard(data);
			var desk = new CandidateDesk(data, board);
			_routes = new Dictionary<string, Func<Call, object>>(StringComparer.OrdinalIgnoreCase);
			board.AddRoutes(_routes);
			desk.AddRoutes(_routes);

			var listener = new HttpListener();
			listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
			try {
				listener.Start();
			} catch (HttpListenerException ex) {
				Console.Error.WriteLine("Cannot listen on port {0}: {1}", port, ex.Message);
				return 1;
			}
			Console.WriteLine("JobServer listening on http://127.0.0.1:{0}/", port);
			while (true) {
				var context = listener.GetContext();
				ThreadPool.QueueUserWorkItem(_ => Handle(context));
			}
		}

		static void Handle(HttpListenerContext context) {
			var response = context.Response;
			int status = 200;
			string body;
			try {
				var path = context.Request.Url.AbsolutePath.Trim('/');
				Func<Call, object> route;
				if (context.Request.HttpMethod != "POST" || !_routes.TryGetValue(path, out route))
					throw new ApiException(Wire.ErrorKind.NotFound, "No such call: " + context.Request.HttpMethod + " /" + path);
				string text;
				using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
					text = reader.ReadToEnd();
				var call = new Call {
					Args = Wire.ReadArgs(text),
					Token = context.Request.Headers[Wire.TokenHeader]
				};
				lock (_lock)
					body = Wire.WriteResult(route(call));
			} catch (ApiException ex) {
				status = Wire.StatusCode(ex.Kind);
				body = Wire.WriteError(ex.Kind, ex.Message);
			} catch (Exception ex) when (ex is SerializationException || ex is XmlException || ex is FormatException) {
				status = Wire.StatusCode(Wire.ErrorKind.Invalid);
				body = Wire.WriteError(Wire.ErrorKind.Invalid, "Bad request: " + ex.Message);
			} catch (Exception ex) {
				Console.Error.WriteLine("{0} failed: {1}", context.Request.Url.AbsolutePath, ex);
				status = Wire.StatusCode(Wire.ErrorKind.Failed);
				body = Wire.WriteError(Wire.ErrorKind.Failed, ex.Message);
			}
			try {
				var bytes = Encoding.UTF8.GetBytes(body);
				response.StatusCode = status;
				response.ContentType = Wire.ContentType + "; charset=utf-8";
				response.Headers[Wire.RequestIDHeader] = Guid.NewGuid().ToString("N");
				response.ContentLength64 = bytes.Length;
				response.OutputStream.Write(bytes, 0, bytes.Length);
				response.Close();
			} catch (Exception) {
			}
		}
	}
}
