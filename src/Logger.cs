/*
 * Writes messages to the Android log under a tag taken from Logger's namespace. Each message is
 * prefixed with a sequence number and the seconds elapsed since the class was initialized. The
 * level helpers all forward to Log, which formats and writes. LogStackTrace sends the current
 * stack through Log one line at a time, leaving out its own frames.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Android.Util;

namespace com.lanvoto.app
{
	public static partial class Logger
	{
		static readonly object _logCountLocker = new object();
		static DateTime _logStart = DateTime.UtcNow;
		static int _logCount = 0;

		/// <summary>
		/// Increments under a lock so concurrent loggers get distinct, increasing numbers; the
		/// first call returns 1.
		/// </summary>
		static int NextLogID()
		{
			lock (_logCountLocker) {
				return ++_logCount;
			}
		}

		/// <summary>
		/// Resolved once, on first use, to the namespace string com.lanvoto.app.
		/// </summary>
		static Lazy<string> _logTag = new Lazy<string>(() => typeof(Logger).Namespace);
		static string LogTag { get { return _logTag.Value; } }

		//	http://developer.android.com/reference/android/util/Log.html
		public static void LogVerbose(string format, params object[] formatArgs)
		{
			Log(LogPriority.Verbose, format, formatArgs);
		}

		public static void LogDebug(string format, params object[] formatArgs)
		{
			Log(LogPriority.Debug, format, formatArgs);
		}

		public static void LogInfo(string format, params object[] formatArgs)
		{
			Log(LogPriority.Info, format, formatArgs);
		}

		public static void LogAssert(string format, params object[] formatArgs)
		{
			Log(LogPriority.Assert, format, formatArgs);
		}

		public static void LogWarning(string format, params object[] formatArgs)
		{
			Log(LogPriority.Warn, format, formatArgs);
		}

		public static void LogError(string format, params object[] formatArgs)
		{
			Log(LogPriority.Error, format, formatArgs);
		}

		public static void Log(LogPriority priority, string format, params object[] formatArgs)
		{
			// Without arguments the text is used verbatim, so braces in exception text or stack
			// lines are not parsed as placeholders.
			string message = format ?? "";
			if (formatArgs != null && formatArgs.Length > 0)
			{
				try {
					message = string.Format(format, formatArgs);
				} catch (FormatException) {
					// For an invalid format, such as Log(p, "x={1}", 5), the output is "x={1} 5".
					message = format + " " + string.Join(", ", formatArgs);
				}
			}
			var elapsed = DateTime.UtcNow - _logStart;
			// The third message logged 1.5 seconds after start reads "#3 +1.500s text".
			Android.Util.Log.WriteLine(priority, LogTag, string.Format("#{0} +{1:0.000}s {2}", NextLogID(), elapsed.TotalSeconds, message));
		}

		public static void LogException(Exception ex)
		{
			Log(LogPriority.Error, ex.ToString());
		}

		static Regex RXLogStackTrace = new Regex(@"\s*at.*?LogStackTrace\(.*$");
		static Regex RXGetStackTrace = new Regex(@"\s*at.*?System\.Environment\.get_StackTrace\(.*$");

		public static void LogStackTrace(LogPriority priority = LogPriority.Verbose)
		{
			var lines = Environment.StackTrace.Split("\r\n".ToCharArray())
								 .Where((ss) => !RXLogStackTrace.IsMatch(ss) && !RXGetStackTrace.IsMatch(ss));
			foreach(var line in lines)
				Log(priority, line);
		}
	}
}
