using System;
using System.Reflection;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.Views;

namespace com.lanvoto.app
{
	public static class AndroidExtensions
	{
		/// <summary>
		/// Finds the view with the given id; returns whether it was found
		/// </summary>
		public static bool FindViewById<TView>(this View view, out TView result, int id) where TView : View
		{
			result = view.FindViewById<TView>(id);
			return result != null;
		}

		public static bool FindViewById<TView>(this View view, int id, out TView result) where TView : View
		{
			return view.FindViewById(out result, id);
		}

		public static LayoutInflater GetLayoutInflater(this Context context)
		{
			return LayoutInflater.From(context);
		}

		/// <summary>
		/// The outermost activity that holds this one (itself when it is not embedded)
		/// </summary>
		public static Activity TopActivity(this Activity activity)
		{
			if (activity == null)
				return null;
			while (activity.Parent != null)
				activity = activity.Parent;
			return activity;
		}

		static readonly Regex RXResourceLookup = new Regex(@"\{@string/(\w+)\}");

		/// <summary>
		/// Replaces each {@string/name} in text with that string resource
		/// </summary>
		public static string ExpandResourceLookups(this string text, Android.Content.Res.Resources resources)
		{
			if (string.IsNullOrEmpty(text))
				return text;
			return RXResourceLookup.Replace(text, m =>
				{
					var field = typeof(Resource.String).GetField(m.Groups[1].Value, BindingFlags.Public | BindingFlags.Static);
					return field == null ? m.Value : resources.GetString((int)field.GetValue(null));
				});
		}

		public static string GetStringAndExpandResourceLookups(this Android.Content.Res.Resources resources, int id)
		{
			return resources.GetString(id).ExpandResourceLookups(resources);
		}
	}
}
