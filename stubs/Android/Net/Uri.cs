// Stand-in for Android.Net.Uri: an immutable URI reference with its parts.
namespace Android.Net {
	public sealed partial class Uri : Java.Lang.Object {
		readonly string text;

		Uri(string text) {
			// A null string gives an empty Uri in this stub, unlike Android, whose Uri.parse
			// throws.
			this.text = text ?? "";
			int colon = this.text.IndexOf(':');
			int slash = this.text.IndexOf('/');
			if (colon > 0 && (slash < 0 || colon < slash))
				Scheme = this.text.Substring(0, colon);
			string rest = Scheme != null ? this.text.Substring(colon + 1) : this.text;
			int hash = rest.IndexOf('#');
			if (hash >= 0)
				rest = rest.Substring(0, hash);
			int q = rest.IndexOf('?');
			if (q >= 0)
				rest = rest.Substring(0, q);
			if (rest.StartsWith("//")) {
				rest = rest.Substring(2);
				int end = rest.IndexOf('/');
				string authority = end < 0 ? rest : rest.Substring(0, end);
				int at = authority.LastIndexOf('@');
				Host = authority.Substring(at + 1);
				int port = Host.LastIndexOf(':');
				if (port >= 0)
					Host = Host.Substring(0, port);
				Path = end < 0 ? "" : rest.Substring(end);
			} else if (Scheme == null || rest.StartsWith("/")) {
				Path = rest;
			}
		}

		public string Scheme { get; private set; }

		public string Host { get; private set; }

		/// <summary>
		/// The path is kept as written and still percent-encoded here, unlike Android's path, which
		/// is decoded.
		/// </summary>
		public string Path { get; private set; }

		public static Uri Parse(string uriString) {
			return new Uri(uriString);
		}

		public static Uri FromParts(string scheme, string ssp, string fragment) {
			return new Uri(scheme + ":" + global::System.Uri.EscapeDataString(ssp ?? "").Replace("%40", "@") + (fragment != null ? "#" + global::System.Uri.EscapeDataString(fragment) : ""));
		}

		public override string ToString() {
			return text;
		}

		public override bool Equals(object obj) {
			return obj is Uri u && u.text == text;
		}

		public override int GetHashCode() {
			return text.GetHashCode();
		}
	}
}
