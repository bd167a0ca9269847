using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace LanvoTo.API {
	/// <summary>
	/// The wire format between LanvoTo.API's client and the job server.
	/// A call is POST {base}/{Service}/{Method} with a body &lt;Call&gt;&lt;Arg name="..."&gt;...&lt;/Arg&gt;&lt;/Call&gt;:
	/// an API object as its DataContract XML (APITypes), a scalar as text (XmlConvert), null as &lt;Arg name=".." null="true"/&gt;.
	/// Header: TokenHeader (the signed-in candidate's token).
	/// Reply: 200 with WriteResult(result) (DataContract XML, scalars too; empty body for void),
	/// or StatusCode(kind) with WriteError(kind, message). The server may set RequestIDHeader.
	/// [C] = needs TokenHeader of a signed-in candidate, else SignInRequired.
	///
	/// Client/GetSessionID() -> string
	/// Client/GetCurrentVersion() -> WebServiceVersion (a new one when the server's code or data changes)
	/// Client/CandidateSignIn(email: string, password: string) -> string (token; wrong credentials: SignInRequired)
	///     a token stays valid until the server stops; a call with an unknown token answers SignInRequired (the client then signs out)
	/// Client/GetCurrentCandidateDetails() -> Candidate [C]
	/// Client/GetJobBasket() -> IDCollection [C]
	/// Client/SetJobBasket(basket: IDCollection) -> void [C]
	/// Client/GetSavedJobSearches() -> SavedJobSearchCollection [C]
	/// Client/CreateSavedJobSearch(search: SavedJobSearch) -> string (new ID) [C]
	/// Client/ModifySavedJobSearch(search: SavedJobSearch) -> void (by search.ID) [C]
	/// Client/DeleteSavedJobSearch(id: string) -> void (its alerts go too) [C]
	/// Client/GetSavedSearchAlerts() -> SavedJobSearchAlertConfigurationCollection [C]
	/// Client/SetSavedSearchAlerts(alerts: SavedJobSearchAlertConfigurationCollection) -> void
	///     (for each SavedSearchID present, that search's alerts become the given ones) [C]
	/// Client/DeleteSavedSearchAlerts(savedSearchIDs: IDCollection) -> void [C]
	/// Client/GetMessages(includeRead: bool) -> MessageCollection (false: only those with ReadUTC null) [C]
	/// Client/MarkMessagesRead(ids: IDCollection) -> void (ReadUTC = now where null) [C]
	/// Client/DeleteMessages(ids: IDCollection) -> void [C]
	/// Client/SetPushNotifyRegistration(registration: AndroidGCMRegistration) -> string (push session id)
	/// Client/DeletePushNotifyRegistration(id: string) -> void
	/// Client/GeoLocate(latitude: double, longitude: double, countryCode: string or null) -> GeoLocation (nearest place; NotFound if none)
	/// Client/GetJobFromUrl(url: string) -> WebInteropJob (the job that a web link names, TrackingInfo from the link; Success false if none)
	/// Client/GetApplicationFormFromUrl(url: string) -> WebInteropJobApplicationForm (the form for the job that an apply link names; Success false if none)
	/// Client/GetApplicationForm(jobIDs: IDCollection) -> JobApplicationForm (JobIDs, Fields; NotFound if a job is unknown)
	/// Client/UploadFile(fieldID: string, fileName: string, content: string base64) -> FormFieldFileValue (ID, FileName; Invalid if refused)
	/// Client/Apply(form: JobApplicationForm) -> JobApplicationResult (Success; else ApplicationForm with fields' ValidationFailures)
	/// JobSearch/CreateDefaultSearch() -> JobSearch
	/// JobSearch/Search(search: JobSearch) -> JobSearchResults (JobIDs: page search.Page (1-based; 0 means 1) of search.PageSize
	///     (null: all) of the matching jobs in search.SortOrder; JobCount: number of matches; Jobs: null)
	/// Job/GetJob(id: string) -> Job (NotFound)
	/// Job/GetJobs(ids: IDCollection) -> JobCollection (in the order of ids, unknown ids left out)
	/// Country/GetAll() -> CountryCollection
	/// Currency/GetAll() -> CurrencyCollection
	/// Industry/GetAll() -> IndustryCollection
	/// JobType/GetAll() -> JobTypeCollection
	/// Salary/GetAll() -> SalaryBandsCollection
	/// Salary/GetSalaryFrequencies() -> SalaryFrequencyCollection
	/// JobSearchValueLists/GetIndex() -> ValueListsIndex
	/// </summary>
	public static class Wire {
		public const string TokenHeader = "X-LanvoTo-Token";
		public const string RequestIDHeader = "X-LanvoTo-RequestID";
		public const string ContentType = "application/xml";

		public enum ErrorKind {
			SignInRequired,
			NotFound,
			Invalid,
			Failed
		}

		public static string Path(string service, string method) {
			return service + "/" + method;
		}

		public static string BuildCall(params (string Name, object Value)[] args) {
			var sb = new StringBuilder();
			using (var writer = XmlWriter.Create(new StringWriter(sb), new XmlWriterSettings { OmitXmlDeclaration = true })) {
				writer.WriteStartElement("Call");
				foreach (var arg in args) {
					writer.WriteStartElement("Arg");
					writer.WriteAttributeString("name", arg.Name);
					if (arg.Value == null)
						writer.WriteAttributeString("null", "true");
					else if (IsScalar(arg.Value.GetType()))
						writer.WriteString(FormatScalar(arg.Value));
					else
						new DataContractSerializer(arg.Value.GetType()).WriteObject(writer, arg.Value);
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
			return sb.ToString();
		}

		public static IDictionary<string, XElement> ReadArgs(string body) {
			var args = new Dictionary<string, XElement>();
			if (string.IsNullOrWhiteSpace(body))
				return args;
			foreach (var arg in XDocument.Parse(body).Root.Elements("Arg"))
				args[(string)arg.Attribute("name")] = arg;
			return args;
		}

		public static T GetArg<T>(IDictionary<string, XElement> args, string name) {
			XElement arg;
			if (!args.TryGetValue(name, out arg) || (string)arg.Attribute("null") == "true")
				return default(T);
			var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
			if (IsScalar(type))
				return (T)ParseScalar(type, arg.Value);
			var element = arg.Elements().FirstOrDefault();
			if (element == null)
				return default(T);
			using (var reader = element.CreateReader()) {
				return (T)new DataContractSerializer(typeof(T)).ReadObject(reader, false);
			}
		}

		public static string WriteResult(object result) {
			return result == null ? "" : APITypes.ToString(result, false);
		}

		public static T ReadResult<T>(string body) {
			return string.IsNullOrWhiteSpace(body) ? default(T) : APITypes.FromString<T>(body, false);
		}

		public static int StatusCode(ErrorKind kind) {
			switch (kind) {
			case ErrorKind.SignInRequired:
				return 401;
			case ErrorKind.NotFound:
				return 404;
			case ErrorKind.Invalid:
				return 400;
			default:
				return 500;
			}
		}

		public static string WriteError(ErrorKind kind, string message) {
			return new XElement("Error", new XElement("Kind", kind.ToString()), new XElement("Message", message ?? "")).ToString(SaveOptions.DisableFormatting);
		}

		public static bool TryReadError(string body, out ErrorKind kind, out string message) {
			kind = ErrorKind.Failed;
			message = null;
			try {
				var root = XDocument.Parse(body).Root;
				if (root == null || root.Name != "Error")
					return false;
				Enum.TryParse((string)root.Element("Kind"), out kind);
				message = (string)root.Element("Message");
				return true;
			} catch (Exception) {
				return false;
			}
		}

		static bool IsScalar(Type type) {
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(Guid);
		}

		static string FormatScalar(object value) {
			if (value is bool)
				return XmlConvert.ToString((bool)value);
			if (value is DateTime)
				return XmlConvert.ToString((DateTime)value, XmlDateTimeSerializationMode.RoundtripKind);
			if (value is double)
				return XmlConvert.ToString((double)value);
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		static object ParseScalar(Type type, string text) {
			if (type == typeof(string))
				return text;
			if (type == typeof(bool))
				return XmlConvert.ToBoolean(text);
			if (type == typeof(DateTime))
				return XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.RoundtripKind);
			if (type == typeof(Guid))
				return Guid.Parse(text);
			if (type.IsEnum)
				return Enum.Parse(type, text);
			return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}
	}
}
