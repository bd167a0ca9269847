// Stand-in for Android.App.Service, IntentService and Android.Content.BroadcastReceiver: background components that the host starts by intent.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Content;
using Android.Host;
using Android.OS;
using Android.Runtime;

namespace Android.App {
	public enum StartCommandResult {
		NotSticky = 2,
		Sticky = 1,
		RedeliverIntent = 3
	}

	[Flags]
	public enum StartCommandFlags {
		Redelivery = 1,
		Retry = 2
	}

	public abstract partial class Service : Context {
		protected Service() {
		}

		protected Service(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) {
		}

		public Application Application {
			get { return (Application)Application.Context; }
		}

		public virtual void OnCreate() {
		}

		/// <summary>
		/// Android's base Service returns Sticky by default; this one returns NotSticky.
		/// </summary>
		public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) {
			return StartCommandResult.NotSticky;
		}

		public virtual void OnDestroy() {
		}
	}

	// Runs each intent's OnHandleIntent, one at a time, on a worker thread of its own.
	public abstract partial class IntentService : Service {
		readonly Queue<Intent> work = new Queue<Intent>();
		bool running;

		protected IntentService() {
		}

		/// <summary>
		/// The name is ignored; Android names the worker thread with it, while here the thread
		/// takes the class name.
		/// </summary>
		protected IntentService(string name) {
		}

		protected IntentService(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) {
		}

		public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) {
			lock (work) {
				work.Enqueue(intent);
				if (running)
					return StartCommandResult.NotSticky;
				running = true;
			}
			Phone.BeginBackgroundWork();
			new Thread(Work) { IsBackground = true, Name = GetType().Name }.Start();
			return StartCommandResult.NotSticky;
		}

		void Work() {
			try {
				while (true) {
					Intent next;
					lock (work) {
						if (work.Count == 0) {
							running = false;
							break;
						}
						next = work.Dequeue();
					}
					try {
						OnHandleIntent(next);
					} catch (Exception e) {
						Phone.ReportCrash(e);
					}
				}
				Phone.Post(() => ServiceManager.Stop(this));
			} finally {
				Phone.EndBackgroundWork();
			}
		}

		protected abstract void OnHandleIntent(Intent intent);
	}
}

namespace Android.Content {
	public abstract partial class BroadcastReceiver : Java.Lang.Object {
		protected BroadcastReceiver() {
		}

		protected BroadcastReceiver(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) {
		}

		public abstract void OnReceive(Context context, Intent intent);
	}
}
