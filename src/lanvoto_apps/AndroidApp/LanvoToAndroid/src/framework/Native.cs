using System;
using Android.App;

namespace com.lanvoto.app
{
	/// <summary>
	/// Java character sequences for the views and adapters that take them
	/// </summary>
	internal static class Native
	{
		/// <summary>
		/// The string resource resId
		/// </summary>
		public static Java.Lang.ICharSequence T(int resId)
		{
			// Uses the application context, so it works without an activity.
			return new Java.Lang.String(Application.Context.GetString(resId));
		}

		/// <summary>
		/// A Java format string (%d, %s...) filled with args
		/// </summary>
		public static Java.Lang.ICharSequence F(string format, params Java.Lang.Object[] args)
		{
			// Java formatting rules apply, not .NET's {0} placeholders.
			return new Java.Lang.String(Java.Lang.String.Format(format, args));
		}
	}
}
