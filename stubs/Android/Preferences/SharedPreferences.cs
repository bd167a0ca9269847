// Stand-in for Android.Content.ISharedPreferences and Android.Preferences.PreferenceManager: typed key/values kept in an XML file per name under the data folder (LANVOTO_DATA_DIR, default ~/.lanvoto).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Host;
using Android.Preferences;

namespace Android.Content {
	public enum FileCreationMode {
		Private = 0
	}

	public partial interface ISharedPreferencesOnSharedPreferenceChangeListener {
		void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key);
	}

	public partial interface ISharedPreferencesEditor {
		ISharedPreferencesEditor PutString(string key, string value);
		ISharedPreferencesEditor PutInt(string key, int value);
		ISharedPreferencesEditor PutLong(string key, long value);
		ISharedPreferencesEditor PutBoolean(string key, bool value);
		ISharedPreferencesEditor Remove(string key);
		bool Commit();
		void Apply();
	}

	public partial interface ISharedPreferences {
		IDictionary<string, object> All { get; }
		bool Contains(string key);
		string GetString(string key, string defValue);
		int GetInt(string key, int defValue);
		long GetLong(string key, long defValue);
		bool GetBoolean(string key, bool defValue);
		ISharedPreferencesEditor Edit();
		void RegisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener);
		void UnregisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener);
	}
}

namespace Android.Preferences {
	using Android.Content;

	public static partial class PreferenceManager {
		public static ISharedPreferences GetDefaultSharedPreferences(Context context) {
			return SharedPreferencesFile.Get(context.PackageName + "_preferences");
		}
	}

	sealed class SharedPreferencesFile : Java.Lang.Object, ISharedPreferences {
		static readonly Dictionary<string, SharedPreferencesFile> files = new Dictionary<string, SharedPreferencesFile>();
		readonly string path;
		readonly Dictionary<string, object> values = new Dictionary<string, object>();
		readonly List<ISharedPreferencesOnSharedPreferenceChangeListener> listeners = new List<ISharedPreferencesOnSharedPreferenceChangeListener>();

		SharedPreferencesFile(string name) {
			Name = name;
			path = Path.Combine(DataDirectory, "shared_prefs", name + ".xml");
			if (File.Exists(path)) {
				foreach (var e in XDocument.Load(path).Root.Elements()) {
					var key = (string)e.Attribute("name");
					var v = (string)e.Attribute("value");
					// Only string, int, long and boolean entries are read; a float or string-set
					// entry in the file is dropped here, where Android reads it.
					switch (e.Name.LocalName) {
					case "string": values[key] = e.Value; break;
					case "int": values[key] = int.Parse(v, CultureInfo.InvariantCulture); break;
					case "long": values[key] = long.Parse(v, CultureInfo.InvariantCulture); break;
					case "boolean": values[key] = v == "true"; break;
					}
				}
			}
		}

		public string Name { get; private set; }

		public static string DataDirectory {
			get {
				var dir = Environment.GetEnvironmentVariable("LANVOTO_DATA_DIR");
				if (string.IsNullOrEmpty(dir))
					dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".lanvoto");
				return dir;
			}
		}

		public static SharedPreferencesFile Get(string name) {
			lock (files) {
				SharedPreferencesFile f;
				if (!files.TryGetValue(name, out f))
					files[name] = f = new SharedPreferencesFile(name);
				return f;
			}
		}

		public static IList<SharedPreferencesFile> Opened {
			get {
				lock (files)
					return files.Values.OrderBy(f => f.Name, StringComparer.Ordinal).ToList();
			}
		}

		public IDictionary<string, object> All {
			get {
				lock (values)
					return new SortedDictionary<string, object>(values, StringComparer.Ordinal);
			}
		}

		public bool Contains(string key) {
			lock (values)
				return values.ContainsKey(key);
		}

		T Get<T>(string key, T defValue) {
			lock (values) {
				object v;
				if (!values.TryGetValue(key, out v))
					return defValue;
				if (v is T)
					return (T)v;
				throw new InvalidCastException("Preference " + key + " is a " + v.GetType().Name + ", not a " + typeof(T).Name);
			}
		}

		public string GetString(string key, string defValue) {
			return Get(key, defValue);
		}

		public int GetInt(string key, int defValue) {
			return Get(key, defValue);
		}

		public long GetLong(string key, long defValue) {
			return Get(key, defValue);
		}

		public bool GetBoolean(string key, bool defValue) {
			return Get(key, defValue);
		}

		public ISharedPreferencesEditor Edit() {
			return new Editor(this);
		}

		public void RegisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener) {
			// Listeners are held strongly here until unregistered; Android keeps them only weakly,
			// so there an otherwise unreferenced listener can be collected.
			lock (listeners)
				if (!listeners.Contains(listener))
					listeners.Add(listener);
		}

		public void UnregisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener) {
			lock (listeners)
				listeners.Remove(listener);
		}

		void Save() {
			var root = new XElement("map");
			lock (values) {
				foreach (var kv in values.OrderBy(kv => kv.Key, StringComparer.Ordinal)) {
					var v = kv.Value;
					if (v is string s)
						root.Add(new XElement("string", new XAttribute("name", kv.Key), s));
					else
						root.Add(new XElement(v is int ? "int" : v is long ? "long" : "boolean",
							new XAttribute("name", kv.Key), new XAttribute("value", v is bool b ? (b ? "true" : "false") : Convert.ToString(v, CultureInfo.InvariantCulture))));
				}
			}
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			new XDocument(root).Save(path);
		}

		void Apply(Dictionary<string, object> changes, HashSet<string> removed) {
			var changed = new List<string>();
			lock (values) {
				foreach (var key in removed)
					if (values.Remove(key))
						changed.Add(key);
				foreach (var kv in changes) {
					object old;
					if (!values.TryGetValue(kv.Key, out old) || !Equals(old, kv.Value))
						changed.Add(kv.Key);
					values[kv.Key] = kv.Value;
				}
			}
			Save();
			List<ISharedPreferencesOnSharedPreferenceChangeListener> targets;
			lock (listeners)
				targets = listeners.ToList();
			if (targets.Count == 0)
				return;
			foreach (var key in changed.Distinct()) {
				var k = key;
				Phone.Post(() => {
					foreach (var l in targets)
						l.OnSharedPreferenceChanged(this, k);
				});
			}
		}

		sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor {
			readonly SharedPreferencesFile file;
			readonly Dictionary<string, object> changes = new Dictionary<string, object>();
			readonly HashSet<string> removed = new HashSet<string>();

			public Editor(SharedPreferencesFile file) {
				this.file = file;
			}

			ISharedPreferencesEditor Put(string key, object value) {
				if (value == null) {
					removed.Add(key);
					changes.Remove(key);
				} else {
					changes[key] = value;
					removed.Remove(key);
				}
				return this;
			}

			public ISharedPreferencesEditor PutString(string key, string value) {
				return Put(key, value);
			}

			public ISharedPreferencesEditor PutInt(string key, int value) {
				return Put(key, value);
			}

			public ISharedPreferencesEditor PutLong(string key, long value) {
				return Put(key, value);
			}

			public ISharedPreferencesEditor PutBoolean(string key, bool value) {
				return Put(key, value);
			}

			public ISharedPreferencesEditor Remove(string key) {
				return Put(key, null);
			}

			public bool Commit() {
				// The editor keeps its pending changes after a commit, so committing it again
				// reapplies them, where Android clears them; a failed write throws here instead of
				// returning false as on Android.
				file.Apply(changes, removed);
				return true;
			}

			public void Apply() {
				// Writes the file before returning, like Commit; Android's Apply updates memory at
				// once and writes to disk in the background.
				Commit();
			}
		}
	}
}
