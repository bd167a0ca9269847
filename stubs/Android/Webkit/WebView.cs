// Stand-in for Android's android.webkit.WebView and WebSettings: keeps the HTML it is given and shows it as text.
using System;
using System.Text;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Webkit {
	public partial class WebSettings : Java.Lang.Object {
		internal WebSettings () {
		}

		public string DefaultTextEncodingName { get; set; }
	}

	public partial class WebView : ViewGroup {
		readonly WebSettings settings = new WebSettings ();
		string html;

		public WebView (Context context) : base (context) {
		}

		public WebView (Context context, IAttributeSet attrs) : base (context, attrs) {
		}

		public WebView (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle) {
		}

		protected WebView (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {
		}

		public WebSettings Settings {
			get { return settings; }
		}

		public void LoadDataWithBaseURL (string baseUrl, string data, string mimeType, string encoding, string historyUrl) {
			// Only data is kept and the other arguments are ignored; Android uses them to load and
			// render the page.
			html = data;
		}

		internal override void DumpChildren (StringBuilder sb, string indent) {
			if (html == null)
				return;
			foreach (var line in Android.Text.Html.ToText (html).Split ('\n'))
				sb.Append (indent).Append ("| ").Append (line).Append ('\n');
		}
	}
}
