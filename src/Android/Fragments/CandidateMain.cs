/*
 * Runs the candidate home screen's sign-in panel. It inflates the layout into a HomeMainLayout
 * helper and wires the email and password boxes and the login and logout buttons. While resumed,
 * it listens to the API client and the app model and redraws the sign-in status and action text.
 * Login validates the credentials and starts an asynchronous sign-in guarded by _signInTask. On
 * success it refreshes the job basket and re-adds jobs held before sign-in. Both redraw methods
 * post to the UI thread and do nothing once detached or when the layout is invalid.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Support.V4.App;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using LanvoTo.API;
using com.lanvoto.app.Resources;

namespace com.lanvoto.app.Fragments
{
	public partial class CandidateMain : BaseFragment
	{
		private HomeMainLayout _layoutHelper;
		private Task _signInTask;
		private bool _signInUIIsUpdating;

		/// <summary>
		/// Before OnCreateView has run, this returns HomeMainLayout.Invalid rather than null, so
		/// callers test Layout.IsInvalid.
		/// </summary>
		public HomeMainLayout Layout
		{
			get { return _layoutHelper ?? HomeMainLayout.Invalid; }
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
		{
			this.LogEventVerbose();
			var view = inflater.Inflate (Resource.Layout.CandidateMain, container, false);
			_layoutHelper = new HomeMainLayout(view);
			Layout.lblLoginStatusSecond.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
			Layout.btnLogin.Click += btnLogin_Click;
			Layout.btnLogout.Click += btnLogout_Click;
			Layout.txtEmail.TextChanged += credentialsChangedHandler;
			Layout.txtPassword.TextChanged += credentialsChangedHandler;
			Layout.txtPassword.EditorAction += txtPassword_EditorAction;

			// Email gets focus only when the activity's intent carries forsignin set to true and
			// no candidate is signed in.
			if (Activity.Intent.GetBooleanExtra ("forsignin", false) && this.AppModel.SignedInCandidate == null) {
				Layout.txtEmail.RequestFocus();
			}

			return view;
		}

		public override void OnDestroyView ()
		{
			base.OnDestroyView ();
			Layout.Dispose ();
		}

		public override void OnResume ()
		{
			base.OnResume ();
			// Redraws on resume, because changes made while paused arrived when the handlers were
			// unsubscribed.
			UpdateSignInUI ();
			Client.PropertyChanged += Client_PropertyChanged;
			this.AppModel.PropertyChanged += AppModel_PropertyChanged;
		}

		public override void OnPause ()
		{
			base.OnPause ();
			Client.PropertyChanged -= Client_PropertyChanged;
			this.AppModel.PropertyChanged -= AppModel_PropertyChanged;
		}

		private void txtPassword_EditorAction (object sender, TextView.EditorActionEventArgs e)
		{
			// Submits on the keyboard's Go action, or on an Enter key-down reported with an
			// Unspecified action. Login starts only if the credentials validate.
			if (e.ActionId == global::Android.Views.InputMethods.ImeAction.Go || (e.ActionId == global::Android.Views.InputMethods.ImeAction.Unspecified && e.Event != null && e.Event.Action == global::Android.Views.KeyEventActions.Down && e.Event.KeyCode == global::Android.Views.Keycode.Enter))
			{
				if (this.ValidateCredentials())
				{
					this.Login();
				}
			}
		}

		void btnLogout_Click (object sender, EventArgs e)
		{
			Layout.txtEmail.Text = "";
			Layout.txtPassword.Text = "";
			Client.CandidateSignOut();
		}

		void AppModel_PropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			// An empty property name is treated as "everything changed" and triggers the full
			// sign-in redraw, which itself ends by calling UpdateActions.
			if ("".Equals(e.PropertyName) || "SignedInCandidate".Equals(e.PropertyName) || "LoadingSignedInCandidate".Equals(e.PropertyName))
			{
				this.UpdateSignInUI();
			}
			else if ("CandidateMessages".Equals(e.PropertyName) || "LoadingCandidateMessages".Equals(e.PropertyName) || "SavedJobSearches".Equals(e.PropertyName) || "LoadingSavedJobSearches".Equals(e.PropertyName))
			{
				this.UpdateActions();
			}
		}

		void Client_PropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			if ("".Equals(e.PropertyName) || "CandidateIsSigningIn".Equals(e.PropertyName) || "CandidateIsSignedIn".Equals(e.PropertyName))
			{
				this.UpdateSignInUI();
			}
		}

		private void UpdateSignInUI ()
		{
			RunOnUiThread(() =>
			{
				// _signInUIIsUpdating blocks re-entry while labels and visibility are being set.
				// It is cleared before UpdateActions is queued.
				if (_signInUIIsUpdating || Activity == null || Layout.IsInvalid)
				{
					return;
				}

				_signInUIIsUpdating = true;
				var candidate = this.AppModel.SignedInCandidate;
				if (candidate != null)
				{
					Layout.lblLoginStatus.Text = string.Format(Resources.GetString(Resource.String.LoggedIn), candidate.DisplayName);
				}
				else if (APIClient.Client.CandidateIsSigningIn)
				{
					Layout.lblLoginStatus.SetText(Resource.String.SigningIn);
				}
				else if (this.AppModel.LoadingSignedInCandidate)
				{
					Layout.lblLoginStatus.SetText(Resource.String.LoadingProfile);
				}
				else
				{
					Layout.lblLoginStatus.SetText(Resource.String.NotLoggedIn);
				}

				// A loaded profile or a client session each count as signed in, so the buttons
				// switch over before the profile has loaded.
				var signedIn = candidate != null || APIClient.Client.CandidateIsSignedIn;
				Layout.btnLogin.Visibility = signedIn ? ViewStates.Gone : ViewStates.Visible;
				Layout.btnRegister.Visibility = signedIn ? ViewStates.Gone : ViewStates.Visible;
				Layout.btnLogout.Visibility = signedIn ? ViewStates.Visible : ViewStates.Gone;
				EnableDisableCredsBoxes ();
				EnableDisableLoginRegisterButtons ();
				_signInUIIsUpdating = false;

				UpdateActions ();
			});
		}

		private void UpdateActions ()
		{
			RunOnUiThread(() =>
			{
				if (Activity == null || Layout.IsInvalid)
				{
					return;
				}

				string html;
				var msgs = this.AppModel.CandidateMessages;
				var searches = this.AppModel.SavedJobSearches;
				// The first matching case wins: not signed in, then unread messages (singular
				// format when the count is exactly 1), then no saved searches, then no search with
				// push notifications, else the ViewApps text.
				if (this.AppModel.SignedInCandidate == null)
				{
					html = Resources.GetString(Resource.String.CandidateAction_NotLoggedIn);
				}
				else if (msgs != null && msgs.HasUnreadMessages)
				{
					html = string.Format(Resources.GetString(msgs.UnreadMessageCount == 1 ? Resource.String.CandidateAction_UnreadNotifications_Format1 : Resource.String.CandidateAction_UnreadNotifications_FormatMulti), msgs.UnreadMessageCount);
				}
				else if (searches == null || searches.Count == 0)
				{
					html = Resources.GetString(Resource.String.CandidateAction_RunASearch);
				}
				else if (!searches.Exists(s => s.PushNotifyConfiguration != null))
				{
					html = Resources.GetString(Resource.String.CandidateAction_EnableNotifications);
				}
				else
				{
					html = Resources.GetString(Resource.String.CandidateAction_ViewApps);
				}

				Layout.lblLoginStatusSecond.SetText(Html.FromHtml(html), TextView.BufferType.Normal);
			});
		}

		private bool ValidateCredentials ()
		{
			return IsEmailAddress(Layout.txtEmail.Text.Trim()) && Layout.txtPassword.Text.Trim().Length > 0;
		}

		internal static bool IsEmailAddress (string email)
		{
			return System.Text.RegularExpressions.Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
		}

		private void credentialsChangedHandler (object sender, TextChangedEventArgs e)
		{
			EnableDisableLoginRegisterButtons ();
		}

		private void EnableDisableLoginRegisterButtons()
		{
			// Login and register stay disabled while a sign-in is running or a session exists,
			// even when the credentials are valid.
			var enableButtons = ValidateCredentials() && !APIClient.Client.CandidateIsSigningIn && !APIClient.Client.CandidateIsSignedIn;
			Layout.btnLogin.Enabled = enableButtons;
			Layout.btnRegister.Enabled = enableButtons;
		}

		private void EnableDisableCredsBoxes()
		{
			if (APIClient.Client.CandidateIsSignedIn || APIClient.Client.CandidateIsSigningIn || this.AppModel.SignedInCandidate != null || this.AppModel.LoadingSignedInCandidate)
			{
				Layout.txtEmail.Enabled = false;
				Layout.txtPassword.Enabled = false;
			}
			else
			{
				Layout.txtEmail.Enabled = true;
				Layout.txtPassword.Enabled = true;
			}
		}
			
		private void Login()
		{
			this.HideSoftKeyboard();

			// _signInTask stays set from the start of sign-in until the UI-thread callback clears
			// it, so a second tap or Enter press does not start another sign-in.
			if (_signInTask != null || APIClient.Client.CandidateIsSignedIn)
			{
				return;
			}

			// Basket syncing is turned off during sign-in. The current basket is captured so its
			// items can be re-added to the refreshed one afterwards.
			AppModel.SyncJobBasketOnSignInOrOut = false;
			var currentJobBasket = AppModel.JobBasket;
			this._signInTask = APIClient.Client.CandidateSignIn (Layout.txtEmail.Text.Trim(), Layout.txtPassword.Text.Trim())
				.ContinueWith(t =>
				{
					AppModel.SyncJobBasketOnSignInOrOut = true;
					// IsFaulted is tested first because reading Result on a faulted task throws.
					if (!t.IsFaulted && t.Result)
					{
						LogVerbose("Getting up to date basket...");
						AppModel.RefreshJobBasket();
						// Blocks this continuation's thread until the refresh completes, so the
						// re-add below goes onto the refreshed basket.
						AppModel.JobBasketTask.Wait();

						if (currentJobBasket.Count != 0)
						{
							LogVerbose("Re-adding all jobs that were previously in the basket...");

							// hacky way to add multiple jobs that the user may have added as basket items before doing the sign in/confirmation process
							AppModel.AddToJobBasket(currentJobBasket);
						}
					}

					RunOnUiThread(() =>
						{
							if (t.IsFaulted || !t.Result)
							{
								// The failure toast appears only when the device reports a
								// connection and the fragment is still attached. The task is
								// cleared after either outcome.
								if (ConnectivityAwareMessageHandler.IsConnected && this.Activity != null)
								{
									Toast toast = Toast.MakeText(this.Activity, Resource.String.cannot_connect_to_jobserve, ToastLength.Long);
									toast.Show();
								}
							}
						
							this._signInTask = null;						
						});
				});
		}

		private void btnLogin_Click (object sender, EventArgs e)
		{
			Login();
		}
	}
}
