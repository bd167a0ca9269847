// Stand-in for Android.App.Application: the app's process-wide context and the UI thread's SynchronizationContext.
using System;
using System.Threading;
using Android.Content;
using Android.Host;
using Android.Runtime;

namespace Android.App {
	public partial class Application : Context {
		static Application current;

		public Application() {
		}

		public Application(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) {
		}

		/// <summary>
		/// Creates an Application on first read if none was set; Android supplies one.
		/// </summary>
		public static Context Context {
			get {
				if (current == null)
					current = new Application();
				return current;
			}
		}

		internal static Application Current {
			get { return current; }
			set { current = value; }
		}

		public static SynchronizationContext SynchronizationContext {
			get { return Phone.SynchronizationContext; }
		}

		public override Context ApplicationContext {
			get { return this; }
		}

		public virtual void OnCreate() {
		}
	}
}
