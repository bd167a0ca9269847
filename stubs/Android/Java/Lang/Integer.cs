// Stand-in for java.lang.Integer (Java.Lang.Integer): a boxed int as a Java object.
namespace Java.Lang {
	public sealed partial class Integer : Object {
		readonly int value;

		public Integer(int value) {
			this.value = value;
		}

		public int IntValue() {
			return value;
		}

		public static explicit operator int(Integer i) {
			return i.value;
		}

		public override string ToString() {
			return value.ToString();
		}

		public override bool Equals(object obj) {
			return obj is Integer i && i.value == value;
		}

		public override int GetHashCode() {
			return value;
		}
	}
}
