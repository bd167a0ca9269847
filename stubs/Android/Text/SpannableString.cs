// Stand-in for Android's android.text.SpannableString and the spans the app sets on it: text whose styled ranges the phone shows as plain text.
namespace Android.Text {
	public enum SpanTypes {
		ExclusiveExclusive = 33,
		ExclusiveInclusive = 34,
		InclusiveExclusive = 17,
		InclusiveInclusive = 18
	}

	public partial class SpannableString : Java.Lang.Object, ISpanned {
		readonly string text;

		public SpannableString (string source) {
			text = source ?? "";
		}

		public int Length () {
			return text.Length;
		}

		public char CharAt (int index) {
			return text [index];
		}

		// The span only styles the text, which shows here as plain text.
		public void SetSpan (Java.Lang.Object what, int start, int end, SpanTypes flags) {
		}

		public override string ToString () {
			return text;
		}
	}
}

namespace Android.Text.Style {
	public partial class UnderlineSpan : Java.Lang.Object {
	}
}
