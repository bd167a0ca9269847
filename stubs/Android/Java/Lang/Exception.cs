// Stand-in for java.lang.Exception (Java.Lang.Exception): a .NET exception.
namespace Java.Lang {
	public partial class IndexOutOfBoundsException : Exception {
		/// <summary>
		/// This class derives straight from Exception here, unlike Java, where it extends
		/// RuntimeException.
		/// </summary>
		public IndexOutOfBoundsException(string message) : base(message) {
		}
	}

	public partial class Exception : global::System.Exception {
		public Exception() {
		}

		public Exception(string message) : base(message) {
		}
	}
}
