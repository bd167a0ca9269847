using System.Threading.Tasks;

namespace LanvoTo.API.Data {
	/// <summary>The app's local store for API data.</summary>
	public interface IAPIRepository {
		/// <summary>The server version checked last, null when none has been.</summary>
		Task<ICheckedWebServiceVersion> GetLatestCheckedWebServiceVersion();
		/// <summary>Stores a server version as checked now.</summary>
		Task<ICheckedWebServiceVersion> AddCheckedWebServiceVersion(WebServiceVersion version);
		/// <summary>The object kept under key, null when none is.</summary>
		Task<IObjectCache> GetObjectCache(string key);
		/// <summary>Keeps data under key for a checked server version, in place of what was kept there.</summary>
		Task SetObjectCache(string key, int checkedWebServiceVersionID, string data);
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
