// Stand-in for Android.App.Notification, NotificationManager, PendingIntent and AlarmManager: notifications kept in memory for the console, intents fired later.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.Host;

namespace Android.App {
	[Flags]
	public enum NotificationFlags {
		AutoCancel = 0x10
	}

	public partial class Notification : Java.Lang.Object {
		public string Title { get; set; }
		public string Text { get; set; }
		public int Icon { get; set; }
		public PendingIntent ContentIntent { get; set; }
		public NotificationFlags Flags { get; set; }
		public Android.Net.Uri Sound { get; set; }
		public IList<Action> Actions { get; } = new List<Action>();

		public partial class Action : Java.Lang.Object {
			public Action(int icon, string title, PendingIntent intent) {
				Icon = icon;
				Title = title;
				ActionIntent = intent;
			}

			public int Icon { get; private set; }
			public string Title { get; private set; }
			public PendingIntent ActionIntent { get; private set; }
		}
	}

	public partial class NotificationManager : Java.Lang.Object {
		readonly SortedDictionary<int, Notification> active = new SortedDictionary<int, Notification>();

		internal NotificationManager() {
		}

		// The posted notifications by id, for the console.
		public IDictionary<int, Notification> Active {
			get {
				lock (active)
					return new SortedDictionary<int, Notification>(active);
			}
		}

		public void Notify(int id, Notification notification) {
			lock (active)
				active[id] = notification;
			Phone.Print("notification: " + id + " " + notification.Title + " " + notification.Text);
		}

		public void Cancel(int id) {
			lock (active)
				active.Remove(id);
		}

		public void CancelAll() {
			lock (active)
				active.Clear();
		}
	}

	[Flags]
	public enum PendingIntentFlags {
		OneShot = 0x40000000,
		NoCreate = 0x20000000,
		CancelCurrent = 0x10000000,
		UpdateCurrent = 0x8000000
	}

	public sealed partial class PendingIntent : Java.Lang.Object {
		enum Kind {
			Activity,
			Service
		}

		readonly Kind kind;
		readonly Intent intent;

		PendingIntent(Kind kind, Intent intent) {
			this.kind = kind;
			this.intent = new Intent(intent);
		}

		internal Intent Intent {
			get { return intent; }
		}

		/// <summary>
		/// Context, request code and flags are ignored: each call wraps a new copy of the intent,
		/// while Android reuses a matching PendingIntent and honours flags such as NoCreate and
		/// CancelCurrent.
		/// </summary>
		public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) {
			return new PendingIntent(Kind.Activity, intent);
		}

		public static PendingIntent GetService(Context context, int requestCode, Intent intent, PendingIntentFlags flags) {
			return new PendingIntent(Kind.Service, intent);
		}

		public void Send() {
			switch (kind) {
			case Kind.Activity:
				ActivityManager.StartActivity(Application.Context, intent, -1);
				break;
			case Kind.Service:
				ServiceManager.StartService(intent);
				break;
			}
		}
	}

	public enum AlarmType {
		RtcWakeup = 0,
		Rtc = 1,
		ElapsedRealtimeWakeup = 2,
		ElapsedRealtime = 3
	}

	public partial class AlarmManager : Java.Lang.Object {
		internal AlarmManager() {
		}

		static readonly List<PendingIntent> pending = new List<PendingIntent>();

		// Alarms set and not yet gone off (they outlive the app's process).
		public static IList<PendingIntent> Pending {
			get {
				lock (pending)
					return pending.ToList();
			}
		}

		/// <summary>
		/// Each call adds another alarm; Android first cancels any alarm already set for a matching
		/// PendingIntent.
		/// </summary>
		public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation) {
			lock (pending)
				pending.Add(operation);
			long delay = type == AlarmType.Rtc || type == AlarmType.RtcWakeup
				? triggerAtMillis - Java.Lang.JavaSystem.CurrentTimeMillis()
				: triggerAtMillis - Android.OS.SystemClock.UptimeMillis();
			Phone.PostDelayed(() => {
				lock (pending)
					pending.Remove(operation);
				operation.Send();
			}, Math.Max(0, delay));
		}
	}
}
