// Stand-in for java.lang.String (Java.Lang.String): a .NET string wrapped as a Java object, and Format with
// java.util.Formatter's "%1$s"/"%d"/"%.2f" conversions, as used by Context.GetString(id, args) too.
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Java.Lang {
	public sealed partial class String : Object, ICharSequence {
		readonly string value;

		public String(string value) {
			this.value = value ?? "";
		}

		public int Length() {
			return value.Length;
		}

		public char CharAt(int index) {
			return value[index];
		}

		public override string ToString() {
			return value;
		}

		public override bool Equals(object obj) {
			return obj is String s && s.value == value;
		}

		public override int GetHashCode() {
			return value.GetHashCode();
		}

		static readonly Regex spec = new Regex(@"%(?:(\d+)\$)?([-#+ 0,(]*)(\d+)?(?:\.(\d+))?([a-zA-Z%])");

		public static string Format(string format, params Object[] args) {
			if (format == null)
				return null;
			int next = 0;
			return spec.Replace(format, m => {
				char conv = m.Groups[5].Value[0];
				if (conv == '%')
					return "%";
				if (conv == 'n')
					return "\n";
				int index = m.Groups[1].Success ? int.Parse(m.Groups[1].Value) - 1 : next++;
				// A missing argument is taken as null here, so %s prints "null" and %d prints 0;
				// Java throws MissingFormatArgumentException instead.
				object arg = args != null && index < args.Length ? args[index] : null;
				if (arg is Java.Lang.Object jo && !(arg is Java.Lang.String))
					arg = jo.ToString();
				string text;
				string prec = m.Groups[4].Value;
				switch (char.ToLowerInvariant(conv)) {
				case 'd':
					text = Convert.ToInt64(Number(arg), CultureInfo.InvariantCulture).ToString(m.Groups[2].Value.Contains(",") ? "#,0" : "0", CultureInfo.InvariantCulture);
					break;
				case 'f':
					text = Convert.ToDouble(Number(arg), CultureInfo.InvariantCulture).ToString((m.Groups[2].Value.Contains(",") ? "#,0." : "0.") + new string('0', prec.Length > 0 ? int.Parse(prec) : 6), CultureInfo.InvariantCulture);
					break;
				case 'x':
					text = Convert.ToInt64(Number(arg), CultureInfo.InvariantCulture).ToString("x");
					break;
				default:
					text = arg == null ? "null" : arg.ToString();
					if (prec.Length > 0 && text.Length > int.Parse(prec))
						text = text.Substring(0, int.Parse(prec));
					break;
				}
				if (char.IsUpper(conv))
					text = text.ToUpperInvariant();
				if (m.Groups[3].Success) {
					int width = int.Parse(m.Groups[3].Value);
					text = m.Groups[2].Value.Contains("-") ? text.PadRight(width) : text.PadLeft(width, m.Groups[2].Value.Contains("0") ? '0' : ' ');
				}
				return text;
			});
		}

		static object Number(object arg) {
			if (arg is Java.Lang.Integer i)
				return i.IntValue();
			if (arg is string s)
				return double.Parse(s, CultureInfo.InvariantCulture);
			return arg ?? 0;
		}
	}
}
