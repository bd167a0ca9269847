/*
 * Drives the app through the Phone harness against a job server from JobServerFixture, and asserts
 * on the text of the screen, prefs and notifications that the harness returns. Each test starts a
 * Phone with the server's base URL and, where needed, launch arguments that carry an intent. Tests
 * that change server-side saved-search alerts or messages start their own JobServerFixture. The
 * other tests use the fixture that xUnit shares across this class. Tests that need state across
 * restarts pass the same data directory to several Phone instances and delete it afterwards.
 */
using System;
using LanvoTo.Tests.Harness;
using Xunit;

namespace LanvoTo.Tests {
	// Links and launcher intents, preferences, the Disconnected screen, push notifications.
	public class LinksTests : IClassFixture<JobServerFixture> {
		/// <summary>
		/// Passed after "--intent" to give the launch a view action; the tests pair it with a
		/// "data=" link argument.
		/// </summary>
		const string View = "action=android.intent.action.VIEW";
		/// <summary>
		/// Starts the app through its splash component, as a launcher tap would; the tests follow
		/// it with "--intent" and an extra.
		/// </summary>
		const string Launcher = "--component=com.lanvoto.app.Activities.Splash";
		/// <summary>
		/// Passed as an extra holding a saved search serialised as XML; the launcher test expects
		/// it to run a search straight away.
		/// </summary>
		const string SavedSearch = "extra:SavedSearch=<SavedJobSearch xmlns=\"http://schemas.lanvoto.com/api/2014\"><Locations><Location><Country>GBR</Country><Text>London</Text></Location></Locations><Role>developer</Role><SortOrder>EXPLORER_DATE_DESC</SortOrder><ID>S1</ID><Name>C# jobs in London</Name></SavedJobSearch>";
		readonly JobServerFixture _server;

		/// <summary>
		/// xUnit builds one JobServerFixture for the whole class and passes it to every test
		/// instance, so the tests that use _server share one server.
		/// </summary>
		public LinksTests(JobServerFixture server) {
			_server = server;
		}

		// Links and launcher intents

		[Fact]
		public void Job_link_opens_the_job() {
			// The data URL carries the job id in its query; the app should open the job detail
			// screen for that id rather than the search screen.
			using (var phone = new Phone(_server.BaseUrl, new[] { "--intent", View, "data=https://www.lanvoto.example/JobLanding.aspx?jobid=J1001" })) {
				Assert.Contains("(JobDetail)", phone.Screen);
				Assert.Contains("job_txtPosition TextView \"Senior C# Developer\"", phone.Screen);
			}
		}

		[Fact]
		public void Apply_link_opens_the_jobs_form() {
			// Same link handling, but the apply path should end on the application form for that
			// job.
			using (var phone = new Phone(_server.BaseUrl, new[] { "--intent", View, "data=https://www.lanvoto.example/jobs/apply?jobid=J1003" })) {
				// Answers No to the dialog that comes up first, so that the Apply screen is the
				// one shown.
				phone.Do("tap No");
				var screen = phone.Show();
				Assert.Contains("(Apply)", screen);
				Assert.Contains("app__Apply_txtApplyingFor TextView \"Financial Analyst\"", screen);
			}
		}

		[Fact]
		public void Link_to_an_unknown_job_says_it_is_no_longer_available() {
			// The id J0000 is not in the server's jobs, so the link ends with a toast and no
			// activity at all.
			using (var phone = new Phone(_server.BaseUrl, new[] { "--intent", View, "data=https://www.lanvoto.example/EmailLink.aspx?jobid=J0000" })) {
				Assert.Contains("toast: Job is no longer available", phone.Screen);
				Assert.Contains("screen: (no activity)", phone.Screen);
			}
		}

		[Fact]
		public void Launcher_with_a_saved_search_runs_it() {
			// The launcher component with a saved-search extra skips the empty form and shows the
			// saved search's results.
			using (var phone = new Phone(_server.BaseUrl, new[] { Launcher, "--intent", SavedSearch })) {
				Assert.Contains("(Search)", phone.Screen);
				Assert.Contains("search_title TextView \"Results\"", phone.Screen);
				Assert.Contains("Senior C# Developer", phone.Screen);
			}
		}

		[Fact]
		public void Launcher_with_the_messages_action_opens_the_messages_tab() {
			// The Messages action lands on the second of the Candidate screen's three pages.
			using (var phone = new Phone(_server.BaseUrl, new[] { Launcher, "--intent", "extra:Action=Messages" })) {
				Assert.Contains("(Candidate)", phone.Screen);
				Assert.Contains("[page 2/3: Messages]", phone.Screen);
			}
		}

		// Preferences

		[Fact]
		public void Settings_show_the_change_log_the_licences_and_the_alerts() {
			// Each dialog opened from Settings is closed with OK before the next item is tapped,
			// because the next tap targets the preferences list beneath it.
			using (var phone = new Phone(_server.BaseUrl)) {
				phone.Do("tap Settings");
				Assert.Contains("(Preferences)", phone.Show());
				phone.Do("tap \"What's new (The changes in each version)\"");
				Assert.Contains("• Links to jobs and application forms open in the app.", phone.Show());
				phone.Do("tap OK");
				phone.Do("tap \"Open-source licences (The licences of the software this app uses)\"");
				Assert.Contains("PagerSlidingTabStrip", phone.Show());
				phone.Do("tap OK");
				phone.Do("tap \"Configure alerts (Switch push and e-mail alerts on or off for each saved search)\"");
				Assert.Contains("(Candidate)", phone.Show());
			}
		}

		[Fact]
		public void Alert_defaults_from_settings_fill_a_new_email_alert() {
			// Uses its own server so that the alert it turns off and on is not seen by tests that
			// share the class fixture.
			using (var server = new JobServerFixture())
			using (var phone = new Phone(server.BaseUrl)) {
				phone.Do("tap Settings");
				// Both defaults are set before signing in, so they are already stored when the new
				// e-mail alert is created.
				phone.Do("check \"Plain text e-mail alerts\" on");
				phone.Do("tap \"Send e-mail alerts to (Another address for new e-mail alerts (leave empty for your account address))\"");
				phone.Do("type edit alt@example.com");
				phone.Do("tap OK");
				phone.Do("back");
				phone.SignIn();
				phone.Do("tap \"Saved searches (2)\"");
				phone.Do("tap btnAlerts");
				// Switching e-mail alerts off and on again creates a new alert, which is the case
				// where the settings defaults should be filled in.
				phone.Do("tap \"Switch off e-mail alerts\"");
				phone.Do("tap btnAlerts");
				phone.Do("tap \"Switch on e-mail alerts\"");
				phone.Do("tap btnAlerts");
				phone.Do("tap \"E-mail alert settings...\"");
				var dialog = phone.Show();
				Assert.Contains("txtEmail EditText \"alt@example.com\"", dialog);
				Assert.Contains("chkPlainText CheckedTextView \"Plain text e-mail\" [checked]", dialog);
			}
		}

		[Fact]
		public void Search_prompts_once_for_the_change_log_after_a_version_change() {
			// The data directory is created with a stored app version of 2.0.0, so the first start
			// sees a version change; the change log it opens lists 2.1.0.
			var data = Phone.NewDataDir("2.0.0");
			try {
				// the first start after the update, signed out, finds the new version
				using (var phone = new Phone(_server.BaseUrl, data)) {
					Assert.Contains("LanvoTo has been updated. Would you like to see what has changed?", phone.Screen);
					phone.Do("tap \"Show me\"");
					Assert.Contains("Version 2.1.0", phone.Show());
				}
				// A second start on the same data directory must show no dialog, because the
				// version has been recorded as seen.
				using (var phone = new Phone(_server.BaseUrl, data))
					Assert.DoesNotContain("dialog:", phone.Screen);
			} finally {
				// Runs in finally so the data directory is removed even when an assertion fails.
				System.IO.Directory.Delete(data, true);
			}
		}

		// Disconnected

		[Fact]
		public void With_the_network_off_a_search_opens_disconnected_and_retry_returns() {
			// Turning the network off before the search tap routes the search to the Disconnected
			// screen instead of Search.
			using (var phone = new Phone(_server.BaseUrl)) {
				phone.Do("network off");
				phone.Do("tap ic_action_search");
				Assert.Contains("(Disconnected)", phone.Show());
				phone.Do("tap btnRetry");
				// Retry while still offline stays on Disconnected; only a retry with the network
				// back leads to Search.
				Assert.Contains("(Disconnected)", phone.Show());
				phone.Do("network on");
				phone.Do("tap btnRetry");
				Assert.Contains("(Search)", phone.Show());
			}
		}

		[Fact]
		public void After_a_retry_a_search_without_network_opens_disconnected_again() {
			// Checks that after one successful retry, a second search made offline is again sent
			// to Disconnected.
			using (var phone = new Phone(_server.BaseUrl)) {
				phone.Do("network off");
				phone.Do("tap ic_action_search");
				phone.Do("network on");
				phone.Do("tap btnRetry");
				phone.Do("network off");
				phone.Do("tap ic_action_search");
				Assert.Contains("(Disconnected)", phone.Show());
			}
		}

		[Fact]
		public void After_a_retry_a_basket_refresh_without_network_opens_disconnected_again() {
			// The same check through the basket: one job is added so the basket screen has a
			// refresh to run.
			using (var phone = new Phone(_server.BaseUrl)) {
				phone.Do("tap ic_action_search");
				phone.Do("pick list 0");
				phone.Do("check job_chkInBasket on");
				phone.Do("tap ic_action_basket");
				phone.Do("network off");
				phone.Do("tap navigation_refresh");
				phone.Do("network on");
				phone.Do("tap btnRetry");
				phone.Do("network off");
				phone.Do("tap navigation_refresh");
				Assert.Contains("(Disconnected)", phone.Show());
			}
		}

		[Fact]
		public void Retry_stays_while_the_server_does_not_answer() {
			// A free port is reserved so that a server can be started again later on that same
			// address.
			var port = JobServerFixture.FreePort();
			var server = JobServerFixture.OnPort(port);
			using (var phone = new Phone(server.BaseUrl)) {
				// The server is stopped while the phone keeps its URL, so after the network comes
				// back the retry still reaches no server.
				server.Dispose();
				phone.Do("network off");
				phone.Do("tap ic_action_search");
				phone.Do("network on");
				phone.Do("tap btnRetry");
				var screen = phone.Show();
				Assert.Contains("(Disconnected)", screen);
				Assert.Contains("txtStatus TextView \"Could not connect to the job server.\"", screen);
				// A new server on the same port makes the phone's URL answer again, and the next
				// retry leads to Search.
				using (JobServerFixture.OnPort(port)) {
					phone.Do("tap btnRetry");
					Assert.Contains("(Search)", phone.Show());
				}
			}
		}

		// Push

		[Fact]
		public void Start_registers_for_push_and_switching_push_off_removes_it() {
			using (var phone = new Phone(_server.BaseUrl)) {
				// Registration on start shows as a session id in the prefs: a P followed by
				// digits.
				Assert.Matches("pushNotifySessionID=P\\d+", phone.Do("prefs"));
				phone.Do("tap Settings");
				phone.Do("check \"Push notifications\" off");
				var prefs = phone.Do("prefs");
				// Switching push off stores the flag as false and removes the session id;
				// switching it on registers a new one.
				Assert.Contains("pref_push_enable=false", prefs);
				Assert.DoesNotContain("pushNotifySessionID", prefs);
				phone.Do("check \"Push notifications\" on");
				Assert.Matches("pushNotifySessionID=P\\d+", phone.Do("prefs"));
			}
		}

		[Fact]
		public void New_messages_push_posts_a_notification_that_opens_the_search() {
			// Uses the shared server; the push command returns the posted notification text.
			using (var phone = new Phone(_server.BaseUrl)) {
				phone.SignIn();
				Assert.Contains("notification: 1 C# jobs in London New jobs for C# jobs in London", phone.Do("push JSNotification=NewMessages"));
				// The notification carries three actions and the default system sound.
				Assert.Contains("[Mark read, Stop alerts, Delete] sound: content://settings/system/notification_sound", phone.Do("notifications"));
				phone.Do("notification 1");
				var screen = phone.Show();
				Assert.Contains("(Search)", screen);
				Assert.Contains("Senior C# Developer", screen);
				// Opening the notification also removes it from the list.
				Assert.DoesNotContain("notification:", phone.Do("notifications"));
			}
		}

		[Fact]
		public void A_push_for_several_searches_opens_the_messages_tab_of_the_running_app() {
			// Turning push on for the second saved search means both searches have new jobs. The
			// notification then gives a count of searches and opens the Messages tab with 2
			// unread.
			using (var server = new JobServerFixture())
			using (var phone = new Phone(server.BaseUrl)) {
				phone.SignIn();
				phone.Do("tap \"Saved searches (2)\"");
				phone.Do("tap 1");
				phone.Do("tap \"Switch on push alerts\"");
				Assert.Contains("2 saved searches have new jobs", phone.Do("push JSNotification=NewMessages"));
				phone.Do("notification 1");
				Assert.Contains("[page 2/3: Messages (2 unread)]", phone.Show());
			}
		}

		[Fact]
		public void Mark_read_leaves_nothing_new_to_notify_and_a_silent_sound_is_kept() {
			// The Silent choice must lead to a notification with no sound.
			using (var server = new JobServerFixture())
			using (var phone = new Phone(server.BaseUrl)) {
				phone.SignIn();
				phone.Do("tap Settings");
				phone.Do("tap \"Notification sound (The sound played when new jobs arrive)\"");
				phone.Do("tap Silent");
				phone.Do("back");
				phone.Do("push JSNotification=NewMessages");
				Assert.DoesNotContain("sound:", phone.Do("notifications"));
				// After "Mark read", a second push finds nothing unread, so no notification is
				// posted.
				phone.Do("notification 1 \"Mark read\"");
				Assert.DoesNotContain("notification:", phone.Do("push JSNotification=NewMessages"));
				Assert.DoesNotContain("notification:", phone.Do("notifications"));
			}
		}

		[Fact]
		public void Stop_alerts_switches_the_searchs_push_alert_off_and_deletes_its_message() {
			// "Stop alerts" leaves the search with 1 alert and 1 message; the pattern allows any
			// whitespace between the search name and its count.
			using (var server = new JobServerFixture())
			using (var phone = new Phone(server.BaseUrl)) {
				phone.SignIn();
				phone.Do("push JSNotification=NewMessages");
				phone.Do("notification 1 \"Stop alerts\"");
				phone.Do("tap \"Saved searches (2)\"");
				var screen = phone.Show();
				Assert.Matches("\"C# jobs in London\"\\s+lblAlertCount TextView \"1\"", screen);
				Assert.Contains("\"Messages (1)\"", screen);
			}
		}

		[Fact]
		public void Delete_removes_the_new_message() {
			// "Delete" takes the message count down to 1 but keeps both alerts, unlike "Stop
			// alerts".
			using (var server = new JobServerFixture())
			using (var phone = new Phone(server.BaseUrl)) {
				phone.SignIn();
				phone.Do("push JSNotification=NewMessages");
				phone.Do("notification 1 Delete");
				phone.Do("tap \"Saved searches (2)\"");
				var screen = phone.Show();
				Assert.Contains("\"Messages (1)\"", screen);
				Assert.Matches("\"C# jobs in London\"\\s+lblAlertCount TextView \"2\"", screen);
			}
		}

		// Quiet hours "from-to", which may pass midnight: notifications only inside them.
		[Fact]
		public void Quiet_hours_hold_notifications_outside_the_allowed_times() {
			// Quiet-hours ends are built as offsets from the current time, so whether now falls
			// inside the window does not depend on when the test runs.
			var now = DateTime.Now.TimeOfDay;
			Func<int, string> at = h => {
				// Adds h hours to the minute of the day and wraps it into 0–1439; the +1440 keeps
				// negative offsets positive. For example, at 00:30 with h = -2: 30 - 120 + 1440 =
				// 1350, giving "22:30".
				var t = TimeSpan.FromMinutes(((int)now.TotalMinutes + h * 60 + 1440) % 1440);
				return t.Hours + ":" + t.Minutes.ToString("00");
			};
			using (var phone = new Phone(_server.BaseUrl)) {
				phone.SignIn();
				phone.Do("tap Settings");
				phone.Do("check \"Quiet hours\" on");
				var times = "7:30-20:30";
				// Each row holds a start offset, an end offset and whether a notification is
				// expected. "+1h to +2h" leaves now outside the window, so nothing is posted. "-1h
				// to -2h" wraps past midnight to cover almost the whole day including now, so one
				// notification is posted.
				foreach (var hours in new[] { new[] { 1, 2, 0 }, new[] { -1, -2, 1 } }) {
					phone.Do("tap \"Notify between (Start and end time, for example 7:30-20:30)\"");
					// The type command takes the old value followed by the new one; the assignment
					// inside the expression passes the previous window and then stores the new one
					// for the next round.
					phone.Do("type " + times + " " + (times = at(hours[0]) + "-" + at(hours[1])));
					phone.Do("tap OK");
					phone.Do("push JSNotification=NewMessages");
					Assert.Equal(hours[2] == 1, phone.Do("notifications").Contains("notification: 1"));
				}
			}
		}

		// Whole hours of one digit, such as "2-3", are times of day too.
		[Fact]
		public void Quiet_hours_given_as_one_digit_hours_hold_notifications_outside_them() {
			var hour = DateTime.Now.Hour;
			// Picks a whole-hour window that cannot contain the current hour. At 2 a.m., "2-3"
			// would contain now, so hours 1 to 4 use "6-7" instead.
			var times = hour >= 1 && hour <= 4 ? "6-7" : "2-3";
			using (var phone = new Phone(_server.BaseUrl)) {
				phone.SignIn();
				phone.Do("tap Settings");
				phone.Do("check \"Quiet hours\" on");
				phone.Do("tap \"Notify between (Start and end time, for example 7:30-20:30)\"");
				phone.Do("type 7:30-20:30 " + times);
				phone.Do("tap OK");
				phone.Do("push JSNotification=NewMessages");
				Assert.DoesNotContain("notification:", phone.Do("notifications"));
			}
		}

		// A "Notify between" value that is not two times of day is no quiet hours.
		[Fact]
		public void Quiet_hours_that_are_not_two_times_hold_no_notification() {
			using (var phone = new Phone(_server.BaseUrl)) {
				phone.SignIn();
				phone.Do("tap Settings");
				phone.Do("check \"Quiet hours\" on");
				phone.Do("tap \"Notify between (Start and end time, for example 7:30-20:30)\"");
				// A value that is not two times of day gives no quiet hours, so the push below
				// still posts.
				phone.Do("type 7:30-20:30 soon");
				phone.Do("tap OK");
				Assert.Contains("notification: 1", phone.Do("push JSNotification=NewMessages"));
			}
		}
	}
}
