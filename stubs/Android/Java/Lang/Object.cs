// Stand-in for Mono.Android's Java.Lang.Object: the base of every Java-side object, here a plain .NET object.
using System;
using Android.Runtime;

namespace Java.Lang {
	public partial class Object : IDisposable {
		public Object() {
		}

		/// <summary>
		/// The transfer argument is ignored here.
		/// </summary>
		public Object(IntPtr handle, JniHandleOwnership transfer) {
			Handle = handle;
		}

		public IntPtr Handle { get; private set; }

		public bool IsDisposed { get; private set; }

		public void Dispose() {
			if (IsDisposed)
				return;
			IsDisposed = true;
			Dispose(true);
		}

		protected virtual void Dispose(bool disposing) {
		}

		public override string ToString() {
			return base.ToString();
		}

		public static implicit operator Object(int value) {
			return new Integer(value);
		}
	}
}
