using System.IO;
using LanvoTo.Tests.Harness;
using Xunit;

namespace LanvoTo.Tests {
	// The launcher loads the core data from the job server (kept for the server's version), then opens Search; Retry when that fails.
	public class StartupTests : IClassFixture<JobServerFixture> {
		readonly JobServerFixture _server;

		public StartupTests(JobServerFixture server) {
			_server = server;
		}

		[Fact]
		public void Splash_loads_the_core_data_and_opens_search() {
			using (var phone = new Phone(_server.BaseUrl)) {
				Assert.Contains("(Search)", phone.Screen);
				Assert.Contains("spnCountry Spinner [selected: United Kingdom]", phone.Screen);
				Assert.Contains("\"Australia\"", phone.Screen);
			}
		}

		// The kept country list is edited in the store: it shows while the server's version is the latest checked one, and not once another is.
		[Fact]
		public void Core_data_kept_for_one_server_version_is_not_used_for_another() {
			var data = Phone.NewDataDir();
			// The first launch only fills the store.
			using (new Phone(_server.BaseUrl, data)) {
			}
			var db = Path.Combine(data, "Documents", "db.sqlite");
			using (var store = new SQLite.SQLiteConnection(db))
				store.Execute("UPDATE ObjectCache SET Data = replace(Data, 'Ireland', 'Atlantis')");
			using (var phone = new Phone(_server.BaseUrl, data))
				Assert.Contains("\"Atlantis\"", phone.Screen);
			using (var store = new SQLite.SQLiteConnection(db))
				store.Execute("UPDATE CheckedWebServiceVersion SET CodeVersion = 'old'");
			using (var phone = new Phone(_server.BaseUrl, data)) {
				Assert.Contains("\"Ireland\"", phone.Screen);
				Assert.DoesNotContain("Atlantis", phone.Screen);
			}
			Directory.Delete(data, true);
		}

		[Fact]
		public void Splash_shows_the_failure_and_retries_once_the_server_is_up() {
			// Nothing listens on this port until later, so the first load fails.
			var port = JobServerFixture.FreePort();
			using (var phone = new Phone("http://127.0.0.1:" + port + "/")) {
				Assert.Contains("(Splash)", phone.Screen);
				Assert.Contains("btnSplashRetry Button \"Retry\"", phone.Screen);
				using (JobServerFixture.OnPort(port)) {
					phone.Do("tap btnSplashRetry");
					Assert.Contains("(Search)", phone.Show());
				}
			}
		}
	}
}
