// Stand-in for Android.Net.ConnectivityManager and NetworkInfo: one network, Wi-Fi or mobile, that the console can switch off and on.
namespace Android.Net {
	public enum ConnectivityType {
		Mobile = 0,
		Wifi = 1
	}

	public partial class NetworkInfo : Java.Lang.Object {
		internal NetworkInfo() {
		}

		public ConnectivityType Type {
			get { return ConnectivityManager.NetworkType; }
		}

		public bool IsConnected {
			get { return ConnectivityManager.NetworkOn; }
		}

		public bool IsConnectedOrConnecting {
			get { return ConnectivityManager.NetworkOn; }
		}
	}

	public partial class ConnectivityManager : Java.Lang.Object {
		static readonly NetworkInfo network = new NetworkInfo();

		internal ConnectivityManager() {
		}

		// Switched by the console's "network on|off".
		public static bool NetworkOn { get; set; } = true;

		// Switched by the console's "network wifi|mobile".
		public static ConnectivityType NetworkType { get; set; } = ConnectivityType.Wifi;

		public NetworkInfo ActiveNetworkInfo {
			get { return NetworkOn ? network : null; }
		}
	}
}
