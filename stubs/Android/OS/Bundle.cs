// Stand-in for Android.OS.Bundle: a map of keys to values (extras, arguments, saved state).
using System.Collections.Generic;
using System.Linq;

namespace Android.OS {
	public sealed partial class Bundle : Java.Lang.Object {
		readonly Dictionary<string, object> map = new Dictionary<string, object>();

		public Bundle() {
		}

		public Bundle(Bundle b) {
			if (b != null)
				foreach (var kv in b.map)
					map[kv.Key] = kv.Value;
		}

		internal IDictionary<string, object> Map {
			get { return map; }
		}

		public bool ContainsKey(string key) {
			return map.ContainsKey(key);
		}

		public void Remove(string key) {
			map.Remove(key);
		}

		public Java.Lang.Object Get(string key) {
			object v;
			if (!map.TryGetValue(key, out v) || v == null)
				return null;
			// Values that are not Java objects come back as a Java.Lang.String of their invariant
			// text, so an int gives a string here where Android gives an Integer.
			return v as Java.Lang.Object ?? new Java.Lang.String(System.Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture));
		}

		internal object GetValue(string key) {
			object v;
			return map.TryGetValue(key, out v) ? v : null;
		}

		internal void PutValue(string key, object value) {
			map[key] = value;
		}

		public void PutString(string key, string value) {
			map[key] = value;
		}

		public void PutInt(string key, int value) {
			map[key] = value;
		}

		public void PutLong(string key, long value) {
			map[key] = value;
		}

		public string GetString(string key) {
			return GetValue(key) as string;
		}

		public string GetString(string key, string defaultValue) {
			return GetValue(key) as string ?? defaultValue;
		}

		public int GetInt(string key) {
			return GetInt(key, 0);
		}

		public int GetInt(string key, int defaultValue) {
			return GetValue(key) is int i ? i : defaultValue;
		}

		public long GetLong(string key) {
			return GetLong(key, 0L);
		}

		public long GetLong(string key, long defaultValue) {
			var v = GetValue(key);
			// An int value is widened here, while Android returns the default for a key that holds
			// an int.
			return v is long l ? l : v is int i ? i : defaultValue;
		}

		public bool GetBoolean(string key) {
			return GetBoolean(key, false);
		}

		public bool GetBoolean(string key, bool defaultValue) {
			return GetValue(key) is bool b ? b : defaultValue;
		}

		public string[] GetStringArray(string key) {
			return GetValue(key) as string[];
		}

		public override string ToString() {
			return "Bundle[{" + string.Join(", ", map.Select(kv => kv.Key + "=" + Show(kv.Value))) + "}]";
		}

		internal static string Show(object v) {
			if (v is string[] a)
				return "[" + string.Join(", ", a) + "]";
			if (v is bool b)
				return b ? "true" : "false";
			return System.Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
