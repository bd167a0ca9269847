// Stand-in for the job board's candidate services: sign-in, saved searches and alerts, messages, job basket, push registration, application forms, CV upload and applying.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using LanvoTo.API;

namespace JobServer {
	public class CandidateDesk {
		const int MinUploadBytes = 1;
		const int MaxUploadBytes = 2097152;
		static readonly string[] UploadExtensions = { ".doc", ".docx", ".txt", ".rtf", ".pdf" };
		static readonly Dictionary<string, Tuple<Regex, string>> Formats = new Dictionary<string, Tuple<Regex, string>> {
			{ "email", Tuple.Create(new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$"), "Enter a valid e-mail address.") },
			{ "phone", Tuple.Create(new Regex(@"^\+?[0-9 ()-]{6,20}$"), "Enter a valid telephone number.") },
			{ "postcode", Tuple.Create(new Regex(@"^[A-Za-z0-9 -]{2,10}$"), "Enter a valid postcode.") }
		};

		class Upload {
			public string FieldID;
			public string FileName;
		}

		readonly Data _data;
		readonly JobBoard _board;
		readonly Dictionary<string, CandidateRecord> _tokens = new Dictionary<string, CandidateRecord>();
		readonly Dictionary<string, AndroidGCMRegistration> _pushRegistrations = new Dictionary<string, AndroidGCMRegistration>();
		readonly Dictionary<string, Upload> _uploads = new Dictionary<string, Upload>();
		int _nextID = 100;

		public CandidateDesk(Data data, JobBoard board) {
			_data = data;
			_board = board;
		}

		public void AddRoutes(IDictionary<string, Func<Call, object>> routes) {
			routes[Wire.Path("Client", "CandidateSignIn")] = c => SignIn(c.Arg<string>("email"), c.Arg<string>("password"));
			routes[Wire.Path("Client", "GetCurrentCandidateDetails")] = c => Details(Signed(c));
			routes[Wire.Path("Client", "GetJobBasket")] = c => new IDCollection(Signed(c).Basket);
			routes[Wire.Path("Client", "SetJobBasket")] = c => {
				var basket = c.Arg<IDCollection>("basket") ?? new IDCollection();
				Signed(c).Basket = new IDCollection(basket.Where(id => !string.IsNullOrWhiteSpace(id)).Distinct());
				return null;
			};
			routes[Wire.Path("Client", "GetSavedJobSearches")] = c => new SavedJobSearchCollection(Signed(c).Searches);
			routes[Wire.Path("Client", "CreateSavedJobSearch")] = c => CreateSearch(Signed(c), JobBoard.Required(c.Arg<SavedJobSearch>("search"), "search"));
			routes[Wire.Path("Client", "ModifySavedJobSearch")] = c => ModifySearch(Signed(c), JobBoard.Required(c.Arg<SavedJobSearch>("search"), "search"));
			routes[Wire.Path("Client", "DeleteSavedJobSearch")] = c => DeleteSearch(Signed(c), c.Arg<string>("id"));
			routes[Wire.Path("Client", "GetSavedSearchAlerts")] = c => new SavedJobSearchAlertConfigurationCollection(Signed(c).Alerts);
			routes[Wire.Path("Client", "SetSavedSearchAlerts")] = c => SetAlerts(Signed(c), c.Arg<SavedJobSearchAlertConfigurationCollection>("alerts") ?? new SavedJobSearchAlertConfigurationCollection());
			routes[Wire.Path("Client", "DeleteSavedSearchAlerts")] = c => {
				var ids = c.Arg<IDCollection>("savedSearchIDs") ?? new IDCollection();
				Signed(c).Alerts.RemoveAll(a => ids.Contains(a.SavedSearchID));
				return null;
			};
			routes[Wire.Path("Client", "GetMessages")] = c => {
				var includeRead = c.Arg<bool>("includeRead");
				return new MessageCollection(Signed(c).Messages.Where(m => includeRead || m.ReadUTC == null).OrderByDescending(m => m.CreatedUTC));
			};
			routes[Wire.Path("Client", "MarkMessagesRead")] = c => {
				var ids = c.Arg<IDCollection>("ids") ?? new IDCollection();
				var now = DateTime.UtcNow;
				foreach (var message in Signed(c).Messages.Where(m => ids.Contains(m.ID) && m.ReadUTC == null))
					message.ReadUTC = now;
				return null;
			};
			routes[Wire.Path("Client", "DeleteMessages")] = c => {
				var ids = c.Arg<IDCollection>("ids") ?? new IDCollection();
				Signed(c).Messages.RemoveAll(m => ids.Contains(m.ID));
				return null;
			};
			routes[Wire.Path("Client", "SetPushNotifyRegistration")] = c => SetPushRegistration(JobBoard.Required(c.Arg<AndroidGCMRegistration>("registration"), "registration"));
			routes[Wire.Path("Client", "DeletePushNotifyRegistration")] = c => {
				if (_pushRegistrations.Remove(c.Arg<string>("id") ?? ""))
					Console.WriteLine("Push registration {0} removed", c.Arg<string>("id"));
				return null;
			};
			routes[Wire.Path("Client", "GetApplicationFormFromUrl")] = c => {
				var job = _board.JobFromUrl(c.Arg<string>("url"));
				return new WebInteropJobApplicationForm {
					Form = job != null ? BuildForm(new IDCollection(new[] { job.Job.PermanentID }), Candidate(c)) : null,
					Success = job != null,
					TrackingInfo = _board.TrackingFromUrl(c.Arg<string>("url"))
				};
			};
			routes[Wire.Path("Client", "GetApplicationForm")] = c => GetForm(c.Arg<IDCollection>("jobIDs"), Candidate(c));
			routes[Wire.Path("Client", "UploadFile")] = c => UploadFile(c.Arg<string>("fieldID"), c.Arg<string>("fileName"), c.Arg<string>("content"));
			routes[Wire.Path("Client", "Apply")] = c => Apply(JobBoard.Required(c.Arg<JobApplicationForm>("form"), "form"), Candidate(c));
		}

		string NewID(string prefix) {
			return prefix + (_nextID++);
		}

		#region Candidate
		CandidateRecord Candidate(Call call) {
			CandidateRecord candidate;
			return call.Token != null && _tokens.TryGetValue(call.Token, out candidate) ? candidate : null;
		}

		CandidateRecord Signed(Call call) {
			var candidate = Candidate(call);
			if (candidate == null)
				throw new ApiException(Wire.ErrorKind.SignInRequired, call.Token == null ? "Sign in first." : "Your sign-in has expired; sign in again.");
			return candidate;
		}

		string SignIn(string email, string password) {
			var candidate = _data.Candidates.FirstOrDefault(c => c.Email.Equals((email ?? "").Trim(), StringComparison.OrdinalIgnoreCase));
			if (candidate == null || candidate.Password != password)
				throw new ApiException(Wire.ErrorKind.SignInRequired, "The e-mail address or password is not right.");
			var token = Guid.NewGuid().ToString("N");
			_tokens[token] = candidate;
			return token;
		}

		static Candidate Details(CandidateRecord candidate) {
			return new Candidate {
				DisplayName = candidate.Details["firstName"] + " " + candidate.Details["lastName"],
				EmailAddress = candidate.Email
			};
		}

		string SetPushRegistration(AndroidGCMRegistration registration) {
			if (string.IsNullOrEmpty(registration.RegistrationID))
				throw new ApiException(Wire.ErrorKind.Invalid, "The registration has no registration ID.");
			var existing = _pushRegistrations.FirstOrDefault(p => p.Value.RegistrationID == registration.RegistrationID && p.Value.ApplicationName == registration.ApplicationName);
			if (existing.Key != null)
				return existing.Key;
			var id = NewID("P");
			_pushRegistrations[id] = registration;
			Console.WriteLine("Push registration {0} for {1}", id, registration.ApplicationName);
			return id;
		}
		#endregion

		#region Saved searches, alerts and messages
		static SavedJobSearch FindSearch(CandidateRecord candidate, string id) {
			var search = candidate.Searches.FirstOrDefault(s => s.ID == id);
			if (search == null)
				throw new ApiException(Wire.ErrorKind.NotFound, "No saved search with ID " + id);
			return search;
		}

		static void CheckName(SavedJobSearch search) {
			if (string.IsNullOrWhiteSpace(search.Name))
				throw new ApiException(Wire.ErrorKind.Invalid, "A saved search needs a name.");
			search.Name = search.Name.Trim();
		}

		string CreateSearch(CandidateRecord candidate, SavedJobSearch search) {
			CheckName(search);
			search.ID = NewID("S");
			candidate.Searches.Add(search);
			return search.ID;
		}

		object ModifySearch(CandidateRecord candidate, SavedJobSearch search) {
			CheckName(search);
			var index = candidate.Searches.IndexOf(FindSearch(candidate, search.ID));
			candidate.Searches[index] = search;
			return null;
		}

		object DeleteSearch(CandidateRecord candidate, string id) {
			candidate.Searches.Remove(FindSearch(candidate, id));
			candidate.Alerts.RemoveAll(a => a.SavedSearchID == id);
			return null;
		}

		object SetAlerts(CandidateRecord candidate, SavedJobSearchAlertConfigurationCollection alerts) {
			foreach (var group in alerts.Where(a => a != null).GroupBy(a => a.SavedSearchID)) {
				var search = FindSearch(candidate, group.Key);
				var hadPush = candidate.Alerts.Any(a => a.SavedSearchID == search.ID && a is SavedJobSearchPushNotifyConfiguration);
				candidate.Alerts.RemoveAll(a => a.SavedSearchID == search.ID);
				candidate.Alerts.AddRange(group);
				if (!hadPush && group.Any(a => a is SavedJobSearchPushNotifyConfiguration))
					AddAlertMessage(candidate, search);
			}
			return null;
		}

		/// <summary>A saved search's first push alert: a message naming the search and how many jobs match it now.</summary>
		void AddAlertMessage(CandidateRecord candidate, SavedJobSearch search) {
			var count = _board.Matches(search).Count;
			if (count == 0)
				return;
			candidate.Messages.Add(new SavedSearchMessage {
				ID = NewID("M"),
				Text = string.Format(count == 1 ? "1 job matches your saved search \"{1}\"" : "{0} jobs match your saved search \"{1}\"", count, search.Name),
				CreatedUTC = DateTime.UtcNow,
				SavedSearchID = search.ID
			});
		}
		#endregion

		#region Application forms
		static string Attr(XElement e, string name) {
			return (string)e.Attribute(name);
		}

		static string FileFieldID(XElement cv) {
			return Attr(cv, "id") + "File";
		}

		FormField BuildField(XElement def, CandidateRecord candidate) {
			FormField field;
			switch (def.Name.LocalName) {
			case "Text":
				string text = null;
				if (candidate != null && Attr(def, "candidate") != null)
					candidate.Details.TryGetValue(Attr(def, "candidate"), out text);
				field = new FormTextField {
					Value = text != null ? new FormFieldTextValue { Text = text } : null
				};
				break;
			case "Selection":
				var values = new FormFieldSelectionValueCollection();
				values.AddRange(def.Elements("Option").Select(o => new FormFieldSelectionValue { ID = Attr(o, "id"), Text = Attr(o, "text") }));
				field = new FormSelectionField { AvailableValues = values };
				break;
			case "Group":
				field = new FormMultiField { Fields = new FormFieldCollection(def.Elements().Select(d => BuildField(d, candidate))) };
				break;
			case "CV":
				var cv = candidate != null && candidate.CV != null ? new FormFieldFileValue { ID = candidate.CV.ID, FileName = candidate.CV.FileName } : null;
				field = new FormCVField { Fields = new FormFieldCollection { new FormFileField { ID = FileFieldID(def), Text = Attr(def, "label"), Mandatory = (bool?)def.Attribute("mandatory") ?? false, FieldSubType = "cv", Value = cv } } };
				break;
			default:
				throw new InvalidDataException("Unknown form field " + def.Name);
			}
			field.ID = Attr(def, "id");
			field.Text = Attr(def, "label");
			field.Mandatory = (bool?)def.Attribute("mandatory") ?? false;
			return field;
		}

		JobApplicationForm BuildForm(IDCollection jobIDs, CandidateRecord candidate) {
			return new JobApplicationForm {
				JobIDs = jobIDs,
				Fields = new FormFieldCollection(_data.Form.Elements().Select(d => BuildField(d, candidate)))
			};
		}

		JobApplicationForm GetForm(IDCollection jobIDs, CandidateRecord candidate) {
			if (jobIDs == null || jobIDs.Count == 0)
				throw new ApiException(Wire.ErrorKind.Invalid, "No jobs to apply for.");
			var ids = new IDCollection();
			foreach (var id in jobIDs) {
				var job = _board.FindJob(id);
				if (job == null)
					throw new ApiException(Wire.ErrorKind.NotFound, "Job " + id + " is no longer available.");
				ids.Add(job.Job.PermanentID);
			}
			return BuildForm(ids, candidate);
		}

		FormFieldFileValue UploadFile(string fieldID, string fileName, string content) {
			if (fieldID == null || !_data.Form.Descendants("CV").Any(cv => FileFieldID(cv) == fieldID))
				throw new ApiException(Wire.ErrorKind.Invalid, "The form has no file field " + fieldID + ".");
			fileName = Path.GetFileName((fileName ?? "").Replace('\\', '/'));
			if (fileName.Length == 0)
				throw new ApiException(Wire.ErrorKind.Invalid, "The file has no name.");
			if (!UploadExtensions.Contains(Path.GetExtension(fileName).ToLowerInvariant()))
				throw new ApiException(Wire.ErrorKind.Invalid, "Only these kinds of file can be uploaded: " + string.Join(", ", UploadExtensions) + ".");
			byte[] bytes;
			try {
				bytes = Convert.FromBase64String(content ?? "");
			} catch (FormatException) {
				throw new ApiException(Wire.ErrorKind.Invalid, "The file's content is not base64.");
			}
			if (bytes.Length < MinUploadBytes)
				throw new ApiException(Wire.ErrorKind.Invalid, "The file is empty.");
			if (bytes.Length > MaxUploadBytes)
				throw new ApiException(Wire.ErrorKind.Invalid, "The file is larger than 2 MB.");
			var id = NewID("U");
			_uploads[id] = new Upload { FieldID = fieldID, FileName = fileName };
			return new FormFieldFileValue { ID = id, FileName = fileName };
		}

		static FormField FindField(string id, IEnumerable<FormField> fields) {
			foreach (var field in (fields ?? Enumerable.Empty<FormField>()).Where(f => f != null)) {
				if (field.ID == id)
					return field;
				var group = field as FormMultiField;
				var found = group != null ? FindField(id, group.Fields) : null;
				if (found != null)
					return found;
			}
			return null;
		}

		static void ClearFailures(IEnumerable<FormField> fields) {
			foreach (var field in (fields ?? Enumerable.Empty<FormField>()).Where(f => f != null)) {
				field.ValidationFailures = null;
				var group = field as FormMultiField;
				if (group != null)
					ClearFailures(group.Fields);
			}
		}

		static void Fail(FormField field, string failure) {
			if (field.ValidationFailures == null)
				field.ValidationFailures = new List<string>();
			field.ValidationFailures.Add(failure);
		}

		/// <summary>Checks the sent fields against the form's definition; false when a field fails (its failures are set) or is missing (added to errors).</summary>
		bool Validate(XElement def, IEnumerable<FormField> fields, List<string> errors) {
			var label = Attr(def, "label");
			var mandatory = (bool?)def.Attribute("mandatory") ?? false;
			var id = def.Name == "CV" ? FileFieldID(def) : Attr(def, "id");
			var field = FindField(id, fields);
			if (field == null) {
				errors.Add("The form has changed: \"" + label + "\" is missing. Fetch the form again.");
				return false;
			}
			switch (def.Name.LocalName) {
			case "Text":
				var textValue = field.Value as FormFieldTextValue;
				var text = textValue != null && textValue.Text != null ? textValue.Text.Trim() : "";
				var maxLength = (int?)def.Attribute("maxLength");
				Tuple<Regex, string> format;
				if (text.Length == 0) {
					if (mandatory)
						Fail(field, label + " is required.");
				} else if (maxLength.HasValue && text.Length > maxLength.Value) {
					Fail(field, label + " must be at most " + maxLength.Value + " characters long.");
				} else if (Attr(def, "format") != null && Formats.TryGetValue(Attr(def, "format"), out format) && !format.Item1.IsMatch(text)) {
					Fail(field, format.Item2);
				}
				break;
			case "Selection":
				var selection = field.Value as FormFieldSelectionValue;
				if (selection == null || selection.ID == null) {
					if (mandatory)
						Fail(field, "Choose an answer for \"" + label + "\".");
				} else if (!def.Elements("Option").Any(o => Attr(o, "id") == selection.ID)) {
					Fail(field, "Choose one of the answers listed for \"" + label + "\".");
				}
				break;
			case "Group":
				var ok = true;
				foreach (var child in def.Elements())
					ok &= Validate(child, fields, errors);
				return ok;
			case "CV":
				var file = field.Value as FormFieldFileValue;
				Upload upload;
				if (file == null || file.ID == null) {
					if (mandatory)
						Fail(field, "Upload your CV.");
				} else if (!_uploads.TryGetValue(file.ID, out upload) || upload.FieldID != id || upload.FileName != file.FileName) {
					Fail(field, "Your CV was not found on the server; upload it again.");
				}
				break;
			}
			return field.ValidationFailures == null;
		}

		JobApplicationResult Apply(JobApplicationForm form, CandidateRecord candidate) {
			ClearFailures(form.Fields);
			var errors = new List<string>();
			if (form.JobIDs == null || form.JobIDs.Count == 0)
				errors.Add("The form names no job to apply for.");
			else
				errors.AddRange(form.JobIDs.Where(id => _board.FindJob(id) == null).Select(id => "Job " + id + " is no longer available."));
			var ok = true;
			foreach (var def in _data.Form.Elements())
				ok &= Validate(def, form.Fields, errors);
			form.Errors = errors.Count > 0 ? errors : null;
			if (!ok || errors.Count > 0)
				return new JobApplicationResult { Success = false, ApplicationForm = form };

			Console.WriteLine("Application received for {0} from {1}", string.Join(", ", form.JobIDs), candidate != null ? candidate.Email : "a guest");
			if (candidate != null) {
				candidate.Basket.RemoveAll(id => form.JobIDs.Contains(id, StringComparer.OrdinalIgnoreCase));
				var cv = form.OfType<FormCVField>().SelectMany(f => f).OfType<FormFileField>().Select(f => f.Value as FormFieldFileValue).FirstOrDefault(v => v != null && v.ID != null);
				if (cv != null)
					candidate.CV = cv;
			}
			return new JobApplicationResult { Success = true };
		}
		#endregion
	}
}
