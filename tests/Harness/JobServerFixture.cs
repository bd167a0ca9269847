/*
 * Runs JobServer.dll as a child dotnet process on a loopback port, and disposing the fixture kills
 * its process tree. The constructor blocks until the server's first line says it is listening and
 * throws otherwise.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace LanvoTo.Tests.Harness {
	// Starts the job server on a free loopback port for a test class, and stops it afterwards.
	public class JobServerFixture : IDisposable {
		readonly Process _server;

		public JobServerFixture() : this(FreePort()) {
		}

		JobServerFixture(int port) {
			Port = port;
			_server = Process.Start(new ProcessStartInfo("dotnet") {
				ArgumentList = { Path.Combine(AppContext.BaseDirectory, "JobServer.dll"), "--port", Port.ToString() },
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				UseShellExecute = false,
			});
			var line = _server.StandardOutput.ReadLine();
			if (line == null || !line.StartsWith("JobServer listening"))
				throw new InvalidOperationException("the job server did not start: " + line + _server.StandardError.ReadToEnd());
			// Later output is drained in the background so the server cannot stall on a full pipe.
			System.Threading.Tasks.Task.Run(() => _server.StandardOutput.ReadToEnd());
		}

		public static JobServerFixture OnPort(int port) {
			return new JobServerFixture(port);
		}

		public int Port { get; private set; }

		public string BaseUrl {
			get { return "http://127.0.0.1:" + Port + "/"; }
		}

		public static int FreePort() {
			// Port 0 lets the system choose a free port, which is read back and released for the
			// server to take.
			var l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			var port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		public void Dispose() {
			try {
				_server.Kill(true);
			} catch (InvalidOperationException) {
			}
			_server.Dispose();
		}
	}
}
