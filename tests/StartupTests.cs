using LanvoTo.Tests.Harness;
using Xunit;

namespace LanvoTo.Tests {
	// Job 1: the launcher loads the core data from the job server, then opens Search; Retry when that fails.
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

		[Fact]
		public void Splash_shows_the_failure_and_retries_once_the_server_is_up() {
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
