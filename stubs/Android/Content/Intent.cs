// Stand-in for Android.Content.Intent: an action, data, categories, flags, extras and an optional explicit component.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;

namespace Android.Content {
	[Flags]
	public enum ActivityFlags {
		FromBackground = 0x4,
		ReorderToFront = 0x20000,
		ClearTask = 0x8000,
		ClearTop = 0x4000000,
		NewTask = 0x10000000,
		SingleTop = 0x20000000,
		NoHistory = 0x40000000
	}

	public partial class Intent : Java.Lang.Object {
		public const string ActionMain = "android.intent.action.MAIN";
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionSend = "android.intent.action.SEND";
		public const string ActionSendto = "android.intent.action.SENDTO";
		public const string ActionChooser = "android.intent.action.CHOOSER";
		public const string CategoryDefault = "android.intent.category.DEFAULT";
		public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
		public const string CategoryLauncher = "android.intent.category.LAUNCHER";
		public const string ExtraText = "android.intent.extra.TEXT";
		public const string ExtraSubject = "android.intent.extra.SUBJECT";
		public const string ExtraTitle = "android.intent.extra.TITLE";
		public const string ExtraIntent = "android.intent.extra.INTENT";

		Bundle extras;
		readonly List<string> categories = new List<string>();

		public Intent() {
		}

		public Intent(Intent o) {
			Action = o.Action;
			Data = o.Data;
			Type = o.Type;
			Flags = o.Flags;
			ComponentType = o.ComponentType;
			categories.AddRange(o.categories);
			if (o.extras != null)
				extras = new Bundle(o.extras);
		}

		public Intent(string action) {
			Action = action;
		}

		public Intent(string action, Android.Net.Uri uri) {
			Action = action;
			Data = uri;
		}

		public Intent(Context packageContext, Type type) {
			ComponentType = type;
		}

		public string Action { get; set; }

		public Android.Net.Uri Data { get; set; }

		public string DataString {
			get { return Data == null ? null : Data.ToString(); }
		}

		public string Type { get; set; }

		public ActivityFlags Flags { get; set; }

		public ICollection<string> Categories {
			get { return categories.Count == 0 ? null : categories; }
		}

		// The explicit component: the app's class that this intent names, if any.
		public Type ComponentType { get; set; }

		public Bundle Extras {
			get { return extras == null ? null : new Bundle(extras); }
		}

		Bundle Put(string key, object value) {
			if (extras == null)
				extras = new Bundle();
			extras.PutValue(key, value);
			return extras;
		}

		public Intent SetAction(string action) {
			Action = action;
			return this;
		}

		/// <summary>
		/// Data is kept here; Android's setType clears any data set before.
		/// </summary>
		public Intent SetType(string type) {
			Type = type;
			return this;
		}

		/// <summary>
		/// Type is kept here; Android's setData clears any type set before.
		/// </summary>
		public Intent SetData(Android.Net.Uri data) {
			Data = data;
			return this;
		}

		public Intent AddFlags(ActivityFlags flags) {
			Flags |= flags;
			return this;
		}

		public Intent AddCategory(string category) {
			if (!categories.Contains(category))
				categories.Add(category);
			return this;
		}

		public Intent SetClass(Context packageContext, Type type) {
			ComponentType = type;
			return this;
		}

		public Intent PutExtra(string name, string value) {
			Put(name, value);
			return this;
		}

		public Intent PutExtra(string name, int value) {
			Put(name, value);
			return this;
		}

		public Intent PutExtra(string name, long value) {
			Put(name, value);
			return this;
		}

		public Intent PutExtra(string name, bool value) {
			Put(name, value);
			return this;
		}

		public Intent PutExtra(string name, string[] value) {
			Put(name, value);
			return this;
		}

		public Intent PutExtra(string name, Bundle value) {
			Put(name, value);
			return this;
		}

		internal Intent PutParcelable(string name, Java.Lang.Object value) {
			Put(name, value);
			return this;
		}

		public bool HasExtra(string name) {
			return extras != null && extras.ContainsKey(name);
		}

		public void RemoveExtra(string name) {
			if (extras != null)
				extras.Remove(name);
		}

		public string GetStringExtra(string name) {
			return extras == null ? null : extras.GetString(name);
		}

		public int GetIntExtra(string name, int defaultValue) {
			return extras == null ? defaultValue : extras.GetInt(name, defaultValue);
		}

		public bool GetBooleanExtra(string name, bool defaultValue) {
			return extras == null ? defaultValue : extras.GetBoolean(name, defaultValue);
		}

		public string[] GetStringArrayExtra(string name) {
			return extras == null ? null : extras.GetStringArray(name);
		}

		internal Intent GetIntentExtra(string name) {
			return extras == null ? null : extras.GetValue(name) as Intent;
		}

		public static Intent CreateChooser(Intent target, string title) {
			var chooser = new Intent(ActionChooser);
			chooser.PutParcelable(ExtraIntent, target);
			chooser.PutExtra(ExtraTitle, title);
			return chooser;
		}

		// One line: action, data, type, component, categories and extras.
		public override string ToString() {
			var parts = new List<string>();
			parts.Add(Action ?? "-");
			if (Data != null)
				parts.Add(Data.ToString());
			if (Type != null)
				parts.Add("type=" + Type);
			if (ComponentType != null)
				parts.Add("component=" + ComponentType.Name);
			if (extras != null)
				foreach (var kv in extras.Map.OrderBy(kv => kv.Key, StringComparer.Ordinal))
					parts.Add(kv.Key + "=" + Bundle.Show(kv.Value));
			return string.Join(" ", parts);
		}
	}
}
