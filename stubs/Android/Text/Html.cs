// Stand-in for Android's android.text.Html: turns HTML into styled text, kept here as its plain text.
using System;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace Android.Text {
	public partial interface ISpanned : Java.Lang.ICharSequence {
	}

	public partial class Html {
		public static ISpanned FromHtml (string source) {
			return new SpannableString (ToText (source));
		}

		// Block tags and <br> become line breaks, other tags are dropped, entities decoded, runs of white space collapsed.
		internal static string ToText (string html) {
			if (string.IsNullOrEmpty (html))
				return "";
			string s = Regex.Replace (html, @"<(script|style)[^>]*>.*?</\1\s*>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
			s = Regex.Replace (s, @"<!--.*?-->", "", RegexOptions.Singleline);
			s = Regex.Replace (s, @"\s+", " ");
			s = Regex.Replace (s, @"<br\s*/?>", "\n", RegexOptions.IgnoreCase);
			s = Regex.Replace (s, @"<li[^>]*>", "\n• ", RegexOptions.IgnoreCase);
			s = Regex.Replace (s, @"</?(p|div|h[1-6]|ul|ol|table|tr|blockquote)\b[^>]*>", "\n", RegexOptions.IgnoreCase);
			s = Regex.Replace (s, @"<[^>]+>", "");
			s = WebUtility.HtmlDecode (s);
			s = Regex.Replace (s, @"[ \t]*\n[ \t]*", "\n");
			s = Regex.Replace (s, @"\n{3,}", "\n\n");
			return s.Trim ();
		}
	}
}
