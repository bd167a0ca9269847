// Stand-in for Android's android.widget.ImageView, ImageButton and ProgressBar: views that show a picture or progress.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget {
	public partial class ImageView : View {
		int imageResource;

		public ImageView (Context context) : base (context) {
		}

		public ImageView (Context context, IAttributeSet attrs) : base (context, attrs) {
			imageResource = attrs.GetAttributeResourceValue (XmlAttributeSet.AndroidNamespace, "src", 0);
			var xattrs = attrs as XmlAttributeSet;
			if (xattrs != null)
				ContentDescription = xattrs.GetText ("contentDescription");
		}

		/// <summary>
		/// The defStyle argument is ignored here, unlike Android, where it names a theme attribute
		/// whose style supplies the view's default attribute values.
		/// </summary>
		public ImageView (Context context, IAttributeSet attrs, int defStyle) : this (context, attrs) {
		}

		protected ImageView (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {
		}

		public string ContentDescription { get; set; }

		/// <summary>
		/// Only stores the id for DumpText, unlike Android's ImageView, which also loads the
		/// drawable and shows it.
		/// </summary>
		public void SetImageResource (int resId) {
			imageResource = resId;
		}

		internal override string DumpText () {
			if (!string.IsNullOrEmpty (ContentDescription))
				return Quote (ContentDescription);
			string name = imageResource != 0 ? ResourceTable.GetEntryName (imageResource) : null;
			return name != null ? "(" + name + ")" : null;
		}
	}

	public partial class ImageButton : ImageView {
		public ImageButton (Context context) : base (context) {
		}

		public ImageButton (Context context, IAttributeSet attrs) : base (context, attrs) {
		}

		public ImageButton (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle) {
		}

		protected ImageButton (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {
		}
	}

	public partial class ProgressBar : View {
		public ProgressBar (Context context) : base (context) {
		}

		public ProgressBar (Context context, IAttributeSet attrs) : base (context, attrs) {
		}

		public ProgressBar (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle) {
		}

		protected ProgressBar (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {
		}
	}
}
