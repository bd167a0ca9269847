/*
 * Runs the search form against the job server's jobs and checks which jobs the results list and
 * the detail screen show. Each test starts a Phone, sets form fields through taps, types, picks
 * and slides, then searches and matches text in the rendered screen. PageSizeTen changes a setting
 * before searching so that paging can be tested with 15 jobs. Two tests reuse one data directory
 * across two Phone runs so that form state kept between starts is checked. Two others stop and
 * restart a server on a fixed port to check failure and retry.
 */
using System.IO;
using System.Threading;
using LanvoTo.Tests.Harness;
using Xunit;

namespace LanvoTo.Tests {
	// The search form, its results and the job detail, against the job server's jobs.xml.
	public class SearchTests : IClassFixture<JobServerFixture> {
		readonly JobServerFixture _server;

		public SearchTests(JobServerFixture server) {
			_server = server;
		}

		/// <summary>
		/// Sets Wi-Fi results per page to 10 through Settings and returns with back; it must run
		/// before the search it is meant to affect.
		/// </summary>
		static void PageSizeTen(Phone phone) {
			phone.Do("tap Settings");
			phone.Do("tap \"Results per page on Wi-Fi: Default\"");
			phone.Do("tap \"10 jobs\"");
			phone.Do("back");
		}

		[Fact]
		public void Role_job_type_and_industries_reach_the_search() {
			using (var phone = new Phone(_server.BaseUrl)) {
				phone.Do("tap \"More options\"");
				phone.Do("type txtRole Developer");
				phone.Do("pick spnJobType Permanent");
				phone.Do("tap btnSelectIndustries");
				// Clears every industry first, so that only Banking & Finance is chosen; the
				// button then shows that single name.
				phone.Do("tap select_none");
				phone.Do("check \"Banking & Finance\" on");
				phone.Do("tap OK");
				Assert.Contains("btnSelectIndustries Button \"Banking & Finance\"", phone.Show());
				phone.Do("tap ic_action_search");
				var results = phone.Show();
				Assert.Contains("\"Java Developer\"", results);
				Assert.DoesNotContain("Senior C# Developer", results);
				Assert.DoesNotContain("Xamarin Mobile Developer", results);
			}
		}

		[Fact]
		public void Found_location_and_distance_keep_only_nearby_jobs() {
			using (var phone = new Phone(_server.BaseUrl)) {
				// Gives the phone a location fix before the tap; the app turns the coordinates
				// into the place name Manchester.
				phone.Do("location 53.48 -2.24");
				phone.Do("tap btnFindLocation");
				Assert.Contains("txtLocationText EditText \"Manchester\"", phone.Show());
				phone.Do("tap \"More options\"");
				// A 5-mile limit around Manchester keeps the Manchester jobs and drops every job
				// in London.
				phone.Do("pick spnMaxDistance \"Within 5 miles\"");
				phone.Do("tap ic_action_search");
				var results = phone.Show();
				Assert.Contains("\"C# Developer\"", results);
				Assert.Contains("Staff Nurse - Cardiology", results);
				Assert.DoesNotContain("London", results);
			}
		}

		// With no fix, the search gives up on the location after 15 seconds (the test waits a little longer).
		[Fact]
		public void Find_location_without_a_fix_gives_the_button_back_for_a_retry() {
			using (var phone = new Phone(_server.BaseUrl)) {
				phone.Do("tap btnFindLocation");
				// Once the wait is over, the button is back to its idle text, and a second tap
				// with a fix now given succeeds.
				Thread.Sleep(20000);
				Assert.Contains("btnFindLocation Button \"Find my location\"", phone.Show());
				phone.Do("location 53.48 -2.24");
				phone.Do("tap btnFindLocation");
				Assert.Contains("txtLocationText EditText \"Manchester\"", phone.Show());
			}
		}

		[Fact]
		public void Salary_range_leaves_out_unknown_salaries_until_the_box_is_cleared() {
			// The data directory is shared by both Phone runs, so the salary range set in the
			// first run is still on the form in the second.
			var data = Phone.NewDataDir();
			using (var phone = new Phone(_server.BaseUrl, data)) {
				phone.Do("tap \"More options\"");
				phone.Do("slide rngSalary 40000 60000");
				var form = phone.Show();
				Assert.Contains("txtSalary TextView \"£40,000 - £60,000\"", form);
				// Setting a salary range also ticks the box that leaves out jobs with no salary.
				Assert.Contains("chkUnknownSalaries CheckBox \"Leave out jobs without a salary\" [checked]", form);
				phone.Do("tap ic_action_search");
			}
			using (var phone = new Phone(_server.BaseUrl, data)) {
				phone.Do("tap ic_action_search");
				var results = phone.Show();
				Assert.Contains("Financial Analyst", results);
				// Jobs without a salary are left out while the box is ticked; clearing it brings
				// Field Sales Executive back into the results.
				Assert.DoesNotContain("Staff Nurse", results);
				Assert.DoesNotContain("Field Sales Executive", results);
				phone.Do("tap Search");
				phone.Do("tap chkUnknownSalaries");
				phone.Do("tap ic_action_search");
				Assert.Contains("Field Sales Executive", phone.Show());
			}
			// Not in a finally block, so a failed assertion leaves the directory in place.
			Directory.Delete(data, true);
		}

		[Fact]
		public void Job_age_and_sort_order_reach_the_search() {
			using (var phone = new Phone(_server.BaseUrl)) {
				phone.Do("tap \"More options\"");
				phone.Do("pick spnJobAge \"Last 3 days\"");
				phone.Do("pick spnSortOrder \"Oldest first\"");
				phone.Do("tap ic_action_search");
				var results = phone.Show();
				// With Oldest first, row #0 must be the oldest job within the last 3 days.
				Assert.Matches("#0 - RelativeLayout\\s+position TextView \"Contract .NET Developer - Trading Systems\"", results);
				Assert.DoesNotContain("Financial Analyst", results);
			}
		}

		[Fact]
		public void Simple_mode_hides_and_drops_the_advanced_choices() {
			using (var phone = new Phone(_server.BaseUrl)) {
				phone.Do("tap \"More options\"");
				// The job type and salary set here must not affect the search once the form is
				// back in simple mode.
				phone.Do("pick spnJobType Contract");
				phone.Do("slide rngSalary 40000 60000");
				phone.Do("tap \"Fewer options\"");
				Assert.DoesNotContain("spnJobType", phone.Show());
				phone.Do("tap ic_action_search");
				Assert.Contains("Senior C# Developer", phone.Show());
				// Scrolling to row 15 shows Field Sales Executive, a job with no salary, so the
				// salary range was dropped too.
				phone.Do("scroll list 15");
				Assert.Contains("Field Sales Executive", phone.Show());
			}
		}

		[Fact]
		public void Reset_clears_the_search_and_prompts_only_the_first_time() {
			using (var phone = new Phone(_server.BaseUrl)) {
				phone.Do("type txtRole Nurse");
				// The first reset asks for confirmation and clears the role back to its hint; the
				// second clears without a dialog.
				phone.Do("tap ic_tab_recent_search");
				Assert.Contains("Clear every field of this search?", phone.Show());
				phone.Do("tap OK");
				Assert.Contains("txtRole EditText [e.g. Developer]", phone.Show());
				phone.Do("type txtRole Nurse");
				phone.Do("tap ic_tab_recent_search");
				var screen = phone.Show();
				Assert.DoesNotContain("dialog:", screen);
				Assert.Contains("txtRole EditText [e.g. Developer]", screen);
			}
		}

		[Fact]
		public void New_search_from_a_saved_one_keeps_its_criteria_but_not_its_name() {
			using (var phone = new Phone(_server.BaseUrl)) {
				phone.SignIn();
				phone.Do("tap \"Saved searches (2)\"");
				phone.Do("pick list \"C# jobs in London\"");
				phone.Do("tap \"Saved search\"");
				Assert.Contains("This is your saved search \"C# jobs in London\".", phone.Show());
				// The new search loses the saved-search notice and is titled plain "Search", but
				// keeps the skills and distance.
				phone.Do("tap btnNewSearchFromSaved");
				var form = phone.Show();
				Assert.DoesNotContain("txtIsSavedSearchNotice", form);
				Assert.Contains("- TextView \"Search\"", form);
				Assert.Contains("txtSkills EditText \"C#\"", form);
				Assert.Contains("spnMaxDistance Spinner [selected: Within 25 miles]", form);
			}
		}

		// 15 jobs in the UK, 10 a page: the list loads page 2 as it nears its end, and the detail pages across it.
		[Fact]
		public void Results_load_page_by_page_and_the_detail_pages_across_them() {
			using (var phone = new Phone(_server.BaseUrl)) {
				PageSizeTen(phone);
				phone.Do("tap ic_action_search");
				// Scrolling past row 12 near the end of page 1 loads page 2, that is rows #10–#14.
				// With 15 jobs that is the last page, so the footer says there are no more and no
				// row #15 exists.
				phone.Do("scroll list 12");
				var list = phone.Show();
				Assert.Contains("#10 - RelativeLayout", list);
				Assert.Contains("#14 - RelativeLayout", list);
				Assert.Contains("footer_txt_status TextView \"No more jobs.\"", list);
				Assert.DoesNotContain("#15 - RelativeLayout", list);
				// Row index 9 is the tenth job, shown as page 10 of 15; swiping left reaches job
				// 11, which sits on the second page of results.
				phone.Do("pick list 9");
				Assert.Contains("[page 10/15]", phone.Show());
				phone.Do("swipe pager left");
				var detail = phone.Show();
				Assert.Contains("[page 11/15]", detail);
				Assert.Contains("job_txtPosition TextView \"Machine Learning Engineer\"", detail);
			}
		}

		[Fact]
		public void No_matches_show_the_no_results_text() {
			using (var phone = new Phone(_server.BaseUrl)) {
				phone.Do("type txtRole Astronaut");
				phone.Do("tap ic_action_search");
				Assert.Contains("empty TextView \"No jobs match your search.\"", phone.Show());
			}
		}

		[Fact]
		public void Refresh_runs_the_search_again_and_a_failure_can_be_retried() {
			var port = JobServerFixture.FreePort();
			// The URL is built from the port so that it stays valid after the first server is
			// disposed and a new one starts on the same port.
			var url = "http://127.0.0.1:" + port + "/";
			var server = JobServerFixture.OnPort(port);
			using (var phone = new Phone(url)) {
				phone.Do("tap ic_action_search");
				Assert.Contains("Senior C# Developer", phone.Show());
				server.Dispose();
				// Tapping the search tab reruns the search; with the server down, the list shows
				// the failure text.
				phone.Do("tap ic_tab_search");
				Assert.Contains("empty TextView \"The search failed. Try again.\"", phone.Show());
				using (JobServerFixture.OnPort(port)) {
					phone.Do("tap ic_action_search");
					Assert.Contains("Senior C# Developer", phone.Show());
				}
			}
		}

		[Fact]
		public void Detail_shows_the_job_pages_on_and_adds_it_to_the_basket_shares_and_applies() {
			using (var phone = new Phone(_server.BaseUrl)) {
				phone.Do("tap ic_action_search");
				phone.Do("pick list 1");
				var detail = phone.Show();
				Assert.Contains("(JobDetail)", detail);
				Assert.Contains("job_txtPosition TextView \"Front-end Developer (React)\"", detail);
				Assert.Contains("job_txtJobType TextView \"Contract\"", detail);
				Assert.Contains("job_txtLocation TextView \"Manchester\"", detail);
				Assert.Contains("job_txtSalary TextView \"£45 - £60 per hour\"", detail);
				Assert.Contains("job_industries TextView \"IT & Telecoms\"", detail);
				Assert.Contains("| Three-month contract rebuilding a journey planner", detail);
				phone.Do("swipe pager left");
				Assert.Contains("job_txtPosition TextView \"QA Engineer\"", phone.Show());
				phone.Do("check job_chkInBasket on");
				Assert.Contains("ic_action_basket", phone.Show());
				// Sharing should send a plain-text intent whose subject is the job title shown on
				// the detail screen.
				Assert.Contains("intent: android.intent.action.SEND type=text/plain android.intent.extra.SUBJECT=QA Engineer", phone.Do("tap ic_action_share"));
				phone.Do("back");
				var list = phone.Show();
				// Both jobs opened in the detail screen are marked as viewed in the list, and
				// Senior C# Developer, which was not opened, is not marked.
				Assert.Matches("\"Front-end Developer \\(React\\)\"[^#]*Viewed just now", list);
				Assert.Matches("\"QA Engineer\"[^#]*Viewed just now", list);
				Assert.DoesNotMatch("\"Senior C# Developer\"\n.*\n.*Viewed", list);
				phone.Do("pick list 2");
				Assert.Contains("toast: Applying for this job", phone.Do("tap ic_action_apply"));
				// Accepts either text for the Apply screen, since the pattern matches whichever of
				// the two the harness shows.
				Assert.Matches("over Apply|\\(Apply\\)", phone.Show());
			}
		}
	}
}
