// Stand-in for java.lang.CharSequence (Java.Lang.ICharSequence): a read-only run of characters.
namespace Java.Lang {
	public partial interface ICharSequence {
		int Length();
		char CharAt(int index);
		string ToString();
	}
}
