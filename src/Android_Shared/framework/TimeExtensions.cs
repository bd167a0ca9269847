using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace com.lanvoto.app
{
	public static class TimeExtensions
	{
		/// <summary>
		/// Reads a list of times of day such as "7:30-20:30" (separated by '-' or ','), leaving out what is not a time
		/// </summary>
		public static IEnumerable<TimeSpan> ToTimes(this string text)
		{
			if (string.IsNullOrWhiteSpace(text))
				return Enumerable.Empty<TimeSpan>();
			var times = new List<TimeSpan> ();
			// Both separators split alike. "7:30-20:30" gives 7:30 and 20:30, "7,9" gives 7:00 and
			// 9:00, and "25:00" is dropped as out of range.
			foreach (var s in text.Split(new[] { '-', ',' }, StringSplitOptions.RemoveEmptyEntries)) {
				TimeSpan time;
				if (TimeSpan.TryParseExact(s.Trim(), new[] { @"h\:mm", @"hh\:mm", @"%h", @"hh" }, CultureInfo.InvariantCulture, out time))
					times.Add(time);
			}
			return times;
		}

		static TimeSpan Age(DateTime value)
		{
			// Unspecified and Utc kinds are both treated as UTC; only Local is converted.
			var utc = value.Kind == DateTimeKind.Local ? value.ToUniversalTime() : value;
			var age = DateTime.UtcNow - utc;
			// A time in the future counts as zero age, so it shows as "just now" or "now".
			return age < TimeSpan.Zero ? TimeSpan.Zero : age;
		}

		static string Plural(int n, string unit)
		{
			return string.Format("{0} {1}{2} ago", n, unit, n == 1 ? "" : "s");
		}

		/// <summary>
		/// "just now", "5 minutes ago", "3 hours ago", "yesterday", "4 days ago", or the date when older than a month
		/// </summary>
		public static string ToRelativeTimeString(this DateTime value)
		{
			var age = Age(value);
			if (age.TotalMinutes < 1)
				return "just now";
			// For example, 59.9 minutes gives "59 minutes ago" and 90 minutes gives "1 hour ago",
			// since the value is truncated.
			if (age.TotalHours < 1)
				return Plural((int)age.TotalMinutes, "minute");
			if (age.TotalDays < 1)
				return Plural((int)age.TotalHours, "hour");
			// Any age from 24 to 48 hours is "yesterday", whatever the calendar day.
			if (age.TotalDays < 2)
				return "yesterday";
			if (age.TotalDays < 31)
				return Plural((int)age.TotalDays, "day");
			return value.ToLocalTime().ToString("d MMM yyyy", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// "now", "5m", "3h", "4d", or the date when older than a month
		/// </summary>
		public static string ToRelativeTimeStringShort(this DateTime value)
		{
			var age = Age(value);
			if (age.TotalMinutes < 1)
				return "now";
			if (age.TotalHours < 1)
				return string.Format("{0}m", (int)age.TotalMinutes);
			if (age.TotalDays < 1)
				return string.Format("{0}h", (int)age.TotalHours);
			if (age.TotalDays < 31)
				return string.Format("{0}d", (int)age.TotalDays);
			return value.ToLocalTime().ToString("d MMM", CultureInfo.InvariantCulture);
		}
	}
}
