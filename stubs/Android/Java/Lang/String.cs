// Stand-in for java.lang.String (Java.Lang.String): a .NET string wrapped as a Java object.
namespace Java.Lang {
	public sealed partial class String : Object, ICharSequence {
		readonly string value;

		public String(string value) {
			this.value = value ?? "";
		}

		public int Length() {
			return value.Length;
		}

		public char CharAt(int index) {
			return value[index];
		}

		public override string ToString() {
			return value;
		}

		public override bool Equals(object obj) {
			return obj is String s && s.value == value;
		}

		public override int GetHashCode() {
			return value.GetHashCode();
		}
	}
}
