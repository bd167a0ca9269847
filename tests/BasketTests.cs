/*
 * Drives the phone console through the job basket, the application form and its file picker,
 * checking each screen by substrings of the Phone output. Tests that leave the account as it was
 * share the class's job server, and each Phone gets a fresh data folder of its own. The helpers
 * build on one another: AddFromResults fills the basket from the results list. Documents lays out
 * the picker's files in the phone's data folder, and it must run before UploadCv or FillAndSend,
 * since both pick cvs/cv.txt.
 */
using System.IO;
using LanvoTo.Tests.Harness;
using Xunit;

namespace LanvoTo.Tests {
	// The job basket, applying with the server's form, the file picker; a test that signs in has a job server of its own, as it changes the account.
	public class BasketTests : IClassFixture<JobServerFixture> {
		/// <summary>
		/// The form's send action; the sent toast it prints is what several asserts read.
		/// </summary>
		const string Send = "tap location_actions_apply_active";
		/// <summary>
		/// xUnit creates this once for the class and shares it among its tests, so only tests that
		/// do not sign in use it.
		/// </summary>
		readonly JobServerFixture _server;

		public BasketTests(JobServerFixture server) {
			_server = server;
		}

		// Adds the rows of the results list to the basket from their details.
		static void AddFromResults(Phone phone, params int[] rows) {
			// Each row opens the job's detail, ticks its basket box and goes back, so the next
			// pick is again on the results list; callers show the results first.
			foreach (var row in rows) {
				phone.Do("pick list " + row);
				phone.Do("check job_chkInBasket on");
				phone.Do("back");
			}
		}

		// Opens the application form for the first job in the basket.
		static void ApplyForFirstInBasket(Phone phone) {
			phone.Do("tap ic_action_basket");
			phone.Do("pick list 0");
			phone.Do("tap collections_add_to_photos");
		}

		// Files for the picker in the app's documents folder, where it opens first.
		static string Documents(Phone phone) {
			var docs = Path.Combine(phone.DataDir, "Documents");
			// cv.txt is the only file the tests upload; big.pdf is 2,097,153 bytes, one byte over
			// 2 MiB, empty.doc has no bytes and photo.png holds three characters, and the picker
			// is expected to refuse each of these three.
			Directory.CreateDirectory(Path.Combine(docs, "cvs"));
			File.WriteAllText(Path.Combine(docs, "cvs", "cv.txt"), "Ann Smith, developer");
			File.WriteAllBytes(Path.Combine(docs, "big.pdf"), new byte[2097153]);
			File.WriteAllBytes(Path.Combine(docs, "empty.doc"), new byte[0]);
			File.WriteAllText(Path.Combine(docs, "photo.png"), "png");
			return docs;
		}

		static void UploadCv(Phone phone) {
			phone.Do("tap btnAddRemove");
			// The picker reopens in the folder of the last file picked, as the folder test checks,
			// so cvs is entered only when the listing shows it.
			if (phone.Show().Contains("\"cvs\""))
				phone.Do("pick list cvs");
			phone.Do("pick list cv.txt");
			phone.Do("tap btnSelectFile");
		}

		// An anonymous application: answer the mandatory questions, upload the CV and send.
		static string FillAndSend(Phone phone) {
			// These answers and the CV are what the validation test finds missing, and the
			// stored-answers test expects Ann, Yes and Leeds back on the next form.
			phone.Do("type 500 Ann");
			phone.Do("type 501 Smith");
			phone.Do("type 502 ann@example.com");
			phone.Do("pick 504 Yes");
			phone.Do("type 506 Leeds");
			UploadCv(phone);
			return phone.Do(Send);
		}

		[Fact]
		public void Basket_lists_jobs_added_from_detail_selects_removes_and_opens_them() {
			using (var phone = new Phone(_server.BaseUrl)) {
				phone.Do("tap ic_action_search");
				AddFromResults(phone, 0, 1, 2);
				phone.Do("tap ic_action_basket");
				var basket = phone.Show();
				Assert.Contains("text1 CheckedTextView \"Front-end Developer (React)\"", basket);
				// With no row checked the remove action is disabled; select-all checks every row
				// up to #2 and enables apply, and clearing all disables apply again.
				Assert.Contains("\"navigation_cancel\" [disabled]", basket);
				phone.Do("tap toggle_check_box");
				Assert.Contains("#2 [checked]", phone.Show());
				// Screen still holds the output of the show just above, so no second show is sent.
				Assert.DoesNotContain("\"collections_add_to_photos\" [disabled]", phone.Screen);
				phone.Do("tap toggle_check_box_outline_blank");
				Assert.Contains("\"collections_add_to_photos\" [disabled]", phone.Show());
				// Picking row 1 checks it and remove drops the React job; the rows move up, so #1
				// is now another job and unchecked.
				phone.Do("pick list 1");
				phone.Do("tap navigation_cancel");
				basket = phone.Show();
				Assert.DoesNotContain("Front-end Developer (React)", basket);
				Assert.Contains("#1 - JobBasketItemLayout [unchecked]", basket);
				// Row 1 is checked and then opened by long pick; unticking its basket box there
				// and going back must leave no checked row.
				phone.Do("pick list 1");
				phone.Do("longpick list 1");
				Assert.Contains("job_txtPosition TextView \"QA Engineer\"", phone.Show());
				phone.Do("check job_chkInBasket off");
				phone.Do("back");
				Assert.Contains("\"navigation_cancel\" [disabled]", phone.Show());
			}
		}

		[Fact]
		public void Basket_reloads_after_a_load_that_failed_with_the_network_off() {
			using (var phone = new Phone(_server.BaseUrl)) {
				phone.Do("tap ic_action_search");
				AddFromResults(phone, 0, 1, 2);
				phone.Do("tap ic_action_basket");
				phone.Do("longpick list 0");
				// The change in the detail is made with the network off and retried once it is on;
				// after back, removing row 1 must act on a reloaded list, taking the React job and
				// keeping QA Engineer.
				phone.Do("network off");
				phone.Do("check job_chkInBasket off");
				phone.Do("network on");
				phone.Do("tap btnRetry");
				phone.Do("back");
				phone.Do("pick list 1");
				phone.Do("tap navigation_cancel");
				var basket = phone.Show();
				Assert.DoesNotContain("Front-end Developer (React)", basket);
				Assert.Contains("\"QA Engineer\"", basket);
			}
		}

		[Fact]
		public void Signed_in_basket_is_kept_on_the_server() {
			using (var server = new JobServerFixture()) {
				using (var phone = new Phone(server.BaseUrl)) {
					phone.SignIn();
					phone.Do("back");
					phone.Do("tap ic_action_basket");
					var basket = phone.Show();
					Assert.Contains("\"QA Engineer\"", basket);
					Assert.Contains("\"Backend Developer (Kotlin)\"", basket);
					phone.Do("pick list 0");
					phone.Do("tap navigation_cancel");
				}
				// This Phone has a fresh data folder, so after refresh its basket reflects only
				// the server: QA Engineer, removed as row 0 above, is gone.
				using (var phone = new Phone(server.BaseUrl)) {
					phone.SignIn();
					phone.Do("back");
					phone.Do("tap ic_action_basket");
					phone.Do("tap navigation_refresh");
					var basket = phone.Show();
					Assert.DoesNotContain("QA Engineer", basket);
					Assert.Contains("\"Backend Developer (Kotlin)\"", basket);
				}
			}
		}

		[Fact]
		public void Apply_fills_the_candidate_uploads_the_cv_sends_and_empties_the_basket() {
			using (var server = new JobServerFixture())
			using (var phone = new Phone(server.BaseUrl)) {
				Documents(phone);
				phone.SignIn();
				phone.Do("back");
				ApplyForFirstInBasket(phone);
				var form = phone.Show();
				// Signed in, the form is filled from the candidate, so only answer 504 and the CV
				// are left to give.
				Assert.Contains("app__Apply_txtApplyingFor TextView \"QA Engineer\"", form);
				Assert.Contains("500 EditText \"Jane\"", form);
				Assert.Contains("506 EditText \"London\"", form);
				phone.Do("pick 504 Yes");
				UploadCv(phone);
				Assert.Contains("txtStatus TextView \"Uploaded: cv.txt\"", phone.Show());
				phone.Do(Send);
				// Sending with a CV first shows a notice, and the toast comes with OK; the app is
				// then back on the basket, without the job applied for.
				Assert.Contains("\"Your CV has been uploaded and will be sent with your application.\"", phone.Show());
				Assert.Contains("toast: Application sent.", phone.Do("tap OK"));
				var basket = phone.Show();
				Assert.Contains("(JobBasket)", basket);
				Assert.DoesNotContain("QA Engineer", basket);
				Assert.Contains("\"Backend Developer (Kotlin)\"", basket);
			}
		}

		[Fact]
		public void Applying_for_the_last_row_leaves_no_row_checked_to_remove() {
			using (var phone = new Phone(_server.BaseUrl)) {
				Documents(phone);
				phone.Do("tap ic_action_search");
				AddFromResults(phone, 0, 1);
				phone.Do("tap ic_action_basket");
				// Row 1 is the last row; once its job is sent and leaves the basket, row 0 must
				// not take over the check, so remove stays disabled and removes nothing.
				phone.Do("pick list 1");
				phone.Do("tap collections_add_to_photos");
				phone.Do("tap No");
				FillAndSend(phone);
				Assert.Contains("\"navigation_cancel\" [disabled]", phone.Show());
				phone.Do("tap navigation_cancel");
				Assert.Contains("#0 - JobBasketItemLayout [unchecked]", phone.Show());
			}
		}

		[Fact]
		public void A_form_that_failed_to_load_shows_once_reloaded_after_sign_in() {
			using (var server = new JobServerFixture())
			using (var phone = new Phone(server.BaseUrl)) {
				phone.Do("tap ic_action_search");
				AddFromResults(phone, 0);
				phone.Do("tap ic_action_basket");
				phone.Do("pick list 0");
				// The form fails to load with the network off; after Retry, sign-in and back,
				// Reload must show the form filled from the candidate.
				phone.Do("network off");
				phone.Do("tap collections_add_to_photos");
				phone.Do("network on");
				phone.Do("tap btnRetry");
				phone.SignIn();
				phone.Do("back");
				phone.Do("tap Reload");
				Assert.Contains("500 EditText \"Jane\"", phone.Show());
			}
		}

		[Fact]
		public void Failed_validation_shows_each_fields_failures() {
			using (var phone = new Phone(_server.BaseUrl)) {
				phone.Do("tap ic_action_search");
				AddFromResults(phone, 0);
				ApplyForFirstInBasket(phone);
				phone.Do("tap No");
				// Only a malformed e-mail is typed and no CV is uploaded, so every mandatory
				// answer fails at once; the typed value is kept and the screen stays Apply.
				phone.Do("type 502 ann@");
				phone.Do(Send);
				var form = phone.Show();
				Assert.Contains("\"Some answers need your attention.\"", form);
				Assert.Contains("\"First name is required.\"", form);
				Assert.Contains("\"Enter a valid e-mail address.\"", form);
				Assert.Contains("\"Choose an answer for \"Do you have the right to work in this country?\".\"", form);
				Assert.Contains("\"Town is required.\"", form);
				Assert.Contains("\"Upload your CV.\"", form);
				Assert.Contains("502 EditText \"ann@\"", form);
				Assert.Contains("(Apply)", form);
			}
		}

		[Fact]
		public void Sign_in_prompt_shows_until_turned_off() {
			using (var phone = new Phone(_server.BaseUrl)) {
				phone.Do("tap ic_action_search");
				AddFromResults(phone, 0);
				ApplyForFirstInBasket(phone);
				Assert.Contains("\"Fill in this form with your candidate details?\"", phone.Show());
				// Ticking this before No keeps the prompt away when the form is opened again, so
				// the output starts with the Apply screen.
				phone.Do("check chkDontRemind on");
				phone.Do("tap No");
				phone.Do("back");
				phone.Do("tap collections_add_to_photos");
				Assert.StartsWith("screen: Apply (Apply)", phone.Show());
			}
		}

		[Fact]
		public void Stored_answers_refill_the_next_form_by_question_path_and_the_review_prompt_shows_once_past_five_applications() {
			using (var phone = new Phone(_server.BaseUrl)) {
				Documents(phone);
				phone.Do("tap ic_action_search");
				AddFromResults(phone, 0, 1, 2, 3, 4);
				phone.Do("tap ic_action_basket");
				// Select-all checks the five jobs, so one send files five applications, and five
				// do not yet bring the store prompt.
				phone.Do("tap toggle_check_box");
				phone.Do("tap collections_add_to_photos");
				phone.Do("check chkDontRemind on");
				phone.Do("tap No");
				Assert.Contains("\"applying for multiple jobs\"", phone.Show());
				Assert.Contains("toast: Applications sent.", FillAndSend(phone));
				Assert.DoesNotContain("store page", phone.Show());

				// Back leads from the basket to the results; the next form is refilled from the
				// answers stored by the first send, but no CV is kept.
				phone.Do("back");
				AddFromResults(phone, 5, 6);
				ApplyForFirstInBasket(phone);
				var form = phone.Show();
				Assert.Contains("500 EditText \"Ann\"", form);
				Assert.Contains("504 Spinner [selected: Yes]", form);
				Assert.Contains("506 EditText \"Leeds\"", form);
				Assert.Contains("txtStatus TextView \"No file uploaded\"", form);
				UploadCv(phone);
				Assert.Contains("toast: Application sent.", phone.Do(Send));
				// The sixth application, the first past five, brings the store prompt, and Yes
				// opens the store page through a view intent.
				Assert.Contains("\"Would you like to open the store page now?\"", phone.Show());
				Assert.Contains("intent: android.intent.action.VIEW market://details?id=com.lanvoto.app", phone.Do("tap Yes"));

				// The last job left in the basket is the seventh application, and the store prompt
				// must not come again.
				phone.Do("pick list 0");
				phone.Do("tap collections_add_to_photos");
				UploadCv(phone);
				Assert.Contains("toast: Application sent.", phone.Do(Send));
				Assert.DoesNotContain("store page", phone.Show());
			}
		}

		[Fact]
		public void File_picker_moves_through_folders_and_returns_the_file_and_its_folder() {
			using (var phone = new Phone(_server.BaseUrl)) {
				var docs = Documents(phone);
				phone.Do("tap ic_action_search");
				AddFromResults(phone, 0);
				ApplyForFirstInBasket(phone);
				phone.Do("tap No");
				phone.Do("tap btnAddRemove");
				var picker = phone.Show();
				Assert.Contains("txtCurrentDirectory TextView \"" + docs + "\"", picker);
				Assert.Contains("list_files_name TextView \"big.pdf\"", picker);
				phone.Do("pick list cvs");
				Assert.Contains("txtCurrentDirectory TextView \"" + Path.Combine(docs, "cvs") + "\"", phone.Show());
				phone.Do("pick list ..");
				Assert.Contains("txtCurrentDirectory TextView \"" + docs + "\"", phone.Show());
				phone.Do("pick list cvs");
				phone.Do("pick list cv.txt");
				Assert.Contains("btnSelectFile Button \"Select file\"", phone.Show());
				Assert.DoesNotContain("[disabled]", phone.Screen);
				phone.Do("tap btnSelectFile");
				Assert.Contains("txtStatus TextView \"Uploaded: cv.txt\"", phone.Show());
				// With a file uploaded the same button removes it; the next tap opens the picker
				// again in cvs, the folder of the last file picked.
				phone.Do("tap btnAddRemove");
				Assert.Contains("txtStatus TextView \"No file uploaded\"", phone.Show());
				phone.Do("tap btnAddRemove");
				Assert.Contains("txtCurrentDirectory TextView \"" + Path.Combine(docs, "cvs") + "\"", phone.Show());
			}
		}

		[Fact]
		public void File_picker_keeps_its_folder_and_file_when_another_screen_covered_it() {
			using (var server = new JobServerFixture())
			using (var phone = new Phone(server.BaseUrl)) {
				var docs = Documents(phone);
				phone.SignIn();
				phone.Do("back");
				ApplyForFirstInBasket(phone);
				phone.Do("tap btnAddRemove");
				phone.Do("pick list cvs");
				phone.Do("pick list cv.txt");
				// With the network off, the pushed notification puts a screen over the picker that
				// fails to load; after Retry, the picker must still be in cvs with cv.txt chosen,
				// so Select file is enabled.
				phone.Do("network off");
				phone.Do("push JSNotification=NewMessages");
				phone.Do("network on");
				phone.Do("tap btnRetry");
				var picker = phone.Show();
				Assert.Contains("txtCurrentDirectory TextView \"" + Path.Combine(docs, "cvs") + "\"", picker);
				Assert.Contains("btnSelectFile Button \"Select file\"", picker);
				Assert.DoesNotContain("[disabled]", picker);
			}
		}

		[Fact]
		public void File_picker_refuses_files_too_large_too_small_or_of_another_type() {
			using (var phone = new Phone(_server.BaseUrl)) {
				Documents(phone);
				phone.Do("tap ic_action_search");
				AddFromResults(phone, 0);
				ApplyForFirstInBasket(phone);
				phone.Do("tap No");
				phone.Do("tap btnAddRemove");
				// Nothing is picked yet, so Select file starts disabled; each refused file changes
				// its label and keeps it disabled.
				Assert.Contains("btnSelectFile Button \"Select file\" [disabled]", phone.Show());
				phone.Do("pick list big.pdf");
				Assert.Contains("btnSelectFile Button \"File too large\" [disabled]", phone.Show());
				phone.Do("pick list empty.doc");
				Assert.Contains("btnSelectFile Button \"File too small\" [disabled]", phone.Show());
				phone.Do("pick list photo.png");
				Assert.Contains("btnSelectFile Button \"File type not accepted\" [disabled]", phone.Show());
			}
		}
	}
}
