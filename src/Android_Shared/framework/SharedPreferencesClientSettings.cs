using System;
using System.Globalization;
using Android.Content;
using LanvoTo.API;

namespace com.lanvoto.app
{
	/// <summary>
	/// IClientSettings kept in the app's shared preferences: local values in one file, roaming ones in another,
	/// each value as a string (API objects as their XML, see APITypes).
	/// </summary>
	public class SharedPreferencesClientSettings : IClientSettings
	{
		const string LocalName = "LanvoTo.ClientSettings.Local";
		const string RoamingName = "LanvoTo.ClientSettings.Roaming";

		readonly ISharedPreferences _local;
		readonly ISharedPreferences _roaming;

		public SharedPreferencesClientSettings(Context context)
		{
			_local = context.GetSharedPreferences(LocalName, FileCreationMode.Private);
			_roaming = context.GetSharedPreferences(RoamingName, FileCreationMode.Private);
		}

		public T GetLocal<T>(string key, T defaultValue = default(T))
		{
			return Get(_local, key, defaultValue);
		}

		public void SetLocal<T>(string key, T value, bool saveNow = false)
		{
			Set(_local, key, value, saveNow);
		}

		public T GetRoaming<T>(string key, T defaultValue = default(T))
		{
			return Get(_roaming, key, defaultValue);
		}

		public void SetRoaming<T>(string key, T value, bool saveNow = false)
		{
			Set(_roaming, key, value, saveNow);
		}

		public string UserToken
		{
			get { return GetLocal<string>("UserToken"); }
			set { SetLocal("UserToken", value, true); }
		}

		public string UserPassword
		{
			get { return GetLocal<string>("UserPassword"); }
			set { SetLocal("UserPassword", value, true); }
		}

		/// <summary>
		/// The roaming setting DefaultLocation, else the country of the device's region
		/// </summary>
		public Location DefaultLocation
		{
			get
			{
				return GetRoaming<Location>("DefaultLocation")
					?? new Location { Country = RegionInfo.CurrentRegion.ThreeLetterISORegionName };
			}
		}

		static T Get<T>(ISharedPreferences preferences, string key, T defaultValue)
		{
			var text = preferences.GetString(key, null);
			if (text == null)
				return defaultValue;
			try
			{
				return FromSetting<T>(text);
			}
			catch (Exception ex)
			{
				Logger.LogWarning("Setting {0} could not be read as {1}: {2}", key, typeof(T).Name, ex.Message);
				return defaultValue;
			}
		}

		static void Set<T>(ISharedPreferences preferences, string key, T value, bool saveNow)
		{
			var editor = preferences.Edit();
			var text = ToSetting(value);
			if (text == null)
				editor.Remove(key);
			else
				editor.PutString(key, text);
			if (saveNow)
				editor.Commit();
			else
				editor.Apply();
		}

		static string ToSetting(object value)
		{
			if (value == null)
				return null;
			if (value is string)
				return (string)value;
			if (value is Enum)
				return value.ToString();
			if (value is DateTime)
				return ((DateTime)value).ToString("o", CultureInfo.InvariantCulture);
			if (value is TimeSpan)
				return ((TimeSpan)value).ToString("c", CultureInfo.InvariantCulture);
			if (value is IConvertible)
				return Convert.ToString(value, CultureInfo.InvariantCulture);
			return APITypes.ToString(value, false);
		}

		static T FromSetting<T>(string text)
		{
			var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
			object value;
			if (type == typeof(string))
				value = text;
			else if (type.IsEnum)
				value = Enum.Parse(type, text);
			else if (type == typeof(DateTime))
				value = DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
			else if (type == typeof(TimeSpan))
				value = TimeSpan.ParseExact(text, "c", CultureInfo.InvariantCulture);
			else if (typeof(IConvertible).IsAssignableFrom(type))
				value = Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
			else
				value = APITypes.FromString(type, text, false);
			return (T)value;
		}
	}
}
