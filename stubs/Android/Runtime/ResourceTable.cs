// Host side of the stand-in for Android's resource table (aapt's R ids): reads the ids from the app's generated Resource class.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.Content;

namespace Android.Runtime {
	public static class ResourceTable {
		static readonly string[,] typeClasses = {
			{ "id", "Id" }, { "layout", "Layout" }, { "string", "String" }, { "color", "Color" }, { "array", "Array" },
			{ "integer", "Integer" }, { "bool", "Boolean" }, { "drawable", "Drawable" }, { "xml", "Xml" }, { "menu", "Menu" },
			{ "style", "Style" }, { "dimen", "Dimension" }, { "attr", "Attribute" }, { "plurals", "Plurals" },
			{ "anim", "Animation" }, { "raw", "Raw" }
		};
		static readonly object sync = new object();
		static Dictionary<string, int> ids;
		static Dictionary<int, string> names;
		static Assembly appAssembly;

		public static Assembly AppAssembly {
			get {
				if (appAssembly == null)
					appAssembly = FindAppAssembly();
				return appAssembly;
			}
			set { appAssembly = value; }
		}

		// The assemblies of this run of the app (the console loads each run in a load context of its own): search these, not the AppDomain.
		public static IEnumerable<Assembly> ProcessAssemblies {
			get {
				var own = System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(typeof(ResourceTable).Assembly);
				var mine = own.Assemblies.ToList();
				if (own != System.Runtime.Loader.AssemblyLoadContext.Default)
					mine.AddRange(System.Runtime.Loader.AssemblyLoadContext.Default.Assemblies.Where(a => !mine.Any(m => m.GetName().Name == a.GetName().Name)));
				return mine;
			}
		}

		public static Type AppResourceClass {
			get {
				var asm = AppAssembly;
				if (asm == null)
					return null;
				return asm.GetTypes().FirstOrDefault(t => t.Name == "Resource" && !t.IsNested && t.GetNestedType("Layout") != null);
			}
		}

		public static string ResourcesDirectory {
			get {
				var asm = AppAssembly;
				var dir = asm != null && !string.IsNullOrEmpty(asm.Location) ? Path.GetDirectoryName(asm.Location) : AppContext.BaseDirectory;
				return Path.Combine(dir, "Resources");
			}
		}

		static Assembly FindAppAssembly() {
			var entry = Assembly.GetEntryAssembly();
			if (entry != null) {
				var name = entry.GetReferencedAssemblies().FirstOrDefault(n => n.Name == "LanvoTo");
				if (name != null)
					return Assembly.Load(name);
			}
			var own = typeof(ResourceTable).Assembly;
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies()) {
				if (asm == own || asm.IsDynamic)
					continue;
				Type[] types;
				try {
					types = asm.GetTypes();
				} catch (ReflectionTypeLoadException e) {
					types = e.Types.Where(t => t != null).ToArray();
				}
				if (types.Any(t => t.Name == "Resource" && !t.IsNested && t.GetNestedType("Layout") != null && t.GetNestedType("Id") != null
					&& (t.GetField("PackageName") != null || t.GetMethod("UpdateIdValues", BindingFlags.Public | BindingFlags.Static, null, Type.EmptyTypes, null) != null)))
					return asm;
			}
			return null;
		}

		static void Load() {
			lock (sync) {
				if (ids != null)
					return;
				var byName = new Dictionary<string, int>();
				var byId = new Dictionary<int, string>();
				var res = AppResourceClass;
				for (int i = 0; i < typeClasses.GetLength(0); i++) {
					string type = typeClasses[i, 0];
					if (res != null)
						AddFields(res.GetNestedType(typeClasses[i, 1]), type, "", byName, byId, false);
					AddFields(typeof(Android.Resource).GetNestedType(typeClasses[i, 1]), type, "android:", byName, byId, true);
				}
				names = byId;
				ids = byName;
			}
		}

		static void AddFields(Type holder, string type, string prefix, Dictionary<string, int> byName, Dictionary<int, string> byId, bool framework) {
			if (holder == null)
				return;
			foreach (var f in holder.GetFields(BindingFlags.Public | BindingFlags.Static)) {
				if (f.FieldType != typeof(int))
					continue;
				int value = (int)f.GetValue(null);
				string name = framework ? FrameworkName(f.Name) : f.Name;
				byName[type + "/" + prefix + name] = value;
				if (!byId.ContainsKey(value))
					byId[value] = type + "/" + prefix + name;
			}
		}

		// Xamarin's Pascal-case names of the framework's ids, as Android writes them (SimpleListItem1 -> simple_list_item_1).
		static string FrameworkName(string name) {
			var sb = new System.Text.StringBuilder();
			for (int i = 0; i < name.Length; i++) {
				char c = name[i];
				if (i > 0 && char.IsUpper(c))
					sb.Append('_');
				sb.Append(char.ToLowerInvariant(c));
			}
			string s = sb.ToString();
			if (s.StartsWith("simple_") && char.IsDigit(s[s.Length - 1]))
				s = s.Substring(0, s.Length - 1) + "_" + s[s.Length - 1];
			return s;
		}

		public static int GetId(string type, string name) {
			if (string.IsNullOrEmpty(type) || string.IsNullOrEmpty(name))
				return 0;
			Load();
			int id;
			if (ids.TryGetValue(type + "/" + name, out id))
				return id;
			return 0;
		}

		/// <summary>
		/// An unknown id gives null here, where Android's GetResourceName throws
		/// Resources.NotFoundException; known names read "type/name" or "type/android:name" rather
		/// than Android's "package:type/name".
		/// </summary>
		public static string GetName(int id) {
			Load();
			string name;
			return names.TryGetValue(id, out name) ? name : null;
		}

		/// <summary>
		/// Also null for an unknown id, where Android's GetResourceEntryName throws.
		/// </summary>
		public static string GetEntryName(int id) {
			string name = GetName(id);
			if (name == null)
				return null;
			name = name.Substring(name.IndexOf('/') + 1);
			return name.StartsWith("android:") ? name.Substring(8) : name;
		}

		// "@string/x", "@android:string/ok" and "?..." references to their text; any other value unchanged.
		public static string ResolveText(Context ctx, string value) {
			if (string.IsNullOrEmpty(value) || value[0] != '@')
				return value;
			int slash = value.IndexOf('/');
			if (slash < 0)
				return value;
			string type = value.Substring(1, slash - 1);
			string name = value.Substring(slash + 1);
			if (type.StartsWith("android:")) {
				type = type.Substring(8);
				name = "android:" + name;
			}
			if (type != "string")
				return value;
			int id = GetId(type, name);
			if (id == 0)
				return value;
			var resources = ctx != null ? ctx.Resources : Android.Content.Res.Resources.System;
			return resources.GetString(id);
		}

		// Parses a reference such as "@string/x", "@+id/y" or "@android:id/list" to its id (0 when unknown).
		public static int ParseReference(string value) {
			if (string.IsNullOrEmpty(value) || value[0] != '@')
				return 0;
			int slash = value.IndexOf('/');
			if (slash < 0)
				return 0;
			string type = value.Substring(1, slash - 1).TrimStart('+');
			string name = value.Substring(slash + 1);
			if (type.StartsWith("android:")) {
				type = type.Substring(8);
				name = "android:" + name;
			}
			return GetId(type, name);
		}
	}

	public static class ResourceIdManager {
		static bool updating;
		static bool updated;

		public static void UpdateIdValues() {
			if (updating || updated)
				return;
			updating = true;
			try {
				var res = ResourceTable.AppResourceClass;
				var m = res == null ? null : res.GetMethod("UpdateIdValues", BindingFlags.Public | BindingFlags.Static, null, Type.EmptyTypes, null);
				if (m != null)
					m.Invoke(null, null);
				updated = true;
			} finally {
				updating = false;
			}
		}
	}
}
