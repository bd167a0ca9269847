// Stand-in for Android.Net.ConnectivityManager and NetworkInfo: one Wi-Fi network that the console can switch off and on.
namespace Android.Net {
	public enum ConnectivityType {
		Mobile = 0,
		Wifi = 1
	}

	public partial class NetworkInfo : Java.Lang.Object {
		internal NetworkInfo() {
		}

		public ConnectivityType Type {
			get { return ConnectivityType.Wifi; }
		}

		public bool IsConnected {
			get { return ConnectivityManager.NetworkOn; }
		}

		public bool IsConnectedOrConnecting {
			get { return ConnectivityManager.NetworkOn; }
		}
	}

	public partial class ConnectivityManager : Java.Lang.Object {
		static readonly NetworkInfo wifi = new NetworkInfo();

		internal ConnectivityManager() {
		}

		// Switched by the console's "network on|off".
		public static bool NetworkOn { get; set; } = true;

		public NetworkInfo ActiveNetworkInfo {
			get { return NetworkOn ? wifi : null; }
		}
	}
}
