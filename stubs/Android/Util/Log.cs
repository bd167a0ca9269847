// Stand-in for Android.Util.Log (logcat): lines go to standard error when LANVOTO_LOG is set (to v, d, i, w or e: the lowest priority shown).
using System;

namespace Android.Util {
	public enum LogPriority {
		Verbose = 2,
		Debug = 3,
		Info = 4,
		Warn = 5,
		Error = 6,
		Assert = 7
	}

	public static partial class Log {
		static readonly LogPriority? threshold = Threshold(Environment.GetEnvironmentVariable("LANVOTO_LOG"));

		static LogPriority? Threshold(string value) {
			if (string.IsNullOrEmpty(value))
				return null;
			switch (char.ToLowerInvariant(value[0])) {
			case 'v': return LogPriority.Verbose;
			case 'd': return LogPriority.Debug;
			case 'i': return LogPriority.Info;
			case 'w': return LogPriority.Warn;
			case 'e': return LogPriority.Error;
			default: return LogPriority.Verbose;
			}
		}

		public static int WriteLine(LogPriority priority, string tag, string msg) {
			if (threshold == null || priority < threshold.Value)
				return 0;
			string line = priority.ToString()[0] + "/" + tag + ": " + msg;
			lock (Console.Error)
				Console.Error.WriteLine(line);
			return line.Length;
		}
	}
}
