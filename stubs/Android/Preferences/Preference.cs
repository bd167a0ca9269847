// Stand-in for Android.Preferences (PreferenceActivity, Preference and its kinds): a settings screen built from res/xml, each row a real view bound to the default shared preferences.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.Preferences {
	public partial class Preference : Java.Lang.Object {
		internal static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

		public Preference(Context context) {
			Context = context;
		}

		public Context Context { get; private set; }
		public string Key { get; set; }
		public string Title { get; set; }
		public string Summary { get; set; }
		internal string DefaultValue { get; set; }

		public event EventHandler<PreferenceClickEventArgs> PreferenceClick;
		public event EventHandler<PreferenceChangeEventArgs> PreferenceChange;

		protected ISharedPreferences SharedPreferences {
			get { return PreferenceManager.GetDefaultSharedPreferences(Context); }
		}

		internal virtual void Load(XElement e) {
			Key = (string)e.Attribute(AndroidNs + "key");
			Title = ResourceTable.ResolveText(Context, (string)e.Attribute(AndroidNs + "title"));
			Summary = ResourceTable.ResolveText(Context, (string)e.Attribute(AndroidNs + "summary"));
			DefaultValue = ResourceTable.ResolveText(Context, (string)e.Attribute(AndroidNs + "defaultValue"));
		}

		// One row of the settings screen; a tap raises PreferenceClick, then OnClick.
		internal virtual View CreateView() {
			var row = new Button(Context) { Text = Summary != null ? Title + " (" + Summary + ")" : Title };
			row.Click += (sender, e) => PerformClick();
			return row;
		}

		/// <summary>
		/// Android runs OnClick first and then the click listener, while here the PreferenceClick
		/// handlers run first and a handled click skips OnClick.
		/// </summary>
		internal void PerformClick() {
			var args = new PreferenceClickEventArgs(false, this);
			PreferenceClick?.Invoke(this, args);
			if (!args.Handled)
				OnClick();
		}

		protected virtual void OnClick() {
		}

		// Before a new value is kept: the listener may refuse it.
		internal bool CallChangeListener(Java.Lang.Object newValue) {
			var args = new PreferenceChangeEventArgs(true, this, newValue);
			PreferenceChange?.Invoke(this, args);
			return args.Handled;
		}

		public partial class PreferenceChangeEventArgs : EventArgs {
			public PreferenceChangeEventArgs(bool handled, Preference preference, Java.Lang.Object newValue) {
				Handled = handled;
				Preference = preference;
				NewValue = newValue;
			}

			public bool Handled { get; set; }
			public Preference Preference { get; private set; }
			public Java.Lang.Object NewValue { get; private set; }
		}

		public partial class PreferenceClickEventArgs : EventArgs {
			public PreferenceClickEventArgs(bool handled, Preference preference) {
				Handled = handled;
				Preference = preference;
			}

			public bool Handled { get; set; }
			public Preference Preference { get; private set; }
		}
	}

	public partial class PreferenceCategory : Preference {
		public PreferenceCategory(Context context) : base(context) {
		}

		internal override View CreateView() {
			return new TextView(Context) { Text = Title };
		}
	}

	public partial class CheckBoxPreference : Preference {
		public CheckBoxPreference(Context context) : base(context) {
		}

		public bool Checked {
			// The state is read from the shared preferences on every get here, while Android
			// returns the checked state held in the preference itself.
			get { return SharedPreferences.GetBoolean(Key, DefaultValue == "true"); }
			set { SharedPreferences.Edit().PutBoolean(Key, value).Commit(); }
		}

		internal override View CreateView() {
			var box = new CheckBox(Context) { Text = Title, Checked = Checked };
			box.CheckedChange += (sender, e) => {
				if (CallChangeListener(new Java.Lang.Boolean(e.IsChecked)))
					Checked = e.IsChecked;
			};
			return box;
		}
	}

	public partial class ListPreference : Preference {
		public ListPreference(Context context) : base(context) {
		}

		public string[] Entries { get; private set; }
		public string[] EntryValues { get; private set; }

		public string Value {
			get { return SharedPreferences.GetString(Key, DefaultValue); }
			set { SharedPreferences.Edit().PutString(Key, value).Commit(); }
		}

		internal override void Load(XElement e) {
			base.Load(e);
			Entries = ArrayOf((string)e.Attribute(AndroidNs + "entries"));
			EntryValues = ArrayOf((string)e.Attribute(AndroidNs + "entryValues"));
		}

		string[] ArrayOf(string reference) {
			int id = ResourceTable.ParseReference(reference);
			// A missing reference gives an empty array here, while Android leaves the entries
			// null.
			return id == 0 ? new string[0] : Context.Resources.GetStringArray(id);
		}

		internal override View CreateView() {
			int i = Array.IndexOf(EntryValues, Value);
			var row = new Button(Context) { Text = Title + ": " + (i >= 0 && i < Entries.Length ? Entries[i] : Value ?? "") };
			row.Click += (sender, e) => PerformClick();
			return row;
		}

		// The choices in a dialog, one button each.
		protected override void OnClick() {
			var choices = new LinearLayout(Context);
			var dialog = new AlertDialog.Builder(Context).SetTitle(Title).SetView(choices).SetNegativeButton(Android.Resource.String.Cancel, (s, e) => { }).Create();
			for (int i = 0; i < Entries.Length && i < EntryValues.Length; i++) {
				var value = EntryValues[i];
				var choice = new Button(Context) { Text = Entries[i] };
				choice.Click += (s, e) => {
					if (CallChangeListener(new Java.Lang.String(value)))
						Value = value;
					dialog.Dismiss();
					(Context as PreferenceActivity)?.Rebuild();
				};
				choices.AddView(choice);
			}
			dialog.Show();
		}
	}

	public partial class EditTextPreference : Preference {
		public EditTextPreference(Context context) : base(context) {
		}

		public string Text {
			get { return SharedPreferences.GetString(Key, DefaultValue); }
			set { SharedPreferences.Edit().PutString(Key, value).Commit(); }
		}

		protected override void OnClick() {
			var edit = new EditText(Context) { Id = Android.Resource.Id.Edit, Text = Text ?? "" };
			new AlertDialog.Builder(Context).SetTitle(Title).SetView(edit)
				.SetPositiveButton(Android.Resource.String.Ok, (s, e) => {
					if (CallChangeListener(new Java.Lang.String(edit.Text)))
						Text = edit.Text;
				})
				.SetNegativeButton(Android.Resource.String.Cancel, (s, e) => { }).Show();
		}
	}

	// The sound picker: the default notification sound, or silence (an empty value).
	public partial class RingtonePreference : Preference {
		public RingtonePreference(Context context) : base(context) {
		}

		/// <summary>
		/// Android starts the system ringtone picker for this, while the stub shows its own dialog
		/// instead.
		/// </summary>
		protected override void OnClick() {
			var choices = new LinearLayout(Context);
			var dialog = new AlertDialog.Builder(Context).SetTitle(Title).SetView(choices).SetNegativeButton(Android.Resource.String.Cancel, (s, e) => { }).Create();
			var sounds = new[] { "Default notification sound", Android.Provider.Settings.System.DefaultNotificationUri.ToString(), "Silent", "" };
			for (int i = 0; i < sounds.Length; i += 2) {
				var value = sounds[i + 1];
				var choice = new Button(Context) { Text = sounds[i] };
				choice.Click += (s, e) => {
					if (CallChangeListener(new Java.Lang.String(value)))
						SharedPreferences.Edit().PutString(Key, value).Commit();
					dialog.Dismiss();
				};
				choices.AddView(choice);
			}
			dialog.Show();
		}
	}

	public partial class PreferenceActivity : Activity {
		readonly List<Preference> preferences = new List<Preference>();

		public PreferenceActivity() {
		}

		protected PreferenceActivity(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) {
		}

		public void AddPreferencesFromResource(int preferencesResId) {
			string name = ResourceTable.GetEntryName(preferencesResId);
			var root = XDocument.Load(Path.Combine(ResourceTable.ResourcesDirectory, "xml", name + ".xml")).Root;
			Add(root);
			Rebuild();
		}

		void Add(XElement parent) {
			foreach (var e in parent.Elements()) {
				Preference p;
				switch (e.Name.LocalName) {
				case "PreferenceCategory": p = new PreferenceCategory(this); break;
				case "CheckBoxPreference":
				// SwitchPreference becomes a CheckBoxPreference here, while Android has a separate
				// SwitchPreference class.
				case "SwitchPreference": p = new CheckBoxPreference(this); break;
				case "ListPreference": p = new ListPreference(this); break;
				case "EditTextPreference": p = new EditTextPreference(this); break;
				case "RingtonePreference": p = new RingtonePreference(this); break;
				// Any other tag becomes a plain row here, a nested PreferenceScreen included, and
				// its children are still listed on this screen, while Android opens them on a
				// screen of their own.
				default: p = new Preference(this); break;
				}
				p.Load(e);
				preferences.Add(p);
				Add(e);
			}
		}

		// The screen: one row per preference, in order.
		internal void Rebuild() {
			var screen = new LinearLayout(this);
			foreach (var p in preferences)
				screen.AddView(p.CreateView());
			SetContentView(screen);
		}

		public Preference FindPreference(string key) {
			return preferences.FirstOrDefault(p => p.Key == key);
		}
	}
}
