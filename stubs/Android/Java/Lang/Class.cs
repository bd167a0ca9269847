// Stand-in for java.lang.Class (Java.Lang.Class): the Java class of a .NET type, named as Xamarin names it.
using System;

namespace Java.Lang {
	public sealed partial class Class : Object {
		Class(Type type) {
			Type = type;
		}

		internal Type Type { get; private set; }

		public string Name {
			// This is the .NET full name, while a real Java class gives its Java name.
			get { return Type.FullName; }
		}

		public static Class FromType(Type type) {
			return new Class(type);
		}
	}
}
