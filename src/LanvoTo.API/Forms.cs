using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoTo.API {
	[DataContract(Namespace = APITypes.Namespace)]
	public class JobApplicationForm : IEnumerable<FormField> {
		[DataMember]
		public IDCollection JobIDs { get; set; }
		[DataMember]
		public FormFieldCollection Fields { get; set; }
		/// <summary>Failures of the form as a whole (each field has its own).</summary>
		[DataMember]
		public List<string> Errors { get; set; }
		[DataMember]
		public TrackingInfo ApplicationSource { get; set; }

		public IEnumerator<FormField> GetEnumerator() {
			return (Fields ?? new FormFieldCollection()).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}
	}

	[DataContract(Namespace = APITypes.Namespace)]
	public class JobApplicationResult {
		[DataMember]
		public bool Success { get; set; }
		/// <summary>When Success is false: the form sent, with its failures.</summary>
		[DataMember]
		public JobApplicationForm ApplicationForm { get; set; }
		/// <summary>The account that applying created for a candidate who was not signed in, if any.</summary>
		[DataMember]
		public Candidate AutoRegistrationResult { get; set; }
	}

	[DataContract(Namespace = APITypes.Namespace)]
	[KnownType(typeof(FormTextField))]
	[KnownType(typeof(FormSelectionField))]
	[KnownType(typeof(FormFileField))]
	[KnownType(typeof(FormMultiField))]
	[KnownType(typeof(FormCVField))]
	public abstract class FormField {
		[DataMember]
		public string ID { get; set; }
		/// <summary>The field's label.</summary>
		[DataMember]
		public string Text { get; set; }
		[DataMember]
		public bool Mandatory { get; set; }
		[DataMember]
		public FormFieldValue Value { get; set; }
		[DataMember]
		public List<string> ValidationFailures { get; set; }
	}

	[CollectionDataContract(Namespace = APITypes.Namespace)]
	public class FormFieldCollection : List<FormField> {
		public FormFieldCollection() {
		}

		public FormFieldCollection(IEnumerable<FormField> fields) : base(fields) {
		}
	}

	[DataContract(Namespace = APITypes.Namespace)]
	public class FormTextField : FormField {
	}

	[DataContract(Namespace = APITypes.Namespace)]
	public class FormSelectionField : FormField {
		[DataMember]
		public FormFieldSelectionValueCollection AvailableValues { get; set; }
	}

	/// <summary>An uploaded file; FieldSubType is "cv" or "coverletter".</summary>
	[DataContract(Namespace = APITypes.Namespace)]
	public class FormFileField : FormField {
		[DataMember]
		public string FieldSubType { get; set; }
	}

	/// <summary>A group of fields.</summary>
	[DataContract(Namespace = APITypes.Namespace)]
	public class FormMultiField : FormField, IEnumerable<FormField> {
		[DataMember]
		public FormFieldCollection Fields { get; set; }

		public IEnumerator<FormField> GetEnumerator() {
			return (Fields ?? new FormFieldCollection()).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}
	}

	/// <summary>The CV: one of its fields (an uploaded file or a typed CV) is answered.</summary>
	[DataContract(Namespace = APITypes.Namespace)]
	public class FormCVField : FormMultiField {
	}

	[DataContract(Namespace = APITypes.Namespace)]
	[KnownType(typeof(FormFieldTextValue))]
	[KnownType(typeof(FormFieldSelectionValue))]
	[KnownType(typeof(FormFieldFileValue))]
	public abstract class FormFieldValue {
	}

	[DataContract(Namespace = APITypes.Namespace)]
	public class FormFieldTextValue : FormFieldValue {
		[DataMember]
		public string Text { get; set; }
	}

	[DataContract(Namespace = APITypes.Namespace)]
	public class FormFieldSelectionValue : FormFieldValue {
		[DataMember]
		public string ID { get; set; }
		[DataMember]
		public string Text { get; set; }
	}

	[CollectionDataContract(Namespace = APITypes.Namespace)]
	public class FormFieldSelectionValueCollection : List<FormFieldSelectionValue> {
	}

	/// <summary>A file uploaded through IClient.UploadFile: the server's ID for it and its name.</summary>
	[DataContract(Namespace = APITypes.Namespace)]
	public class FormFieldFileValue : FormFieldValue {
		[DataMember]
		public string ID { get; set; }
		[DataMember]
		public string FileName { get; set; }
	}
}
