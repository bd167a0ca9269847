// Host side of the Android stand-in: the system services that Context.GetSystemService hands out.
using System.Collections.Generic;
using Android.Content;

namespace Android.Host {
	public static class SystemServices {
		// The phone's one notification manager, for the console.
		public static Android.App.NotificationManager Notifications {
			get { return (Android.App.NotificationManager)Get(Android.App.Application.Context, Context.NotificationService); }
		}

		static readonly Dictionary<string, Java.Lang.Object> services = new Dictionary<string, Java.Lang.Object>();

		public static Java.Lang.Object Get(Context context, string name) {
			lock (services) {
				Java.Lang.Object service;
				// Only the inflater is made per call, from the caller's context; other services
				// are made once for all contexts, where Android keeps one per context.
				if (name == Context.LayoutInflaterService)
					return Create(context, name);
				if (services.TryGetValue(name, out service))
					return service;
				service = Create(context, name);
				if (service != null)
					services[name] = service;
				return service;
			}
		}

		static Java.Lang.Object Create(Context context, string name) {
			switch (name) {
			case Context.AlarmService:
				return new Android.App.AlarmManager();
			case Context.ConnectivityService:
				return new Android.Net.ConnectivityManager();
			case Context.InputMethodService:
				return Android.Views.InputMethods.InputMethodManager.FromContext(context);
			case Context.LayoutInflaterService:
				return Android.Views.LayoutInflater.From(context);
			case Context.LocationService:
				return new Android.Locations.LocationManager();
			case Context.NotificationService:
				return new Android.App.NotificationManager();
			default:
				return null;
			}
		}
	}
}
