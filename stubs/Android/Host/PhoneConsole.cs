// Host side of the Android stand-in: the phone console. It starts the app and plays the phone from typed commands (see Help).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Text;
using Android.App;
using Android.Content;
using Android.Locations;
using Android.Net;
using Android.Preferences;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.Host {
	public static class PhoneConsole {
		const string Help = "commands: show, tap <target>, longtap <target>, type <target> <text>, check <target> [on|off], pick <target> <index|text>, longpick <target> <index>, slide <target> <low> <high>, scroll <list> <position>, swipe <pager> left|right, back, menu [<title>], notifications, notification <n> [<action>], push key=value..., network on|off|wifi|mobile, location <lat> <lon>, wait, prefs, quit";
		static readonly TimeSpan IdleTimeout = TimeSpan.FromSeconds(30);

		// Each run of the app is a process of its own: a fresh load of the stand-in and the app, so that an exit (Java.Lang.JavaSystem.Exit) really restarts it.
		public static int Run(string[] args, TextReader input, TextWriter output) {
			if (AssemblyLoadContext.GetLoadContext(typeof(PhoneConsole).Assembly) is ProcessContext)
				return RunProcess(args, input, output) is int c ? c : 0;
			// the app's own folders (Personal, MyDocuments) are under its data folder, as an Android app's are under its data directory
			var dataDir = Android.Preferences.SharedPreferencesFile.DataDirectory;
			Directory.CreateDirectory(dataDir);
			Environment.SetEnvironmentVariable("HOME", dataDir);
			Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create);
			while (true) {
				var context = new ProcessContext(Path.GetDirectoryName(typeof(PhoneConsole).Assembly.Location));
				var host = context.LoadFromAssemblyName(typeof(PhoneConsole).Assembly.GetName());
				var run = host.GetType(typeof(PhoneConsole).FullName).GetMethod("RunProcess", BindingFlags.Public | BindingFlags.Static);
				object result;
				try {
					result = run.Invoke(null, new object[] { args, input, output });
				} catch (TargetInvocationException e) {
					System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
					throw;
				}
				if (result is int code)
					return code;
				args = (string[])result;
				output.WriteLine("process restarted");
			}
		}

		sealed class ProcessContext : AssemblyLoadContext {
			readonly string dir;

			public ProcessContext(string dir) : base("phone process", false) {
				this.dir = dir;
			}

			protected override Assembly Load(AssemblyName name) {
				string path = Path.Combine(dir, name.Name + ".dll");
				if (!File.Exists(path) || name.Name == "PhoneConsole")
					return null;
				if (Default.Assemblies.Any(a => a.GetName().Name == name.Name && !string.IsNullOrEmpty(a.Location) && Path.GetDirectoryName(a.Location) != dir))
					return null;
				return LoadFromAssemblyPath(path);
			}
		}

		sealed class ProcessExit : Exception {
		}

		// One process: returns the exit code, or the arguments of the next process when the app exited and an alarm restarts it.
		public static object RunProcess(string[] args, TextReader input, TextWriter output) {
			Phone.Output = output;
			bool exited = false;
			Phone.Exiting += status => {
				exited = true;
				throw new ProcessExit();
			};
			ResourceTable.AppAssembly = Assembly.Load(new AssemblyName("LanvoTo"));
			Intent start = null;
			try {
				start = ParseArgs(args);
			} catch (Exception e) {
				output.WriteLine("error: " + e.Message);
				return 2;
			}
			Run(() => {
				Android.App.Application.Current = new Android.App.Application();
				Android.App.Application.Current.OnCreate();
				ActivityManager.StartActivity(Android.App.Application.Context, start, -1);
			});
			Phone.WaitForIdle(IdleTimeout);
			if (exited)
				return Restart(args);
			Show(output);
			output.WriteLine("> ");
			output.Flush();
			string line;
			while ((line = input.ReadLine()) != null) {
				line = line.Trim();
				if (line.Length == 0) {
					output.WriteLine("> ");
					output.Flush();
					continue;
				}
				if (line == "quit")
					return 0;
				try {
					Execute(line, output);
				} catch (Exception e) {
					output.WriteLine("error: " + e.Message);
				}
				if (!exited)
					Phone.WaitForIdle(IdleTimeout);
				if (exited)
					return Restart(args);
				output.WriteLine("> ");
				output.Flush();
			}
			return 0;
		}

		// The next process starts from what the app's alarms would launch (or the launcher), with the phone's switches kept.
		static string[] Restart(string[] args) {
			var next = new List<string>();
			// Only the first pending alarm is used, and it starts the next process at once; on
			// Android an alarm fires at its set trigger time.
			var alarm = AlarmManager.Pending.Select(p => p.Intent).FirstOrDefault();
			if (alarm != null) {
				if (alarm.ComponentType != null)
					next.Add("--component=" + alarm.ComponentType.FullName);
				next.Add("--intent");
				if (alarm.Action != null && alarm.Action != Intent.ActionMain)
					next.Add("action=" + alarm.Action);
				if (alarm.Data != null)
					next.Add("data=" + alarm.Data);
			}
			if (ConnectivityManager.NetworkType == ConnectivityType.Mobile)
				next.Add("--network=mobile");
			if (!ConnectivityManager.NetworkOn)
				next.Add("--network=off");
			return next.ToArray();
		}

		static void Run(Action a) {
			try {
				Phone.Invoke(a);
			} catch (ProcessExit) {
			} catch (Exception e) {
				Phone.ReportCrash(e);
			}
		}

		static Intent ParseArgs(string[] args) {
			Intent intent = null;
			string component = null;
			for (int i = 0; i < args.Length; i++) {
				string a = args[i];
				if (a == "--intent") {
					intent = new Intent();
					continue;
				}
				if (a.StartsWith("--component=")) {
					component = a.Substring(12);
					continue;
				}
				if (a.StartsWith("--network=")) {
					SwitchNetwork(a.Substring(10));
					continue;
				}
				if (intent == null)
					throw new ArgumentException("unknown argument " + a);
				int eq = a.IndexOf('=');
				if (eq < 0)
					throw new ArgumentException("intent part without '=': " + a);
				string key = a.Substring(0, eq), value = a.Substring(eq + 1);
				if (key == "action")
					intent.SetAction(value);
				else if (key == "data")
					intent.SetData(Android.Net.Uri.Parse(value));
				else if (key == "category")
					intent.AddCategory(value);
				else if (key.StartsWith("extra:"))
					PutExtra(intent, key.Substring(6), value);
				else
					throw new ArgumentException("unknown intent part " + key);
			}
			if (intent == null) {
				intent = new Intent(Intent.ActionMain);
				intent.AddCategory(Intent.CategoryLauncher);
				intent.ComponentType = ActivityManager.MainLauncher;
				if (intent.ComponentType == null)
					throw new InvalidOperationException("the app has no [Activity(MainLauncher = true)]");
			}
			if (component != null)
				intent.ComponentType = ActivityManager.AppTypes.First(t => t.FullName == component);
			if (intent.Action == null && intent.ComponentType == null)
				intent.SetAction(Intent.ActionView);
			intent.AddFlags(ActivityFlags.NewTask);
			return intent;
		}

		// "off" switches the network off, "on" on; "wifi" and "mobile" switch it on as that kind of network.
		static void SwitchNetwork(string state) {
			if (state != "on" && state != "off" && state != "wifi" && state != "mobile")
				throw new ArgumentException("network on|off|wifi|mobile");
			ConnectivityManager.NetworkOn = state != "off";
			if (state == "wifi" || state == "mobile")
				ConnectivityManager.NetworkType = state == "wifi" ? ConnectivityType.Wifi : ConnectivityType.Mobile;
		}

		// Extras from text: true/false become booleans, whole numbers ints, anything else strings.
		static void PutExtra(Intent intent, string key, string value) {
			int n;
			if (value == "true" || value == "false")
				intent.PutExtra(key, value == "true");
			else if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out n))
				intent.PutExtra(key, n);
			else
				intent.PutExtra(key, value);
		}

		static void Execute(string line, TextWriter output) {
			string[] words = line.Split(new[] { ' ' }, 2);
			string cmd = words[0];
			string rest = words.Length > 1 ? words[1].Trim() : "";
			switch (cmd) {
			case "show":
				Show(output);
				return;
			case "help":
				output.WriteLine(Help);
				return;
			case "wait":
				return;
			case "back":
				Run(ActivityManager.Back);
				return;
			case "network":
				SwitchNetwork(rest);
				output.WriteLine("network: " + rest);
				return;
			case "location": {
				var parts = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (parts.Length != 2)
					throw new ArgumentException("location <lat> <lon>");
				double lat = double.Parse(parts[0], CultureInfo.InvariantCulture), lon = double.Parse(parts[1], CultureInfo.InvariantCulture);
				LocationManager.SetLocation(lat, lon);
				output.WriteLine("location: " + lat.ToString(CultureInfo.InvariantCulture) + " " + lon.ToString(CultureInfo.InvariantCulture));
				return;
			}
			case "prefs":
				foreach (var file in SharedPreferencesFile.Opened)
					foreach (var kv in file.All)
						output.WriteLine("pref: " + file.Name + " " + kv.Key + "=" + Android.OS.Bundle.Show(kv.Value));
				return;
			case "notifications":
				foreach (var kv in SystemServices.Notifications.Active)
					output.WriteLine("notification: " + kv.Key + " " + kv.Value.Title + " " + kv.Value.Text + (kv.Value.Actions.Count > 0 ? " [" + string.Join(", ", kv.Value.Actions.Select(x => x.Title)) + "]" : "") + (kv.Value.Sound != null ? " sound: " + kv.Value.Sound : ""));
				return;
			case "notification":
				FireNotification(rest);
				return;
			case "push":
				Push(rest);
				return;
			case "menu":
				Menu(rest, output);
				return;
			}
			string[] targetAndArg = SplitTarget(rest);
			string target = targetAndArg[0], arg = targetAndArg[1];
			if (target.Length == 0)
				throw new ArgumentException("unknown command or missing target: " + line);
			View view = null;
			Run(() => view = Find(target));
			if (view == null)
				throw new ArgumentException("no visible view " + target);
			switch (cmd) {
			case "tap":
				Run(() => TapTarget(view).PerformClick());
				break;
			case "longtap":
				Run(() => view.PerformLongClick());
				break;
			case "type":
				if (!(view is TextView))
					throw new ArgumentException(target + " is not a text field");
				Run(() => ((TextView)view).Text = arg);
				break;
			case "check":
				if (!(view is CompoundButton))
					throw new ArgumentException(target + " is not checkable");
				var box = (CompoundButton)view;
				// a change of state goes as the user's tap, so the app's Click handlers run
				Run(() => {
					if ((arg != "on" && arg != "off") || box.Checked != (arg == "on"))
						box.PerformClick();
				});
				break;
			case "pick":
			case "longpick":
				Pick(view, arg, cmd == "longpick");
				break;
			case "slide": {
				var drag = view.GetType().GetMethod("Drag", new[] { typeof(float), typeof(float) });
				var values = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (drag == null || values.Length != 2)
					throw new ArgumentException("slide <range slider> <low> <high>");
				float low = float.Parse(values[0], CultureInfo.InvariantCulture), high = float.Parse(values[1], CultureInfo.InvariantCulture);
				Run(() => drag.Invoke(view, new object[] { low, high }));
				break;
			}
			case "scroll": {
				var list = view as ListView;
				int position;
				if (list == null || !int.TryParse(arg, out position))
					throw new ArgumentException("scroll <list> <position>");
				Run(() => list.SetSelection(position));
				break;
			}
			case "swipe": {
				var pager = view as Android.Support.V4.View.ViewPager;
				if (pager == null || (arg != "left" && arg != "right"))
					throw new ArgumentException("swipe <pager> left|right (left shows the next page)");
				Run(() => pager.SetCurrentItem(pager.CurrentItem + (arg == "left" ? 1 : -1), true));
				break;
			}
			default:
				throw new ArgumentException("unknown command " + cmd + " (" + Help + ")");
			}
		}

		// "<target> <rest>" where a quoted target may hold spaces.
		static string[] SplitTarget(string rest) {
			if (rest.StartsWith("\"")) {
				int end = rest.IndexOf('"', 1);
				if (end > 0)
					return new[] { rest.Substring(1, end - 1), rest.Substring(end + 1).Trim() };
			}
			int sp = rest.IndexOf(' ');
			return sp < 0 ? new[] { rest, "" } : new[] { rest.Substring(0, sp), rest.Substring(sp + 1) };
		}

		static View TopWindow {
			get {
				if (Phone.Windows.Count > 0)
					return Phone.Windows[Phone.Windows.Count - 1];
				var top = ActivityManager.Top;
				return top == null ? null : top.ContentView;
			}
		}

		// The views on the screen: a pager's current page only, a list's rows on the screen only, nothing in a hidden subtree.
		static IEnumerable<View> Visible(View v) {
			if (v == null || v.Visibility != ViewStates.Visible)
				yield break;
			yield return v;
			var group = v as ViewGroup;
			if (group == null || (group is AdapterView && !(group is AbsListView)))
				yield break;
			if (group is AbsListView)
				((AbsListView)group).LayoutIfNeeded();
			if (group is Android.Support.V4.View.ViewPager) {
				foreach (var c in Visible(((Android.Support.V4.View.ViewPager)group).CurrentPageView))
					yield return c;
				yield break;
			}
			for (int i = 0; i < group.ChildCount; i++)
				foreach (var c in Visible(group.GetChildAt(i)))
					yield return c;
		}

		// A view id name (or the number of an id without one) in the topmost window, else the first visible view whose text (or an image's description) is the target.
		static View Find(string target) {
			var views = Visible(TopWindow).ToList();
			return views.FirstOrDefault(v => v.Id > 0 && (ResourceTable.GetEntryName(v.Id) ?? v.Id.ToString(CultureInfo.InvariantCulture)) == target)
				?? views.FirstOrDefault(v => string.Equals(v is TextView ? ((TextView)v).Text : v is ImageView ? ((ImageView)v).ContentDescription : null, target, StringComparison.OrdinalIgnoreCase));
		}

		// A touch goes to the view itself or its nearest ancestor that takes clicks.
		static View TapTarget(View view) {
			for (View v = view; v != null && !(v is AdapterView); v = v.Parent as View) {
				if (v.HasClickHandler || v.Clickable || v is Button)
					return v;
			}
			return view;
		}

		static void Pick(View view, string arg, bool longPick) {
			var list = view as AdapterView;
			if (list == null)
				throw new ArgumentException("not a list or spinner");
			int count = list.RawAdapter == null ? 0 : list.RawAdapter.Count;
			int position;
			if (arg.Length > 1 && arg.StartsWith("\"") && arg.EndsWith("\""))
				arg = arg.Substring(1, arg.Length - 2);
			if (!int.TryParse(arg, out position)) {
				position = -1;
				for (int i = 0; i < count && position < 0; i++) {
					var item = list.RawAdapter.GetItem(i);
					if (item != null && string.Equals(item.ToString(), arg, StringComparison.OrdinalIgnoreCase))
						position = i;
				}
				// rows are made and bound on the UI thread, some once their job has loaded: read their text when the app is idle
				if (position < 0) {
					var rows = new List<View>();
					Run(() => {
						for (int i = 0; i < count; i++)
							rows.Add(list.RawAdapter.GetView(i, null, list));
					});
					Phone.WaitForIdle(IdleTimeout);
					Run(() => {
						for (int i = 0; i < rows.Count && position < 0; i++) {
							if (Visible(rows[i]).OfType<TextView>().Any(t => string.Equals(t.Text, arg, StringComparison.OrdinalIgnoreCase)))
								position = i;
						}
					});
				}
			}
			if (position < 0 || position >= count)
				throw new ArgumentException("no item " + arg + " (" + count + " items)");
			int p = position;
			Run(() => {
				if (list is Spinner && !longPick) {
					((Spinner)list).SetSelection(p);
					return;
				}
				var rowView = list.GetRow(p, false);
				long id = list.RawAdapter.GetItemId(p);
				if (longPick)
					list.PerformItemLongClick(rowView, p, id);
				else
					list.PerformItemClick(rowView, p, id);
			});
		}

		static void Menu(string title, TextWriter output) {
			var top = ActivityManager.Top;
			if (top == null)
				throw new InvalidOperationException("no activity");
			var menu = new OptionsMenu(top);
			Run(() => top.PerformCreateOptionsMenu(menu));
			if (title.Length == 0) {
				foreach (var item in menu.Items)
					output.WriteLine("menu: " + item.TitleFormatted + (item.IsEnabled ? "" : " [disabled]"));
				if (menu.Items.Count == 0)
					output.WriteLine("menu: (empty)");
				return;
			}
			var chosen = menu.Items.FirstOrDefault(i => string.Equals(i.TitleFormatted, title, StringComparison.OrdinalIgnoreCase));
			if (chosen == null)
				throw new ArgumentException("no menu item " + title);
			Run(() => top.OnOptionsItemSelected(chosen));
		}

		static void FireNotification(string rest) {
			var parts = SplitTarget(rest);
			int id;
			if (!int.TryParse(parts[0], out id))
				throw new ArgumentException("notification <n> [<action title>]");
			var manager = SystemServices.Notifications;
			Notification n;
			if (!manager.Active.TryGetValue(id, out n))
				throw new ArgumentException("no notification " + id);
			PendingIntent pi;
			if (parts[1].Length == 0) {
				pi = n.ContentIntent;
			} else {
				var action = n.Actions.FirstOrDefault(a => string.Equals(a.Title, parts[1].Trim('"'), StringComparison.OrdinalIgnoreCase));
				if (action == null)
					throw new ArgumentException("no action " + parts[1]);
				pi = action.ActionIntent;
			}
			if ((n.Flags & NotificationFlags.AutoCancel) != 0 && parts[1].Length == 0)
				manager.Cancel(id);
			if (pi != null)
				Run(pi.Send);
		}

		// A GCM message: broadcast to the app's receivers like Google Play services would.
		static void Push(string rest) {
			var intent = new Intent("com.google.android.c2dm.intent.RECEIVE");
			intent.AddCategory(Android.App.Application.Context.PackageName);
			foreach (var pair in rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)) {
				int eq = pair.IndexOf('=');
				if (eq <= 0)
					throw new ArgumentException("push key=value ...");
				intent.PutExtra(pair.Substring(0, eq), pair.Substring(eq + 1));
			}
			ServiceManager.SendBroadcast(Android.App.Application.Context, intent);
		}

		public static void Show(TextWriter output) {
			var sb = new StringBuilder();
			Phone.Invoke(() => {
				var top = ActivityManager.Top;
				if (Phone.Windows.Count > 0) {
					sb.AppendLine("dialog:" + (top != null ? " over " + top.Title : ""));
					Phone.Windows[Phone.Windows.Count - 1].Dump(sb, "  ");
				} else if (top == null) {
					sb.AppendLine("screen: (no activity)");
				} else {
					sb.AppendLine("screen: " + top.Title + " (" + top.GetType().Name + ")");
					if (top.ContentView != null)
						top.ContentView.Dump(sb, "  ");
				}
			});
			output.Write(sb.ToString());
		}
	}
}
