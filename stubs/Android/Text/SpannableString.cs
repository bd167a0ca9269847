// Stand-in for Android's android.text.SpannableString and the spans the app sets on it: text with styled ranges.
using System.Collections.Generic;

namespace Android.Text {
	public enum SpanTypes {
		ExclusiveExclusive = 33,
		ExclusiveInclusive = 34,
		InclusiveExclusive = 17,
		InclusiveInclusive = 18
	}

	public partial interface ISpannable : ISpanned {
		void SetSpan (Java.Lang.Object what, int start, int end, SpanTypes flags);
	}

	public partial class SpannableString : Java.Lang.Object, ISpannable {
		readonly string text;
		readonly List<Java.Lang.Object> spans = new List<Java.Lang.Object> ();

		public SpannableString (string source) {
			text = source ?? "";
		}

		public int Length () {
			return text.Length;
		}

		public char CharAt (int index) {
			return text [index];
		}

		public void SetSpan (Java.Lang.Object what, int start, int end, SpanTypes flags) {
			spans.Add (what);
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
