/*
 * Gives typed, lazily filled access to four children of an UploadControl view: a plain View
 * divider, a status text, a progress bar and a button. Each getter looks up its view by resource
 * id only while its field is null. RetrieveAndMapAll maps all four unconditionally, and Invalid is
 * a shared instance with no root.
 */
#pragma warning disable 1591

using Android.Views;
using Android.Widget;

namespace com.lanvoto.app.Resources
{
	public class UploadControlLayout : LayoutHelperBase
	{
		View _horizontal_div;
		TextView _upload_txtStatus;
		ProgressBar _upload_prgUpload;
		Button _upload_btnAddRemove;

		/// <summary>
		/// Unlike the other layout helpers, this casts the root to the app's own UploadControl
		/// view, so reading it on a hierarchy topped by any other view throws InvalidCastException.
		/// </summary>
		public com.lanvoto.app.Views.UploadControl LayoutRoot { get { return (com.lanvoto.app.Views.UploadControl)Root; } }
		public View horizontal_div
		{
			get
			{
				if (_horizontal_div == null) { RetrieveAndMap (ref _horizontal_div, Resource.Id.horizontal_div); }
				return _horizontal_div;
			}
		}
		public TextView upload_txtStatus
		{
			get
			{
				if (_upload_txtStatus == null) { RetrieveAndMap (ref _upload_txtStatus, Resource.Id.upload_txtStatus); }
				return _upload_txtStatus;
			}
		}
		public ProgressBar upload_prgUpload
		{
			get
			{
				if (_upload_prgUpload == null) { RetrieveAndMap (ref _upload_prgUpload, Resource.Id.upload_prgUpload); }
				return _upload_prgUpload;
			}
		}
		public Button upload_btnAddRemove
		{
			get
			{
				if (_upload_btnAddRemove == null) { RetrieveAndMap (ref _upload_btnAddRemove, Resource.Id.upload_btnAddRemove); }
				return _upload_btnAddRemove;
			}
		}

		public static readonly UploadControlLayout Invalid = new UploadControlLayout ();
		private UploadControlLayout() {}
		public UploadControlLayout(View root) : base(root) { }

		protected override void RetrieveAndMapAll()
		{
			RetrieveAndMap (ref _horizontal_div, Resource.Id.horizontal_div);
			RetrieveAndMap (ref _upload_txtStatus, Resource.Id.upload_txtStatus);
			RetrieveAndMap (ref _upload_prgUpload, Resource.Id.upload_prgUpload);
			RetrieveAndMap (ref _upload_btnAddRemove, Resource.Id.upload_btnAddRemove);
		}
	}
}

#pragma warning restore 1591
