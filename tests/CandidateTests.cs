/*
 * Drives the phone console through the candidate's account: sign-in and sign-out, saved searches
 * and their alerts, saving a search, and messages, checking screens by substrings of the Phone
 * output. SignIn uses the account the server starts with, which holds two saved searches, one
 * unread message and a basket with the QA Engineer and Kotlin jobs. To prove that a change was
 * stored on the server, a test either signs out and in again or opens a second Phone, whose fresh
 * data folder holds nothing from the first.
 */
using LanvoTo.Tests.Harness;
using Xunit;

namespace LanvoTo.Tests {
	// Sign in and out, saved searches and their alerts, save search, messages; each test on a job server of its own, as they change the account.
	public class CandidateTests {
		[Fact]
		public void Sign_in_loads_the_candidate_searches_and_messages_and_sign_out_clears_them() {
			using (var server = new JobServerFixture())
			using (var phone = new Phone(server.BaseUrl)) {
				phone.SignIn();
				var screen = phone.Show();
				Assert.Contains("lblLoginStatus TextView \"Signed in as Jane Doe\"", screen);
				Assert.Contains("TextView \"Saved searches (2)\"", screen);
				Assert.Contains("TextView \"Messages (1 unread)\"", screen);
				Assert.Contains("TextView \"Jane Doe\"", screen);
				phone.Do("tap btnLogout");
				// After sign-out the saved searches screen must show the sign-in text and nothing
				// of the account, such as the C# jobs in London search.
				phone.Do("tap \"Saved searches\"");
				screen = phone.Show();
				Assert.Contains("TextView \"Messages\"", screen);
				Assert.Contains("\"Sign in to see your saved searches.\"", screen);
				Assert.DoesNotContain("C# jobs in London", screen);
			}
		}

		[Fact]
		public void Sign_in_needs_a_valid_address_and_a_password_and_a_wrong_password_stays_signed_out() {
			using (var server = new JobServerFixture())
			using (var phone = new Phone(server.BaseUrl)) {
				phone.Do("tap \"My profile\"");
				phone.Do("type txtEmail jane.doe@example");
				phone.Do("type txtPassword x");
				// An address with no dot after the @ keeps the button disabled, and so does a
				// blank password.
				Assert.Contains("btnLogin Button \"Sign in\" [disabled]", phone.Show());
				phone.Do("type txtEmail jane.doe@example.com");
				phone.Do("type txtPassword ");
				Assert.Contains("btnLogin Button \"Sign in\" [disabled]", phone.Show());
				phone.Do("type txtPassword wrong");
				// Only that some toast appears is checked, not its text.
				Assert.Contains("toast: ", phone.Do("tap btnLogin"));
				var screen = phone.Show();
				Assert.Contains("lblLoginStatus TextView \"You are not signed in.\"", screen);
				Assert.Contains("TextView \"Saved searches\"", screen);
			}
		}

		[Fact]
		public void The_basket_held_before_signing_in_is_merged_into_the_account() {
			using (var server = new JobServerFixture()) {
				using (var phone = new Phone(server.BaseUrl)) {
					phone.Do("tap ic_action_search");
					phone.Do("pick list 0");
					phone.Do("check job_chkInBasket on");
					phone.Do("back");
					phone.Do("back");
					phone.SignIn();
				}
				// This Phone's data folder is empty, so the job added before signing in can only
				// reach its basket through the merge at the first Phone's sign-in.
				using (var other = new Phone(server.BaseUrl)) {
					other.SignIn();
					other.Do("tap ic_action_basket");
					var basket = other.Show();
					Assert.Contains("\"QA Engineer\"", basket);
					Assert.Contains("\"Backend Developer (Kotlin)\"", basket);
					Assert.Contains("\"Senior C# Developer\"", basket);
				}
			}
		}

		[Fact]
		public void Deleting_a_saved_search_asks_first_and_removes_it_with_its_messages() {
			using (var server = new JobServerFixture())
			using (var phone = new Phone(server.BaseUrl)) {
				phone.SignIn();
				phone.Do("tap \"Saved searches (2)\"");
				phone.Do("tap btnDelete");
				phone.Do("tap Keep");
				Assert.Contains("\"C# jobs in London\"", phone.Show());
				phone.Do("tap btnDelete");
				phone.Do("tap Delete");
				var screen = phone.Show();
				// The message count drops from one unread to one in all, as the message about the
				// deleted search goes with it; signing out and in again shows the deletion was
				// made on the server.
				Assert.Contains("TextView \"Saved searches (1)\"", screen);
				Assert.Contains("TextView \"Messages (1)\"", screen);
				Assert.DoesNotContain("\"C# jobs in London\"", screen);
				phone.Do("tap btnLogout");
				phone.SignIn();
				Assert.Contains("TextView \"Saved searches (1)\"", phone.Show());
			}
		}

		[Fact]
		public void Saved_searches_say_sign_in_on_return_after_signing_out_on_another_profile_screen() {
			using (var server = new JobServerFixture())
			using (var phone = new Phone(server.BaseUrl)) {
				phone.Do("tap ic_action_search");
				phone.Do("pick list 0");
				phone.Do("check job_chkInBasket on");
				phone.Do("back");
				phone.SignIn();
				phone.Do("tap \"Saved searches (2)\"");
				phone.Do("tap ic_action_basket");
				phone.Do("pick list 0");
				phone.Do("tap collections_add_to_photos");
				phone.Do("tap \"My profile\"");
				phone.Do("tap \"Jane Doe\"");
				phone.Do("tap btnLogout");
				// back past the form's sign-in prompt, the form and the basket
				for (var i = 0; i < 4; i++)
					phone.Do("back");
				// The saved searches screen, left open under the others, must show the sign-out
				// made on another screen.
				Assert.Contains("empty TextView \"Sign in to see your saved searches.\"", phone.Show());
			}
		}

		[Fact]
		public void Alerts_switch_off_and_on_and_their_settings_are_kept_on_the_server() {
			using (var server = new JobServerFixture()) {
				using (var phone = new Phone(server.BaseUrl)) {
					phone.SignIn();
					phone.Do("tap \"Saved searches (2)\"");
					phone.Do("tap btnAlerts");
					phone.Do("tap \"Switch off push alerts\"");
					phone.Do("tap \"Switch off\"");
					// The count drops to 1 once push alerts are off, and push settings stay
					// disabled until they are switched on again.
					Assert.Contains("lblAlertCount TextView \"1\"", phone.Show());
					phone.Do("tap btnAlerts");
					Assert.Contains("Button \"Push alert settings...\" [disabled]", phone.Show());
					phone.Do("tap \"Switch on push alerts\"");
					phone.Do("tap btnAlerts");
					phone.Do("tap \"Push alert settings...\"");
					phone.Do("pick spinner1 \"Every 2 hours\"");
					phone.Do("tap OK");
					phone.Do("tap btnAlerts");
					phone.Do("tap \"E-mail alert settings...\"");
					phone.Do("pick spinner1 \"Once a week\"");
					phone.Do("pick spinner2 \"50 jobs\"");
					phone.Do("tap chkPlainText");
					phone.Do("type txtEmail not-an-address");
					Assert.Contains("Button \"OK\" [disabled]", phone.Show());
					phone.Do("type txtEmail jd@example.org");
					phone.Do("tap OK");
				}
				// A new Phone reads the settings back from the server; the count is 2 again, as
				// push alerts were switched back on.
				using (var other = new Phone(server.BaseUrl)) {
					other.SignIn();
					other.Do("tap \"Saved searches (2)\"");
					Assert.Contains("lblAlertCount TextView \"2\"", other.Show());
					other.Do("tap btnAlerts");
					other.Do("tap \"Push alert settings...\"");
					Assert.Contains("spinner1 Spinner [selected: Every 2 hours]", other.Show());
					other.Do("tap Cancel");
					other.Do("tap btnAlerts");
					other.Do("tap \"E-mail alert settings...\"");
					var email = other.Show();
					Assert.Contains("txtEmail EditText \"jd@example.org\"", email);
					Assert.Contains("spinner1 Spinner [selected: Once a week]", email);
					Assert.Contains("spinner2 Spinner [selected: 50 jobs]", email);
					Assert.Contains("chkPlainText CheckedTextView \"Plain text e-mail\" [checked]", email);
				}
			}
		}

		[Fact]
		public void A_search_is_saved_under_a_new_name_or_over_an_existing_one() {
			using (var server = new JobServerFixture())
			using (var phone = new Phone(server.BaseUrl)) {
				phone.SignIn();
				phone.Do("back");
				phone.Do("type txtRole nurse");
				phone.Do("tap ic_action_search");
				phone.Do("tap ic_action_save");
				phone.Do("type D_SaveSearch_TxtNewName Nursing");
				Assert.Contains("Search saved.", phone.Do("tap OK"));
				phone.Do("tap ic_action_save");
				phone.Do("pick D_SaveSearch_SpnExisting \"Contracts in Germany\"");
				Assert.Contains("Search updated.", phone.Do("tap OK"));
				phone.Do("tap \"My profile\"");
				// The count is 3, not 4, because the second save overwrote Contracts in Germany,
				// which now runs the nurse search.
				phone.Do("tap \"Saved searches (3)\"");
				Assert.Contains("\"Nursing\"", phone.Show());
				phone.Do("pick list \"Contracts in Germany\"");
				Assert.Contains("\"Staff Nurse - Cardiology\"", phone.Show());
			}
		}

		[Fact]
		public void Saving_a_search_refuses_an_empty_or_taken_name() {
			using (var server = new JobServerFixture())
			using (var phone = new Phone(server.BaseUrl)) {
				phone.SignIn();
				phone.Do("back");
				phone.Do("tap ic_action_search");
				phone.Do("tap ic_action_save");
				phone.Do("tap OK");
				Assert.Contains("D_SaveSearch_LblNewNameError TextView \"Type a name for the search.\"", phone.Show());
				phone.Do("type D_SaveSearch_TxtNewName contracts in GERMANY");
				phone.Do("tap OK");
				// The name differs from an existing one only in case and is still refused.
				Assert.Contains("D_SaveSearch_LblNewNameError TextView \"You already have a saved search with that name.\"", phone.Show());
			}
		}

		[Fact]
		public void Opening_a_message_runs_its_search_and_marks_it_read_and_messages_are_deleted() {
			using (var server = new JobServerFixture())
			using (var phone = new Phone(server.BaseUrl)) {
				phone.SignIn();
				phone.Do("tap \"Messages (1 unread)\"");
				// Opening the welcome message is only checked not to print a crash.
				Assert.DoesNotContain("crash", phone.Do("pick list \"Welcome to LanvoTo\""));
				phone.Do("pick list \"New jobs for C# jobs in London\"");
				Assert.Contains("\"Senior C# Developer\"", phone.Show());
				phone.Do("tap \"My profile\"");
				phone.Do("tap \"Messages (2)\"");
				// Two messages and no Unread label: opening them marked the unread one read.
				Assert.DoesNotContain("\"Unread\"", phone.Show());
				phone.Do("tap btnDelete");
				phone.Do("tap Yes");
				Assert.Contains("TextView \"Messages (1)\"", phone.Show());
				// Both delete routes are confirmed with Yes, and signing in again shows that both
				// deletions reached the server.
				phone.Do("tap delete");
				phone.Do("tap Yes");
				Assert.Contains("empty TextView \"You have no messages.\"", phone.Show());
				phone.Do("tap btnLogout");
				phone.SignIn();
				Assert.Contains("TextView \"Messages (none)\"", phone.Show());
			}
		}
	}
}
