// Host side of the Android stand-in: the phone's UI thread and message loop, its open windows and its event output.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Android.App;
using Android.Views;

namespace Android.Host {
	public static partial class Phone {
		static readonly object gate = new object();
		static readonly Queue<Action> queue = new Queue<Action>();
		static readonly List<View> windows = new List<View>();
		static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		static Thread uiThread;
		static UiSynchronizationContext syncContext;
		static bool busy;
		static long lastBusy;
		static int backgroundWork;
		static TextWriter output = Console.Out;

		public static TextWriter Output {
			get { return output; }
			set { output = value; }
		}

		public static SynchronizationContext SynchronizationContext {
			get {
				EnsureStarted();
				return syncContext;
			}
		}

		public static bool IsUiThread {
			get { return uiThread != null && Thread.CurrentThread == uiThread; }
		}

		public static Activity TopActivity {
			get { return ActivityManager.Top; }
		}

		// Root views of the open dialogs and popups, topmost last.
		public static IList<View> Windows {
			get { return windows; }
		}

		public static void Print(string line) {
			lock (output)
				output.WriteLine(line);
		}

		public static void ReportCrash(Exception e) {
			if (e is System.Reflection.TargetInvocationException && e.InnerException != null)
				e = e.InnerException;
			Print("crash: " + e);
		}

		static void EnsureStarted() {
			lock (gate) {
				if (uiThread != null)
					return;
				syncContext = new UiSynchronizationContext();
				NetworkActivity.Observe();
				uiThread = new Thread(Loop) { IsBackground = true, Name = "main" };
				uiThread.Start();
			}
		}

		public static void Post(Action a) {
			EnsureStarted();
			lock (gate) {
				if (exited)
					return;
				queue.Enqueue(a);
				lastBusy = clock.ElapsedMilliseconds;
				Monitor.PulseAll(gate);
			}
		}

		public static void PostDelayed(Action a, long delayMillis) {
			if (delayMillis <= 0) {
				Post(a);
				return;
			}
			BeginBackgroundWork();
			var timer = new Timer(_ => {
				Post(a);
				EndBackgroundWork();
			});
			timer.Change(delayMillis, Timeout.Infinite);
		}

		// Runs a on the UI thread and waits for it; exceptions from a reach the caller.
		public static void Invoke(Action a) {
			if (IsUiThread) {
				a();
				return;
			}
			Exception error = null;
			using (var done = new ManualResetEventSlim()) {
				Post(() => {
					try {
						a();
					} catch (Exception e) {
						error = e;
					} finally {
						done.Set();
					}
				});
				done.Wait();
			}
			if (error != null)
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
		}

		// Work off the UI thread that the idle wait should count as busy (services, delayed posts).
		internal static void BeginBackgroundWork() {
			lock (gate) {
				backgroundWork++;
				lastBusy = clock.ElapsedMilliseconds;
			}
		}

		internal static void EndBackgroundWork() {
			lock (gate) {
				backgroundWork--;
				lastBusy = clock.ElapsedMilliseconds;
			}
		}

		// Returns true once the UI queue has been empty, with nothing running, for about 300 ms; false on timeout.
		public static bool WaitForIdle(TimeSpan timeout) {
			EnsureStarted();
			long end = clock.ElapsedMilliseconds + (long)timeout.TotalMilliseconds;
			while (true) {
				lock (gate) {
					if (ThreadPoolBusy())
						lastBusy = clock.ElapsedMilliseconds;
					if (exited || (queue.Count == 0 && !busy && backgroundWork == 0 && clock.ElapsedMilliseconds - lastBusy >= 300))
						return true;
				}
				if (clock.ElapsedMilliseconds >= end)
					return false;
				Thread.Sleep(20);
			}
		}

		// Work the app runs on the thread pool (database calls, continuations) keeps the phone busy too.
		static bool ThreadPoolBusy() {
			int max, available, io;
			ThreadPool.GetMaxThreads(out max, out io);
			ThreadPool.GetAvailableThreads(out available, out io);
			return max != available || ThreadPool.PendingWorkItemCount > 0;
		}

		static void Loop() {
			SynchronizationContext.SetSynchronizationContext(syncContext);
			while (true) {
				Action a;
				lock (gate) {
					if (exited)
						return;
					while (queue.Count == 0)
						Monitor.Wait(gate);
					a = queue.Dequeue();
					busy = true;
				}
				try {
					a();
				} catch (Exception e) {
					if (!exited)
						ReportCrash(e);
				} finally {
					lock (gate) {
						busy = false;
						lastBusy = clock.ElapsedMilliseconds;
					}
				}
			}
		}

		public static event Action<int> Exiting;

		static bool exited;

		public static void Exit(int status) {
			lock (gate) {
				exited = true;
				queue.Clear();
			}
			var handler = Exiting;
			if (handler != null)
				handler(status);
			else
				Environment.Exit(status);
		}

		sealed class UiSynchronizationContext : SynchronizationContext {
			public override void Post(SendOrPostCallback d, object state) {
				Phone.Post(() => d(state));
			}

			public override void Send(SendOrPostCallback d, object state) {
				Invoke(() => d(state));
			}

			public override SynchronizationContext CreateCopy() {
				return this;
			}
		}
	}
}
