using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace LanvoTo.Tests.Harness {
	// Runs the app in the phone console as a program and types commands into it, one at a time.
	public class Phone : IDisposable {
		readonly Process _console;
		readonly bool _ownsDataDir;

		/// <summary>
		/// Only a folder made here is deleted on Dispose. A folder passed in stays with the caller,
		/// who may reuse it across phones.
		/// </summary>
		public Phone(string serverUrl, params string[] args) : this(serverUrl, NewDataDir(), args) {
			_ownsDataDir = true;
		}

		public Phone(string serverUrl, string dataDir, params string[] args) {
			DataDir = dataDir;
			var psi = new ProcessStartInfo("dotnet") {
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				UseShellExecute = false,
			};
			psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "PhoneConsole.dll"));
			foreach (var a in args)
				psi.ArgumentList.Add(a);
			psi.Environment["LANVOTO_API_URL"] = serverUrl;
			psi.Environment["LANVOTO_DATA_DIR"] = dataDir;
			_console = Process.Start(psi);
			// Stderr is read and discarded so the console cannot block on a full error pipe.
			_console.ErrorDataReceived += (s, e) => { };
			_console.BeginErrorReadLine();
			// The start-up output is consumed up to the first prompt, so each later Do returns
			// only its own command's output.
			Screen = ReadResult();
		}

		public string DataDir { get; private set; }

		/// <summary>What the console printed for the last command (the start-up for the first).</summary>
		public string Screen { get; private set; }

		/// <summary>A new data folder, as a run of lastRunVersion of the app left it (by default the app's own version: no change-log prompt).</summary>
		public static string NewDataDir(string lastRunVersion = null) {
			var dir = Path.Combine(Path.GetTempPath(), "lanvoto-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(dir, "shared_prefs"));
			// By default the app's own app_version is stored, so the app sees no version change
			// and shows no change-log prompt.
			lastRunVersion = lastRunVersion ?? XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "values", "strings.xml")).Root
				.Elements("string").First(e => (string)e.Attribute("name") == "app_version").Value;
			new XElement("map", new XElement("string", new XAttribute("name", "lastrunversion"), lastRunVersion))
				.Save(Path.Combine(dir, "shared_prefs", "LanvoTo.ClientSettings.Local.xml"));
			return dir;
		}

		public string Do(string command) {
			_console.StandardInput.WriteLine(command);
			_console.StandardInput.Flush();
			return Screen = ReadResult();
		}

		public string Show() {
			return Do("show");
		}

		/// <summary>Signs in the job server's candidate on the Candidate screen.</summary>
		public void SignIn() {
			Do("tap \"My profile\"");
			Do("type txtEmail jane.doe@example.com");
			Do("type txtPassword Passw0rd!");
			Do("tap btnLogin");
		}

		string ReadResult() {
			var sb = new StringBuilder();
			var read = Task.Run(() => {
				string line;
				while ((line = _console.StandardOutput.ReadLine()) != null) {
					// A line holding only ">" is the prompt that ends each answer and is not
					// returned. ReadLine gives null once the console exits.
					if (line.TrimEnd() == ">")
						break;
					sb.AppendLine(line);
				}
			});
			// A hung console fails the test after 60 s, with what it printed so far.
			if (!read.Wait(TimeSpan.FromSeconds(60)))
				throw new TimeoutException("the console did not answer; so far:\n" + sb);
			return sb.ToString();
		}

		public void Dispose() {
			try {
				// The console is asked to quit first and killed only if it is still running after
				// 5 s. Errors are ignored since it may have exited already.
				_console.StandardInput.WriteLine("quit");
				_console.StandardInput.Close();
				if (!_console.WaitForExit(5000))
					_console.Kill(true);
			} catch (Exception) {
			}
			_console.Dispose();
			if (_ownsDataDir) {
				try {
					// A folder that cannot be deleted is left in the temp folder rather than
					// failing the test.
					Directory.Delete(DataDir, true);
				} catch (IOException) {
				}
			}
		}
	}
}
