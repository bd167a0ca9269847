// Stand-in for Android.Content.Res.Resources: the app's values (strings, arrays, integers, bools, colors, dimens, plurals) read from Resources/values/*.xml.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Android.Runtime;
using Android.Util;

namespace Android.Content.Res {
	public partial class Resources : Java.Lang.Object {
		static Resources system;
		static Resources app;
		readonly Dictionary<string, XElement> values = new Dictionary<string, XElement>();
		readonly Dictionary<int, string> framework;

		Resources(string valuesDirectory, Dictionary<int, string> framework) {
			this.framework = framework;
			if (valuesDirectory != null && Directory.Exists(valuesDirectory)) {
				// A later file's entry with the same type and name replaces an earlier one here,
				// while Android's build rejects such duplicates.
				foreach (var file in Directory.GetFiles(valuesDirectory, "*.xml").OrderBy(f => f, StringComparer.Ordinal)) {
					foreach (var e in XDocument.Load(file).Root.Elements()) {
						string type = TypeOf(e);
						var name = (string)e.Attribute("name");
						if (type != null && name != null)
							values[type + "/" + name] = e;
					}
				}
			}
			DisplayMetrics = new DisplayMetrics();
		}

		// The framework's own resources (android:string/ok, ...).
		public static Resources System {
			// Only these five framework values exist in this stub, in fixed English; Android's
			// system resources hold the whole framework set, localized.
			get {
				if (system == null)
					system = new Resources(null, new Dictionary<int, string> {
						{ Android.Resource.String.Ok, "OK" }, { Android.Resource.String.Cancel, "Cancel" },
						{ Android.Resource.String.Yes, "Yes" }, { Android.Resource.String.No, "No" },
						{ Android.Resource.Integer.ConfigShortAnimTime, "200" }
					});
				return system;
			}
		}

		// The app's resources, from Resources/values beside the app assembly.
		internal static Resources App {
			get {
				if (app == null)
					app = new Resources(Path.Combine(ResourceTable.ResourcesDirectory, "values"), System.framework);
				return app;
			}
		}

		public DisplayMetrics DisplayMetrics { get; private set; }

		static string TypeOf(XElement e) {
			switch (e.Name.LocalName) {
			case "string": return "string";
			case "string-array": return "array";
			case "integer-array": return "array";
			case "array": return "array";
			case "integer": return "integer";
			case "bool": return "bool";
			case "color": return "color";
			case "dimen": return "dimen";
			case "plurals": return "plurals";
			case "item": return (string)e.Attribute("type");
			default: return null;
			}
		}

		XElement Find(int id) {
			string name = ResourceTable.GetName(id);
			XElement e;
			if (name == null || !values.TryGetValue(name, out e))
				throw new NotFoundException("Resource ID #0x" + id.ToString("x") + (name != null ? " (" + name + ")" : "") + " not found");
			return e;
		}

		string Raw(int id) {
			string text;
			if (framework != null && framework.TryGetValue(id, out text))
				return text;
			return Resolve(Find(id).Value);
		}

		string Resolve(string value) {
			value = value.Trim();
			if (value.StartsWith("@")) {
				int id = ResourceTable.ParseReference(value);
				if (id != 0)
					return Raw(id);
			}
			return value;
		}

		// Android's rules for a string value: collapse white space outside quotes, drop the quotes, undo backslash escapes.
		static string Unescape(string raw) {
			var sb = new StringBuilder();
			bool quoted = false;
			bool space = false;
			for (int i = 0; i < raw.Length; i++) {
				char c = raw[i];
				if (c == '"') {
					quoted = !quoted;
					continue;
				}
				if (c == '\\' && i + 1 < raw.Length) {
					char n = raw[++i];
					sb.Append(n == 'n' ? '\n' : n == 't' ? '\t' : n == 'u' && i + 4 < raw.Length ? (char)Convert.ToInt32(raw.Substring(i + 1, 4), 16) : n);
					if (n == 'u' && i + 4 < raw.Length)
						i += 4;
					space = false;
					continue;
				}
				if (!quoted && char.IsWhiteSpace(c)) {
					if (!space)
						sb.Append(' ');
					space = true;
					continue;
				}
				space = false;
				sb.Append(c);
			}
			return sb.ToString().Trim(' ');
		}

		public string GetString(int id) {
			string text;
			if (framework != null && framework.TryGetValue(id, out text))
				return text;
			var e = Find(id);
			string value = e.Value.Trim();
			if (value.StartsWith("@") && ResourceTable.ParseReference(value) != 0)
				return GetString(ResourceTable.ParseReference(value));
			return Unescape(InnerText(e));
		}

		public string GetString(int id, params Java.Lang.Object[] formatArgs) {
			return Java.Lang.String.Format(GetString(id), formatArgs);
		}

		// Text of a string element, its markup (<b>, <i>, ...) kept as written.
		static string InnerText(XElement e) {
			return string.Concat(e.Nodes().Select(n => n is XText t ? t.Value : n.ToString(SaveOptions.DisableFormatting)));
		}

		public string GetQuantityText(int id, int quantity) {
			var e = Find(id);
			// Quantities are chosen by number alone here (0 to zero, 1 to one, else other);
			// Android chooses by the locale's plural rules, so in English 0 takes other and zero
			// items are ignored.
			string wanted = quantity == 0 ? "zero" : quantity == 1 ? "one" : "other";
			var item = e.Elements("item").FirstOrDefault(i => (string)i.Attribute("quantity") == wanted)
				?? e.Elements("item").FirstOrDefault(i => (string)i.Attribute("quantity") == (quantity == 1 ? "one" : "other"))
				?? e.Elements("item").First();
			return Unescape(InnerText(item));
		}

		public string[] GetStringArray(int id) {
			return Find(id).Elements("item").Select(i => {
				string v = i.Value.Trim();
				int r = v.StartsWith("@") ? ResourceTable.ParseReference(v) : 0;
				return r != 0 ? GetString(r) : Unescape(InnerText(i));
			}).ToArray();
		}

		public int[] GetIntArray(int id) {
			return Find(id).Elements("item").Select(i => ParseInt(Resolve(i.Value))).ToArray();
		}

		public int GetInteger(int id) {
			return ParseInt(Raw(id));
		}

		public bool GetBoolean(int id) {
			return string.Equals(Raw(id), "true", StringComparison.OrdinalIgnoreCase);
		}

		public Android.Graphics.Color GetColor(int id) {
			return new Android.Graphics.Color(ParseColor(Raw(id)));
		}

		internal static int ParseColor(string v) {
			v = v.Trim().TrimStart('#');
			if (v.Length == 3 || v.Length == 4)
				v = string.Concat(v.Select(c => new string(c, 2)));
			uint argb = uint.Parse(v, NumberStyles.HexNumber);
			if (v.Length == 6)
				argb |= 0xff000000;
			return unchecked((int)argb);
		}

		static int ParseInt(string v) {
			v = v.Trim();
			if (v.StartsWith("0x"))
				return Convert.ToInt32(v.Substring(2), 16);
			return int.Parse(v, CultureInfo.InvariantCulture);
		}

		public partial class NotFoundException : Java.Lang.Exception {
			public NotFoundException(string message) : base(message) {
			}
		}
	}
}
