// Stand-in for Android.Locations (LocationManager, Location, Criteria, ILocationListener): one "network" provider whose fix the console sets.
using System.Collections.Generic;
using Android.Host;
using Android.OS;

namespace Android.Locations {
	public enum Accuracy {
		NoRequirement = 0,
		Fine = 1,
		Coarse = 2
	}

	public enum Power {
		NoRequirement = 0,
		Low = 1,
		Medium = 2,
		High = 3
	}

	public enum Availability {
		OutOfService = 0,
		TemporarilyUnavailable = 1,
		Available = 2
	}

	public partial class Criteria : Java.Lang.Object {
		public Accuracy Accuracy { get; set; }
		public Power PowerRequirement { get; set; }
		public bool AltitudeRequired { get; set; }
		public bool BearingRequired { get; set; }
		public bool SpeedRequired { get; set; }
		public bool CostAllowed { get; set; }
	}

	public partial class Location : Java.Lang.Object {
		public Location(string provider) {
			Provider = provider;
		}

		public string Provider { get; private set; }
		public double Latitude { get; set; }
		public double Longitude { get; set; }
	}

	public partial interface ILocationListener {
		void OnLocationChanged(Location location);
		void OnProviderDisabled(string provider);
		void OnProviderEnabled(string provider);
		void OnStatusChanged(string provider, Availability status, Bundle extras);
	}

	public partial class LocationManager : Java.Lang.Object {
		public const string NetworkProvider = "network";
		static readonly List<ILocationListener> listeners = new List<ILocationListener>();
		static Location current;

		internal LocationManager() {
		}

		// The console's "location <lat> <lon>": the new fix, delivered to every listener.
		public static void SetLocation(double latitude, double longitude) {
			current = new Location(NetworkProvider) { Latitude = latitude, Longitude = longitude };
			var fix = current;
			Phone.Post(() => {
				foreach (var l in new List<ILocationListener>(listeners))
					l.OnLocationChanged(fix);
			});
		}

		/// <summary>
		/// Both arguments are ignored and "network" is always returned, where Android chooses a
		/// provider that fits the criteria.
		/// </summary>
		public string GetBestProvider(Criteria criteria, bool enabledOnly) {
			return NetworkProvider;
		}

		public Location GetLastKnownLocation(string provider) {
			return current;
		}

		/// <summary>
		/// The provider, minTime and minDistance are ignored here, while Android uses the last two
		/// to pace updates.
		/// </summary>
		public void RequestLocationUpdates(string provider, long minTime, float minDistance, ILocationListener listener) {
			if (!listeners.Contains(listener))
				listeners.Add(listener);
			var fix = current;
			if (fix != null)
				Phone.Post(() => {
					if (listeners.Contains(listener))
						listener.OnLocationChanged(fix);
				});
		}

		public void RemoveUpdates(ILocationListener listener) {
			listeners.Remove(listener);
		}
	}
}
