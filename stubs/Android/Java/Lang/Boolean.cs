// Stand-in for java.lang.Boolean (Java.Lang.Boolean): a boxed bool as a Java object, and Mono.Android's (bool) cast of a Java object.
namespace Java.Lang {
	public sealed partial class Boolean : Object {
		readonly bool value;

		public Boolean(bool value) {
			this.value = value;
		}

		public bool BooleanValue() {
			return value;
		}

		public override string ToString() {
			return value ? "true" : "false";
		}
	}

	public partial class Object {
		public static explicit operator bool(Object value) {
			return ((Boolean)value).BooleanValue();
		}
	}
}
