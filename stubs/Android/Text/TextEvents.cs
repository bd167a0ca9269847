// Stand-in for the text-change events of Android's android.text.TextWatcher, as Xamarin exposes them.
using System;
using System.Collections.Generic;

namespace Android.Text {
	public partial class TextChangedEventArgs : EventArgs {
		public TextChangedEventArgs (IEnumerable<char> text, int start, int before, int after) {
			Text = text;
			Start = start;
			BeforeCount = before;
			AfterCount = after;
		}

		public IEnumerable<char> Text { get; private set; }
		public int Start { get; private set; }
		public int BeforeCount { get; private set; }
		public int AfterCount { get; private set; }
	}

	public partial class AfterTextChangedEventArgs : EventArgs {
		public AfterTextChangedEventArgs (string text) {
			Text = text;
		}

		/// <summary>
		/// A plain string, where Xamarin's args carry an IEditable named Editable.
		/// </summary>
		public string Text { get; private set; }
	}
}
