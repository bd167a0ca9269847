/*
 * Stores client settings as strings in two private shared-preferences files, one for local values
 * and one for roaming values, through a common Get and Set. Values are written as
 * invariant-culture text and read back by converting that text to the requested type, so a key
 * must be read as a type compatible with what was stored.
 */
using System;
using System.Globalization;
using Android.Content;
using LanvoTo.API;

namespace com.lanvoto.app
{
	/// <summary>
	/// IClientSettings kept in the app's shared preferences: local values in one file, roaming ones in another,
	/// each value as a string.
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
			// Token and password are set with saveNow, so they are committed before the setter
			// returns.
			set { SetLocal("UserToken", value, true); }
		}

		public string UserPassword
		{
			get { return GetLocal<string>("UserPassword"); }
			set { SetLocal("UserPassword", value, true); }
		}

		/// <summary>
		/// The country of the device's region
		/// </summary>
		public Location DefaultLocation
		{
			// The three-letter ISO code of the current region, for example GBR for the United
			// Kingdom.
			get { return new Location { Country = RegionInfo.CurrentRegion.ThreeLetterISORegionName }; }
		}

		static T Get<T>(ISharedPreferences preferences, string key, T defaultValue)
		{
			var text = preferences.GetString(key, null);
			// A missing key gives the caller's default.
			if (text == null)
				return defaultValue;
			// Convert.ToString writes an enum as its name, so enums are parsed back by name.
			if (typeof(T).IsEnum)
				return (T)Enum.Parse(typeof(T), text);
			return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
		}

		static void Set<T>(ISharedPreferences preferences, string key, T value, bool saveNow)
		{
			var editor = preferences.Edit();
			// Null removes the key, so the next Get returns the default; a value type's default
			// such as 0 is stored as text instead.
			if (value == null)
				editor.Remove(key);
			else
				editor.PutString(key, Convert.ToString(value, CultureInfo.InvariantCulture));
			// Commit writes synchronously; Apply writes in the background.
			if (saveNow)
				editor.Commit();
			else
				editor.Apply();
		}
	}
}
