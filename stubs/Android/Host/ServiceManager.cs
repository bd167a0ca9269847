// Host side of the Android stand-in: started services (one instance per class while running) and broadcast delivery to the app's [BroadcastReceiver]s.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;

namespace Android.Host {
	public static class ServiceManager {
		static readonly Dictionary<Type, Service> running = new Dictionary<Type, Service>();
		static int startId;

		public static void StartService(Intent intent) {
			intent = new Intent(intent);
			Phone.Post(() => {
				var types = ActivityManager.ResolveComponents(typeof(Service), intent, false);
				if (types.Count == 0 || !typeof(Service).IsAssignableFrom(types[0])) {
					Phone.Print("intent: " + intent);
					return;
				}
				Service service;
				if (!running.TryGetValue(types[0], out service)) {
					service = (Service)Activator.CreateInstance(types[0], true);
					running[types[0]] = service;
					service.OnCreate();
				}
				service.OnStartCommand(intent, 0, ++startId);
			});
		}

		internal static void Stop(Service service) {
			Service current;
			if (running.TryGetValue(service.GetType(), out current) && current == service) {
				running.Remove(service.GetType());
				service.OnDestroy();
			}
		}

		// Hands the intent to a new instance of each matching receiver, on the UI thread.
		public static void SendBroadcast(Context context, Intent intent) {
			intent = new Intent(intent);
			Phone.Post(() => {
				var receivers = ActivityManager.ResolveComponents(typeof(BroadcastReceiver), intent, false).Where(t => typeof(BroadcastReceiver).IsAssignableFrom(t)).ToList();
				foreach (var type in receivers) {
					var receiver = (BroadcastReceiver)Activator.CreateInstance(type, true);
					receiver.OnReceive(Application.Context, intent);
				}
			});
		}
	}
}
