namespace LanvoTo.API.Data {
	/// <summary>The app's local store for API data.</summary>
	public interface IAPIRepository {
	}

	/// <summary>A cached API object: its key and its XML.</summary>
	public interface IObjectCache {
		string Key { get; set; }
		int CheckedWebServiceVersionID { get; set; }
		string Data { get; set; }
	}

	/// <summary>A server version that the app has seen, and when.</summary>
	public interface ICheckedWebServiceVersion {
		int ID { get; set; }
		long DateTicks { get; set; }
		string CodeVersion { get; set; }
		string CodeTimestamp { get; set; }
		string ConfigTimestamp { get; set; }
	}
}
