/*
 * Loads a job application form for the job IDs passed in the launching intent, builds input views
 * for its fields at run time, and posts the completed form. OnCreated either restores the form
 * from saved-state JSON or calls FetchAndBindForm, which leads to BindToForm, then
 * AddFieldsForForm, then CreateControls. Handlers attached to each input write edits straight back
 * into the shared _form. The apply action calls SendApplication. On success it records the
 * application locally and finishes with the job IDs. On failure it replaces _form with the form
 * the server returned and redraws it. Generated views are tracked in _lastCreatedViews so
 * DisposeCreatedViews can detach their handlers before the next rebuild.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;

using com.lanvoto.app.Fragments;
using com.lanvoto.app.Views;

using LanvoTo.API;

using LegacyBar.Library;
using LegacyBar.Library.BarActions;

using Uri = Android.Net.Uri;

namespace com.lanvoto.app.Activities
{
	[Preserve(AllMembers = true), Activity(Label = "@string/ActivityLabel_Apply")]
	public partial class Apply : BaseFragmentActivity
	{
		/// <summary>
		/// Shared across instances; the flag is true only between this activity's resume and pause.
		/// </summary>
		internal static readonly ActivityTracker Tracker = new ActivityTracker();
		protected override void TrackResumed() { Tracker.IsActive = true; }
		protected override void TrackPaused() { Tracker.IsActive = false; }

		protected override bool HasBottomActionBar { get { return true; } }

		private void EnableDisableApplyAction(bool enabled)
		{
			// Reading Value builds the action on first use; OnCreated reads it before any path
			// here can run.
			BottomActionBar.EnableDisableActionButton(_applyAction.Value, enabled);
		}
		#region Dispose
		protected override void Dispose(bool disposing)
		{
			// Generated views are released only on an explicit dispose, not during finalization.
			base.Dispose(disposing);

			if (disposing)
			{
				DisposeCreatedViews();
			}
		}
		#endregion
		#region private vars
		public const string IntentDataHost = "Apply";
		public const string BundleArg_JobIDs = "jobIDs";
		/// <summary>
		/// Dynamic inputs get view IDs from 500 upward, so the first input is 500 and the next 501.
		/// ChooseFile sends this ID to the file picker, and OnActivityResult uses it to find the
		/// UploadControl again.
		/// </summary>
		private const int DynControlIDBase = 500;
		private const int ChooseFileRequestCode = 10;
		/// <summary>
		/// Shared by fetching, binding, the input handlers and sending; a failed send replaces it
		/// with the server's returned form.
		/// </summary>
		private JobApplicationForm _form;
		/// <summary>
		/// Set by a failed fetch and read by the IsGettingForm setter to choose between the error
		/// text and the questions panel.
		/// </summary>
		private Exception _exception;
		private bool _isGettingForm;
		private string[] _jobIDs;
		#endregion
		#region UI members
		TextView _txtApplyingFor;
		TextView _txtApplyingForExtra;
		TextView _txtGeneralError;
		LinearLayout _pnlInProgress;
		TextView _txtErrorFetchingForm;
		LinearLayout _pnlQuestions;
		LinearLayout _pnlMandatory;
		LinearLayout _pnlOptional;
		LinearLayout _pnlMandatoryQuestions;
		LinearLayout _pnlOptionalQuestions;
		TextView _lblInProgress;
		ProgressBar _prgProgress;
		#endregion
		#region private methods
		/// <summary>
		/// Gets or sets a value indicating whether this instance is getting form.
		/// </summary>
		/// <value><c>true</c> if this instance is getting form; otherwise, <c>false</c>.</value>
		private bool IsGettingForm { get { return _isGettingForm; } set {
				// Runs only on a real change, so callers must set _exception before setting this
				// to false.
				if (_isGettingForm != value)
				{
					_isGettingForm = value;
					// The setter can run after an await off the UI thread, so the view changes are
					// marshalled.
					RunOnUiThreadIfRequired(() =>
						{
							if (value)
							{
								_pnlInProgress.Visibility = ViewStates.Visible;
								_prgProgress.Visibility = ViewStates.Visible;
								_lblInProgress.SetText(Resource.String.app__Apply_InProgress_Text);
								_txtErrorFetchingForm.Visibility = ViewStates.Gone;
								_pnlQuestions.Visibility = ViewStates.Gone;
								EnableDisableApplyAction(false);
							}
							else
							{
								_pnlInProgress.Visibility = ViewStates.Gone;
								if(_exception != null)
								{
									// error
									_txtErrorFetchingForm.Visibility = ViewStates.Visible;
									_pnlQuestions.Visibility = ViewStates.Gone;
									EnableDisableApplyAction(false);
								}
								else
								{
									_txtErrorFetchingForm.Visibility = ViewStates.Gone;
									_pnlQuestions.Visibility = ViewStates.Visible;
									EnableDisableApplyAction(true);
								}
							}
						});
				}
			}
		}
		#endregion
		#region Protected

		
		protected override int GetContentViewID()
		{
			return Resource.Layout.activity_apply;
		}

		Lazy<ActionLegacyBarAction> _applyAction;
		/// <summary>
		/// Last sign-in state this activity saw; OnResume compares it with the current state to
		/// detect sign-in or sign-out.
		/// </summary>
		bool _loggedInOnLaunch;
		/// <summary>
		/// Set when the Candidate activity returns, so the next OnResume reloads without asking
		/// first.
		/// </summary>
		bool _suppressReloadPromptAfterSignIn;
		/// <summary>
		/// Makes the sign-in prompt appear at most once per activity creation.
		/// </summary>
		bool _shouldCheckForSignInPrompt;
		
		protected override void OnCreated(Bundle bundle)
		{
			_shouldCheckForSignInPrompt = true;
			_loggedInOnLaunch = AppModel.SignedInCandidate != null;
			
			// The click hides the questions, shows single- or multiple-job progress text, then
			// starts SendApplication. SendApplication is async void, so the click returns at its
			// first await.
			_applyAction = new Lazy<ActionLegacyBarAction>(() => new ActionLegacyBarAction(this, () =>
			                                                                                {
			                                                                                	EnableDisableApplyAction(false);

			                                                                                	if (_form.JobIDs.Count > 1)
			                                                                                	{
			                                                                                		_lblInProgress.SetText(Resource.String.app__Apply_InProgress_Text_MultipleJobs);
			                                                                                	}
			                                                                                	else
			                                                                                	{
			                                                                                		_lblInProgress.SetText(Resource.String.app__Apply_InProgress_Text_SingleJob);
			                                                                                	}
			                                                                                	_prgProgress.Visibility = ViewStates.Visible;
			                                                                                	_pnlInProgress.Visibility = ViewStates.Visible;
			                                                                                	_pnlQuestions.Visibility = ViewStates.Gone;

				SendApplication();

			}, 
			                                                                              Resource.Drawable.location_actions_apply_active));
			
			// Reading Value here creates the action before any EnableDisableApplyAction call.
			BottomActionBar.AddAction(_applyAction.Value);
			
			_jobIDs = Intent.GetStringArrayExtra(BundleArg_JobIDs);


			// A missing or empty job ID array ends the activity as canceled, and the return skips
			// view lookup.
			if ((_jobIDs == null)
				|| (_jobIDs.Length == 0))
			{
				SetResult(Result.Canceled);
				// should actually close if trying to apply without job IDs
				Finish();
				return;
			}

			#region form UI setup
			// These lookups must come before any fetch or binding, because the IsGettingForm
			// setter and the binders use these fields.
			FetchView(ref _txtApplyingFor, Resource.Id.app__Apply_txtApplyingFor);
			FetchView(ref _txtApplyingForExtra, Resource.Id.app__Apply_txtApplyingForExtra);
			FetchView(ref _txtGeneralError, Resource.Id.app__Apply_txtGeneralError);
			FetchView(ref _pnlInProgress, Resource.Id.app__Apply_pnlInProgress);
			FetchView(ref _pnlQuestions, Resource.Id.app__Apply_Questions);
			FetchView(ref _pnlMandatory, Resource.Id.app__Apply_MandatoryPanel);
			FetchView(ref _pnlMandatoryQuestions, Resource.Id.app__Apply_MandatoryQuestions);
			FetchView(ref _pnlOptional, Resource.Id.app__Apply_OptionalPanel);
			FetchView(ref _pnlOptionalQuestions, Resource.Id.app__Apply_OptionalQuestions);
			FetchView(ref _prgProgress, Resource.Id.app__Apply_prgInProgress);
			FetchView(ref _lblInProgress, Resource.Id.app__Apply_lblInProgress);
			FetchView(ref _txtErrorFetchingForm, Resource.Id.app__Apply_txtErrorFetchingForm);
			
			#endregion
			// form with stored data?
			if (bundle != null)
			{
				// Saved state from OnSaveInstanceState skips the network fetch. The tracking
				// override is reapplied, and the UI is set directly, leaving IsGettingForm false.
				string formJson = bundle.GetString("_form");
				if (formJson != null)
				{
					_form = formJson.FromString<JobApplicationForm>();
					if (TrackingInfoOverride != null)
						_form.ApplicationSource = TrackingInfoOverride;
					
					_pnlInProgress.Visibility = ViewStates.Gone;
					_txtErrorFetchingForm.Visibility = ViewStates.Gone;
					_pnlQuestions.Visibility = ViewStates.Visible;
					EnableDisableApplyAction(true);
					
					BindToForm();
					return;
				}
			}

			// new form
			FetchAndBindForm();
		}
		protected override void OnResume()
		{
			base.OnResume();

			// Example: launched anonymously, then signed in through the Candidate activity.
			// OnActivityResult sets the suppress flag, so this reloads without the dialog. A
			// sign-in made elsewhere asks first, and a sign-out reloads as anonymous.
			bool signedIn = AppModel.SignedInCandidate != null;

			if (signedIn && !_loggedInOnLaunch)
			{
				_loggedInOnLaunch = true;
				if (!_suppressReloadPromptAfterSignIn)
				{
					// prompt to reload form
					var frag = new ConfirmDialogFragment(Resource.String.dialog__confirm_generic_title, Resource.String.dialog__confirm_generic_message, Resource.String.dialog__confirm_reload_yes, Resource.String.dialog__confirm_reload_no, 0, true);
					frag.Ok += (o, e) => {
						FetchAndBindForm();
					};
					frag.Show(SupportFragmentManager, "dialog");
				}
				else
				{
					_suppressReloadPromptAfterSignIn = false;
					FetchAndBindForm();
				}
			}
			else if (!signedIn && _loggedInOnLaunch)
			{
				_loggedInOnLaunch = false;
				// reload form as anon
				FetchAndBindForm();
			}
		}
		private async void SendApplication()
		{
			// At most one CV field is expected, holding at most one file field; SingleOrDefault
			// throws on more than one.
			var cvField = _form.OfType<FormCVField>().SingleOrDefault();
			bool cvUploaded = false;
			// Captured before the await, so the CV prompt reflects sign-in state at send time.
			bool signedIn = AppModel.Instance.SignedInCandidate != null;
			if (cvField != null)
			{
				var fileField = cvField.OfType<FormFileField>().SingleOrDefault();
				if (fileField != null)
				{
					var fileValue = fileField.Value as FormFieldFileValue;
					if (fileValue != null)
					{
						// Counts as uploaded only when the file value has both an ID and a file
						// name.
						cvUploaded = (fileValue.ID != null) && (fileValue.FileName != null);
					}
				}
			}

			var result = default(JobApplicationResult);

			try
			{
				// If the call throws, a toast is shown and the current _form is redrawn with the
				// general error visible.
				result = await APIClient.Client.Apply(_form);
			}
			catch (Exception)
			{// failed to send
				RunOnUiThreadIfRequired(() =>
				                        {
				                        	Toast.MakeText(this, "Request to send application failed.  Please try again.", ToastLength.Short).Show();
					ShowFormUIAfterSend();
				});
				return;
			}
			#region Success
			if (result.Success)
			{
				RunOnUiThreadIfRequired(() =>
				                        {
				                        	// Both labels here are shown in the in-progress panel,
				                        	// which is still visible from the apply click.
				                        	_prgProgress.Visibility = ViewStates.Invisible; //to keep height
				                        	if (_form.JobIDs.Count > 1)
				                        	{
				                        		_lblInProgress.SetText(Resource.String.app__Apply_Complete_MultipleJobs);
				                        	}
				                        	else
				                        	{
				                        		_lblInProgress.SetText(Resource.String.app__Apply_Complete_SingleJob);
				                        	}
				                        });
				// remove from basket; the application is recorded even when the server's basket is not updated
				try
				{
					// A failure here is only logged, so local recording and finishing still
					// happen.
					await AppModel.RemoveFromJobBasket(_form.JobIDs);
				}
				catch (Exception ex)
				{
					Logger.LogException(ex);
				}

				// Each job is recorded locally in turn, then the answers are stored so
				// AssignQuestionAnswers can refill them on later forms.
				foreach (var job in _form.JobIDs)
				{
					await SQLiteData.Instance.InsertOrUpdateJobApplication(job);
				}

				await SQLiteData.Instance.StoreQuestionsAnswers(_form);

				// The CV prompt appears only when signed in with an uploaded CV and the prompt has
				// not been turned off. Ok and Cancel share one handler, so the activity returns
				// its result either way.
				if (signedIn && cvUploaded && !ClientSettings.GetLocal("cvuploadnotified", false))
				{
					// add invite to upload cv
					var cvUploadedDialog = new ConfirmDialogFragment(Resource.String.cvuploaded_title, Resource.String.cvuploaded_message, Android.Resource.String.Ok, 0, Resource.String.cvuploaded_yes, true);

					EventHandler<DialogClickEventArgs> dlgClick = (o, e) =>
					{
						// A null checkbox state counts as unchecked, so the prompt stays enabled.
						bool showDialogAgain = (cvUploadedDialog.chkDontRemindChecked ?? false) == false;
						if (!showDialogAgain)
							ClientSettings.SetLocal("cvuploadnotified", true, true);

						// The caller receives the applied job IDs and, when the server
						// auto-registered the user, an autoRegistered flag.
						var resultData = new Intent();
						resultData.PutExtra(BundleArg_JobIDs, _form.JobIDs.ToArray());
						if (result.AutoRegistrationResult != null)
							resultData.PutExtra("autoRegistered", true);
						
						SetResult(Result.Ok, resultData);
						Finish();
					};

					cvUploadedDialog.Ok += dlgClick;
					cvUploadedDialog.Cancel += dlgClick;
					cvUploadedDialog.Show(SupportFragmentManager, "cvuploaded");
				}
				else
				{
					var resultData = new Intent();
					resultData.PutExtra(BundleArg_JobIDs, _form.JobIDs.ToArray());
					if (result.AutoRegistrationResult != null)
						resultData.PutExtra("autoRegistered", true);
					
					SetResult(Result.Ok, resultData);
					Finish();
				}
			}
			#endregion
			#region Failure
			else
			{
				RunOnUiThreadIfRequired(() =>
				                        {
				                        	// The server's form carries the validation failures,
				                        	// which CreateControls shows above each field.
				                        	_form = result.ApplicationForm;
					ShowFormUIAfterSend();
				});
			}
			#endregion
		}
		private void ShowFormUIAfterSend()
		{
			_pnlMandatoryQuestions.RemoveAllViews();
			_pnlOptionalQuestions.RemoveAllViews();

			_txtGeneralError.Visibility = ViewStates.Visible;

			AddFieldsForForm();

			EnableDisableApplyAction(true);

			_pnlInProgress.Visibility = ViewStates.Gone;
			_lblInProgress.SetText(Resource.String.app__Apply_InProgress_Text);
			_pnlQuestions.Visibility = ViewStates.Visible;
		}
		protected override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);
			if (_form != null)
			{
				// Serialized under the same key OnCreated reads back.
				outState.PutString("_form", APITypes.ToString(_form));
			}
		}




		private async Task FetchAndBindForm()
		{
			// Clearing the error first keeps a previous failure from hiding a successful reload.
			_exception = null;
			IsGettingForm = true;
			try
			{	// get form - maybe not safe
				_form = await APIClient.Client.GetApplicationForm(_jobIDs);
				if (TrackingInfoOverride != null)
					_form.ApplicationSource = TrackingInfoOverride;
			}
			catch (Exception ex)
			{
				// The exception is recorded before IsGettingForm turns false, so the setter shows
				// the error text instead of the questions.
				_exception = ex;
				IsGettingForm = false;
				return;
			}
			// On success BindToForm turns IsGettingForm off.
			await BindToForm();
		}

		/// <summary>
		/// Uses form and second job to set up display
		/// </summary>
		/// <returns>The to form.</returns>
		async private Task BindToForm()
		{
			Job firstJob = default(Job);

			try
			{
				// The header is built from the first intent job ID. With more than one job the
				// title becomes fixed text, but the company and location still come from the first
				// job. Any failure is swallowed and leaves the header as laid out.
				firstJob = await APIClient.JobService.GetJob(_jobIDs[0]);
				RunOnUiThreadIfRequired(() =>
				                        {
				                        	var underlinedTitle = new SpannableString(_form.JobIDs.Count > 1 ? "applying for multiple jobs" : firstJob.Title);
					underlinedTitle.SetSpan(new UnderlineSpan(), 0, underlinedTitle.Length(), SpanTypes.ExclusiveExclusive);
					_txtApplyingFor.SetText(underlinedTitle, TextView.BufferType.Spannable);
					var company = firstJob.Agency.Name;
					var location = firstJob.AdvertisedLocation.Entity.Name;
					
					_txtApplyingForExtra.Text = String.Format("{0} - {1}", company, location);
				});
			}
			catch (Exception)
			{
			}

			// assign form values
			await SQLiteData.Instance.AssignQuestionAnswers(_form);

			// draw UI
			RunOnUiThreadIfRequired(() =>
			                        {
			                        	// Controls are added before IsGettingForm turns false, so
			                        	// the questions panel appears already populated.
			                        	AddFieldsForForm();
			                        	IsGettingForm = false;
			                        	

				// ask to sign in?
				if (_shouldCheckForSignInPrompt && (AppModel.SignedInCandidate == null))
				{
					_shouldCheckForSignInPrompt = false;
					// check if notify disabled
					if (ClientSettings.GetLocal("noSignInPrompt", false) == false)
					{
						var frag = new ConfirmDialogFragment(Resource.String.dialog__confirm_generic_title, Resource.String.dialog__confirm_generic_message, Resource.String.dialog__confirm_generic_yes, Resource.String.dialog__confirm_generic_no, Resource.String.prompt__dont_show_again);

						frag.Ok += (o, e) => {
							if (frag.chkDontRemindChecked ?? false)
								ClientSettings.SetLocal("noSignInPrompt", true, true);
							// The result returns through OnActivityResult under
							// CandActivityRequestCode, which suppresses the reload prompt.
							var intent = new Intent(this, typeof(Candidate));
							intent.AddFlags(ActivityFlags.ReorderToFront);
							intent.PutExtra("forsignin", true);
							StartActivityForResult(intent, Candidate.CandActivityRequestCode);
						};
						frag.Cancel += (o, e) => {
							if (frag.chkDontRemindChecked ?? false)
								ClientSettings.SetLocal("noSignInPrompt", true, true);
						};
						frag.Show(SupportFragmentManager, "dialog");
					}
				}
			});
		}

		/// <summary>
		/// Helper to allow clients to check for errors - from within or without recursion
		/// </summary>
		/// <param name="form"></param>
		/// <returns></returns>
		private bool HasErrors(JobApplicationForm form)
		{
			// True if the form has form-level errors or any field, at any nesting depth, has
			// validation failures. Example: a multi field holding one text field with one failure
			// gives true.
			if (form.Errors.NotNullAndAny())
				return true;
			return HasErrors(form.Fields);
		}
		/// <summary>
		/// Helper to allow clients to check for errors - from within or without recursion
		/// </summary>
		/// <param name="fields"></param>
		/// <returns></returns>
		private bool HasErrors(IEnumerable<FormField> fields)
		{
			if (fields == null)
				return false;
			foreach (var f in fields)
			{
				if (HasErrors(f))
					return true;
			}
			return false;
		}
		/// <summary>
		/// Helper to allow clients to check for errors - from within or without recursion
		/// </summary>
		/// <param name="field"></param>
		/// <returns></returns>
		private bool HasErrors(FormField field)
		{
			if (field == null)
				return false;
			var multiField = field as FormMultiField;
			if (multiField != null)
			{
				// A multi field is judged only by its children, not by its own failures.
				return HasErrors(multiField.Fields);
			}

			return field.ValidationFailures != null && field.ValidationFailures.Count > 0;
		}



		/// <summary>
		/// One record per generated view. The panel flag picks mandatory or optional, BoundField is
		/// set only for inputs, and ChangedHandler keeps the exact delegate so it can be detached
		/// later.
		/// </summary>
		class CreatedView
		{
			public View View;
			public bool InMandatoryPanel;
			public FormField BoundField;
			public object ChangedHandler;
		}

		List<CreatedView> _lastCreatedViews;

		private void AddFieldsForForm()
		{
			var targetViews = new List<CreatedView>();
			var bindAfterCreation = new List<CreatedView>(targetViews.Count);
			// cleanup
			DisposeCreatedViews();

			CreateControls(targetViews, DynControlIDBase);
			_lastCreatedViews = targetViews;
			bool mandatoryUIExists = false;
			bool optionalUIExists = false;
			foreach (var v in targetViews)
			{
				if (v.InMandatoryPanel)
				{
					_pnlMandatoryQuestions.AddView(v.View);
					if (!mandatoryUIExists)
						mandatoryUIExists = true;
				}
				else
				{
					_pnlOptionalQuestions.AddView(v.View);
					if (!optionalUIExists)
						optionalUIExists = true;
				}
				// Spinners are bound after being added to a panel, from the field's stored value.
				if (v.View is Spinner && v.BoundField != null)
					bindAfterCreation.Add(v);
			}
			foreach (var toBind in bindAfterCreation)
			{
				BindFieldToInput((FormSelectionField)toBind.BoundField, (Spinner)toBind.View);
			}
			// A panel with no generated views is hidden.
			_pnlMandatory.Visibility = mandatoryUIExists ? ViewStates.Visible : ViewStates.Gone;
			_pnlOptional.Visibility = optionalUIExists ? ViewStates.Visible : ViewStates.Gone;
		}

		/// <summary>
		/// Depth-first search by ID that descends into any field enumerable as FormField. A null ID
		/// returns null.
		/// </summary>
		private FormField FindField(string fieldID, IEnumerable<FormField> fields)
		{
			if (fieldID == null)
				return null;
			foreach (var f in fields.Where(f => f != null))
			{
				if (fieldID.Equals(f.ID))
					return f;
				var subSet = f as IEnumerable<FormField>;
				if (subSet != null)
				{
					var found = FindField(fieldID, subSet);
					if (found != null)
						return found;
				}
			}
			return null;
		}

		internal void ChooseFile(UploadControl requestor)
		{
			var intent = new Intent(this, typeof(FilePicker));
			// The requesting control's view ID goes out with the intent so the result can be
			// routed back. Size is limited to 1 to 2097152 bytes (2 × 1024 × 1024), with fixed
			// extensions, starting in the last directory used.
			intent.PutExtra("controlID", requestor.Id);
			intent.PutExtra("minfilesize", 1);
			intent.PutExtra("maxfilesize", 2097152);
			intent.PutExtra("initialdirectory", ClientSettings.GetLocal<string>("uploadInitialDirectory"));
			intent.PutExtra("allowedextensions", new string[] { ".doc", ".docx", ".txt", ".rtf", ".pdf" });
			StartActivityForResult(intent, Apply.ChooseFileRequestCode);
		}

		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);
			// Any return from the Candidate activity sets the flag, whatever its result code.
			if (requestCode == Candidate.CandActivityRequestCode)
			{	// candidate signed in
				_suppressReloadPromptAfterSignIn = true;
			}
			if ((requestCode == ChooseFileRequestCode) && (resultCode == Result.Ok) && (data != null))
			{
				string filename = data.GetStringExtra("filename");
				// The chosen directory is remembered for the next ChooseFile.
				ClientSettings.SetLocal("uploadInitialDirectory", data.GetStringExtra("directory"), true);

				// A value of -1 means the picker returned no control ID.
				int fileControlID = data.GetIntExtra("controlID", -1);

				if ((filename != null) && (fileControlID != -1))
				{
					// get our file control that needs binding
					var uploadControl = default(UploadControl);
					FetchView(ref uploadControl, fileControlID);
					if (uploadControl != null)
					{
						uploadControl.PerformUpload(filename);
					}
				}
			}
		}

		/// <summary>
		/// Disposes each view's Tag and the view itself, after detaching its handler by casting the
		/// stored ChangedHandler. UploadControls store no handler, so only EditText and Spinner
		/// handlers are removed.
		/// </summary>
		private void DisposeCreatedViews()
		{
			if (_lastCreatedViews != null)
			{
				foreach (var v in _lastCreatedViews)
				{
					if (v.View != null)
					{
						if (v.View.Tag != null)
							v.View.Tag.Dispose();
						var edit = v.View as EditText;
						if (edit != null)
							edit.AfterTextChanged -= v.ChangedHandler as EventHandler<AfterTextChangedEventArgs>;
						else
						{
							var spinner = v.View as Spinner;
							if (spinner != null)
								spinner.ItemSelected -= v.ChangedHandler as EventHandler<AdapterView.ItemSelectedEventArgs>;
						}
						v.View.Dispose();
						v.View = null;
					}
				}
				_lastCreatedViews = null;
				GC.Collect();
			}
		}

		/// <summary>
		/// Clears the panels, then creates a label, the validation failures and an input for each field of the form, in order, into targetViews;
		/// inputs get view IDs from nextID on. Returns the next free view ID.
		/// </summary>
		int CreateControls(List<CreatedView> targetViews, int nextID)
		{
			_pnlMandatoryQuestions.RemoveAllViews();
			_pnlOptionalQuestions.RemoveAllViews();
			// Passing null as the panel flag makes each top-level field choose its panel from its
			// own Mandatory.
			return CreateControls(targetViews, nextID, _form.Fields, null);
		}

		int CreateControls(List<CreatedView> targetViews, int nextID, IEnumerable<FormField> fields, bool? inMandatoryPanel)
		{
			if (fields == null)
				return nextID;
			foreach (var field in fields.Where(f => f != null))
			{
				// Children of a multi field inherit their parent's panel. For example, a mandatory
				// child of an optional multi field goes in the optional panel.
				bool mandatory = inMandatoryPanel ?? field.Mandatory;
				if (!string.IsNullOrEmpty(field.Text))
				{
					var label = new TextView(this);
					label.Text = field.Text;
					targetViews.Add(new CreatedView { InMandatoryPanel = mandatory, View = label });
				}
				AddValidationFailures(targetViews, mandatory, field);

				var multiField = field as FormMultiField;
				if (multiField != null)
				{
					// A multi field gets its label and failures but no input of its own; its
					// children take the following IDs.
					nextID = CreateControls(targetViews, nextID, multiField.Fields, mandatory);
					continue;
				}

				var created = new CreatedView { InMandatoryPanel = mandatory, BoundField = field };
				var textField = field as FormTextField;
				var selectionField = field as FormSelectionField;
				var fileField = field as FormFileField;
				if (textField != null)
				{
					var input = new EditText(this);
					var textValue = textField.Value as FormFieldTextValue;
					// A missing value or null text shows as empty.
					input.Text = textValue != null ? textValue.Text ?? "" : "";
					var handler = Create_input_AfterTextChanged(textField);
					input.AfterTextChanged += handler;
					created.View = input;
					created.ChangedHandler = handler;
				}
				else if (selectionField != null)
				{
					var spinner = new Spinner(this);
					// A blank entry at position 0 stands for no selection, so list position n maps
					// to AvailableValues[n - 1].
					var items = new List<string> { "" };
					items.AddRange(selectionField.AvailableValues.Select(v => v.Text));
					spinner.Adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem, Android.Resource.Id.Text1, items);
					var handler = Create_spinner_ItemSelected(selectionField);
					spinner.ItemSelected += handler;
					created.View = spinner;
					created.ChangedHandler = handler;
				}
				else if (fileField != null)
				{
					// Inflated with the panel for layout parameters but not attached, since
					// AddFieldsForForm adds it to the right panel.
					var upload = (UploadControl)LayoutInflater.Inflate(Resource.Layout.UploadControl, _pnlQuestions, false);
					upload.AttachToField(fileField);
					created.View = upload;
				}
				else
				{
					// Other field types get only their label and failures, and use no view ID.
					continue;
				}
				// Example: a text field then a selection field, starting from 500, get IDs 500 and
				// 501, and 502 is returned.
				created.View.Id = nextID++;
				targetViews.Add(created);
			}
			return nextID;
		}

		/// <summary>
		/// Adds one inflated error view per failure message, in the same panel as the field.
		/// </summary>
		void AddValidationFailures(List<CreatedView> targetViews, bool? inMandatoryPanel, FormField field)
		{
			var errorText = default(TextView);
			if (field.ValidationFailures != null && field.ValidationFailures.Count > 0)
			{
				foreach (var failMsg in field.ValidationFailures)
				{
					errorText = (TextView)LayoutInflater.Inflate(Resource.Layout.control_apply_error_text, _pnlQuestions, false);
					errorText.Text = failMsg;
					targetViews.Add(new CreatedView { InMandatoryPanel = inMandatoryPanel ?? field.Mandatory, View = errorText });
				}
			}
		}

		EventHandler<AdapterView.ItemSelectedEventArgs> Create_spinner_ItemSelected(FormSelectionField selectionField)
		{
			selectionField.ThrowIfNull("selectionField");
			return (o, e) =>
			{
				// get or create selection value
				var selValue = selectionField.Value as FormFieldSelectionValue;
				if (selValue == null)
				{
					selectionField.Value = selValue = new FormFieldSelectionValue();
				}
				// update
				var pos = e.Position;
				// Example: position 2 stores the ID and text of AvailableValues[1]; position 0
				// clears both to null.
				selValue.ID = pos == 0 ? null : selectionField.AvailableValues[pos - 1].ID;
				selValue.Text = pos == 0 ? null : selectionField.AvailableValues[pos - 1].Text;
			};
		}



		EventHandler<AfterTextChangedEventArgs> Create_input_AfterTextChanged(FormTextField textField)
		{
			textField.ThrowIfNull("textField");
			return (o, e) =>
			{
				// get or create text field value
				var textVal = textField.Value as FormFieldTextValue;
				if (textVal == null)
				{
					textField.Value = textVal = new FormFieldTextValue();
				}
				// update
				textVal.Text = ((EditText)o).Text;
			};
		}




		void BindFieldToInput(FormSelectionField field, Spinner spinner)
		{
			if (field.Value is FormFieldSelectionValue)
			{
				var selValue = field.Value as FormFieldSelectionValue;
				if (selValue != null)
				{
					// Matches the stored ID against each available value with an invariant-culture
					// comparison.
					var matched = field.AvailableValues.FirstOrDefault(fsv => StringComparer.InvariantCulture.Equals(fsv.ID, selValue.ID));
					if (matched != null)
					{
						var index = field.AvailableValues.IndexOf(matched);
						// The +1 skips the blank entry at position 0.
						spinner.SetSelection(index + 1);// ensure correct visual representation (the first item is "none")
						return;
					}
				}
			}
			// With no stored value or no matching ID, the blank entry is selected.
			spinner.SetSelection(0);// default
		}
		#endregion
	}
}
