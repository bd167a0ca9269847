// Host side of the Android stand-in: the activity stack, intent resolution against the app's [IntentFilter]s, launch modes, results and lifecycle calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace Android.Host {
	public static partial class ActivityManager {
		static readonly List<Activity> stack = new List<Activity>();
		static PackageManager packageManager;
		static Type[] appTypes;

		public static Activity Top {
			get { return stack.Count == 0 ? null : stack[stack.Count - 1]; }
		}

		internal static PackageManager PackageManager {
			get {
				if (packageManager == null)
					packageManager = new PackageManager();
				return packageManager;
			}
		}

		internal static Type[] AppTypes {
			get {
				if (appTypes == null) {
					var asm = ResourceTable.AppAssembly;
					Type[] types;
					try {
						types = asm == null ? new Type[0] : asm.GetTypes();
					} catch (ReflectionTypeLoadException e) {
						types = e.Types.Where(t => t != null).ToArray();
					}
					appTypes = types.Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters).ToArray();
				}
				return appTypes;
			}
		}

		public static Type MainLauncher {
			get { return AppTypes.FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && ActivityAttributeOf(t) != null && ActivityAttributeOf(t).MainLauncher); }
		}

		static ActivityAttribute ActivityAttributeOf(Type t) {
			return t.GetCustomAttribute<ActivityAttribute>(false);
		}

		internal static string LabelOf(Type t, Context ctx) {
			var attr = ActivityAttributeOf(t);
			if (attr != null && attr.Label != null)
				return ResourceTable.ResolveText(ctx, attr.Label);
			return t.Name;
		}

		// The app's components of kind T whose [IntentFilter]s match the intent (an explicit intent names its one component).
		internal static List<Type> ResolveComponents(Type kind, Intent intent, bool requireDefault) {
			if (intent.ComponentType != null)
				return new List<Type> { intent.ComponentType };
			var matches = AppTypes.Where(t => kind.IsAssignableFrom(t) && t.GetCustomAttributes<IntentFilterAttribute>(false).Any(f => Matches(f, intent, requireDefault))).ToList();
			// Several activities may claim one link (as a chooser would show): the most derived one wins.
			return matches.Where(t => !matches.Any(o => o != t && t.IsAssignableFrom(o))).Concat(matches).Distinct().ToList();
		}

		public static List<Type> Resolve(Intent intent) {
			return ResolveComponents(typeof(Activity), intent, true);
		}

		static string Text(string value) {
			if (value == null)
				return null;
			if (value == "@PACKAGE_NAME@")
				return Application.Context.PackageName;
			return ResourceTable.ResolveText(Application.Context, value);
		}

		static bool Matches(IntentFilterAttribute f, Intent intent, bool requireDefault) {
			if (intent.Action != null && !f.Actions.Contains(intent.Action))
				return false;
			var categories = (f.Categories ?? new string[0]).Select(Text).ToList();
			if (intent.Categories != null && intent.Categories.Any(c => !categories.Contains(c)))
				return false;
			if (requireDefault && !categories.Contains(Intent.CategoryDefault))
				return false;
			// The intent's MIME Type is never compared here; Android also matches it against the
			// filter's data types.
			var data = intent.Data;
			if (f.DataScheme == null && f.DataHost == null && f.DataPath == null && f.DataPathPattern == null && f.DataPathPrefix == null)
				return data == null;
			if (data == null)
				return false;
			if (f.DataScheme != null && Text(f.DataScheme) != data.Scheme)
				return false;
			if (f.DataHost != null && !string.Equals(Text(f.DataHost), data.Host, StringComparison.OrdinalIgnoreCase))
				return false;
			string path = data.Path ?? "";
			bool hasPathRule = f.DataPath != null || f.DataPathPattern != null || f.DataPathPrefix != null;
			if (!hasPathRule)
				return true;
			return (f.DataPath != null && Text(f.DataPath) == path)
				|| (f.DataPathPrefix != null && path.StartsWith(Text(f.DataPathPrefix), StringComparison.Ordinal))
				|| (f.DataPathPattern != null && GlobMatch(Text(f.DataPathPattern), path));
		}

		// Android's simple glob (PatternMatcher.PATTERN_SIMPLE_GLOB): "x*" any run of x, "." any character, ".*" anything, "\" escapes.
		internal static bool GlobMatch(string pattern, string text) {
			pattern = pattern.Replace("\\\\", "\\");
			var rx = new StringBuilder("^");
			for (int i = 0; i < pattern.Length; i++) {
				char c = pattern[i];
				string piece;
				if (c == '\\' && i + 1 < pattern.Length)
					piece = Regex.Escape(pattern[++i].ToString());
				else if (c == '.')
					piece = ".";
				else
					piece = Regex.Escape(c.ToString());
				rx.Append(piece);
				if (i + 1 < pattern.Length && pattern[i + 1] == '*') {
					rx.Append('*');
					i++;
				}
			}
			rx.Append('$');
			return Regex.IsMatch(text, rx.ToString());
		}

		public static void StartActivity(Context from, Intent intent, int requestCode) {
			if (intent == null)
				throw new ArgumentNullException("intent");
			intent = new Intent(intent);
			Phone.Post(() => Launch(from, intent, requestCode));
		}

		static void Launch(Context from, Intent intent, int requestCode) {
			if (intent.Action == Intent.ActionChooser && intent.GetIntentExtra(Intent.ExtraIntent) != null) {
				var target = intent.GetIntentExtra(Intent.ExtraIntent);
				if (Resolve(target).Count == 0) {
					Phone.Print("intent: " + target);
					return;
				}
				intent = target;
			}
			var types = Resolve(intent);
			// An intent nothing resolves is only printed here; Android's startActivity throws
			// ActivityNotFoundException for it.
			if (types.Count == 0) {
				Phone.Print("intent: " + intent);
				return;
			}
			Type type = types[0];
			if (!typeof(Activity).IsAssignableFrom(type))
				throw new ActivityNotFoundException("Unable to find explicit activity class " + type.FullName);
			var attr = ActivityAttributeOf(type);
			var mode = attr != null ? attr.LaunchMode : LaunchMode.Multiple;
			var flags = intent.Flags;
			// All activities share one stack: NewTask alone starts no separate task, and task
			// affinities play no part.
			if ((flags & ActivityFlags.NewTask) != 0 && (flags & ActivityFlags.ClearTask) != 0) {
				foreach (var a in stack.ToList())
					Destroy(a);
			}
			var existing = stack.LastOrDefault(a => a.GetType() == type && !a.IsFinishing);
			if (existing != null && ((flags & ActivityFlags.ClearTop) != 0 || mode == LaunchMode.SingleTask || mode == LaunchMode.SingleInstance)) {
				foreach (var a in stack.Skip(stack.IndexOf(existing) + 1).Reverse().ToList())
					Destroy(a);
				if (mode != LaunchMode.Multiple || (flags & ActivityFlags.SingleTop) != 0) {
					BringToFront(existing, intent);
					return;
				}
				Destroy(existing);
			} else if (existing != null && (flags & ActivityFlags.ReorderToFront) != 0) {
				BringToFront(existing, intent);
				return;
			} else if (Top != null && Top.GetType() == type && !Top.IsFinishing && (mode == LaunchMode.SingleTop || (flags & ActivityFlags.SingleTop) != 0)) {
				BringToFront(Top, intent);
				return;
			}
			Create(type, intent, requestCode >= 0 ? from as Activity : null, requestCode);
		}

		static void Create(Type type, Intent intent, Activity resultTo, int requestCode) {
			var activity = (Activity)Activator.CreateInstance(type, true);
			activity.Intent = intent;
			activity.ResultTo = resultTo;
			activity.RequestCode = requestCode;
			var previous = Top;
			Pause(previous);
			stack.Add(activity);
			activity.PerformCreate(null);
			activity.State = ActivityState.Created;
			if (!activity.IsFinishing && activity.State != ActivityState.Destroyed && Top == activity) {
				activity.PerformStart();
				activity.State = ActivityState.Started;
				Resume(activity);
			}
			if (!activity.IsFinishing)
				Hide(previous);
		}

		static void BringToFront(Activity activity, Intent intent) {
			var previous = Top;
			if (previous != activity)
				Pause(previous);
			else if (activity.State == ActivityState.Resumed) {
				activity.PerformPause();
				activity.State = ActivityState.Paused;
			}
			stack.Remove(activity);
			stack.Add(activity);
			activity.PerformNewIntent(intent);
			Show(activity);
			if (previous != activity)
				Hide(previous);
		}

		static void Pause(Activity a) {
			if (a != null && a.State == ActivityState.Resumed) {
				a.PerformPause();
				a.State = ActivityState.Paused;
			}
		}

		// The activity left the screen: stopped, or finished if it keeps no history.
		static void Hide(Activity a) {
			if (a == null || a.State == ActivityState.Destroyed || a == Top)
				return;
			var attr = ActivityAttributeOf(a.GetType());
			bool noHistory = (attr != null && attr.NoHistory) || (a.Intent != null && (a.Intent.Flags & ActivityFlags.NoHistory) != 0);
			if (noHistory) {
				Destroy(a);
				return;
			}
			if (a.State == ActivityState.Stopped)
				return;
			// The saved Bundle is dropped here and never handed back to OnCreate or
			// OnRestoreInstanceState, as Android does when it recreates the activity.
			a.PerformSaveInstanceState(new Bundle());
			a.PerformStop();
			a.State = ActivityState.Stopped;
		}

		// Brings the (new) top activity back on screen: restart if stopped, deliver waiting results, resume.
		static void Show(Activity a) {
			if (a == null || a.IsFinishing)
				return;
			if (a.State == ActivityState.Stopped) {
				a.PerformRestart();
				a.PerformStart();
				a.State = ActivityState.Started;
			}
			Resume(a);
		}

		static void Resume(Activity a) {
			while (a.PendingResults.Count > 0) {
				var r = a.PendingResults[0];
				a.PendingResults.RemoveAt(0);
				a.PerformActivityResult(r.Item1, r.Item2, r.Item3);
			}
			if (a.State != ActivityState.Resumed && !a.IsFinishing) {
				a.PerformResume();
				a.State = ActivityState.Resumed;
			}
		}

		internal static void Finish(Activity activity) {
			Phone.Post(() => {
				if (activity.State == ActivityState.Destroyed)
					return;
				bool wasTop = activity == Top;
				Destroy(activity);
				if (wasTop)
					Show(Top);
			});
		}

		static void Destroy(Activity a) {
			if (a.State == ActivityState.Destroyed)
				return;
			a.MarkFinishing();
			Pause(a);
			stack.Remove(a);
			Dialog.DismissAllOf(a);
			if (a.ResultTo != null && a.ResultTo.State != ActivityState.Destroyed)
				a.ResultTo.PendingResults.Add(Tuple.Create(a.RequestCode, a.ResultCode, a.ResultData));
			if (a.State != ActivityState.Stopped && a.State != ActivityState.Created && a.State != ActivityState.Initialized)
				a.PerformStop();
			a.State = ActivityState.Stopped;
			a.PerformDestroy();
			a.State = ActivityState.Destroyed;
		}

		// The back key: cancels the top dialog if it may be, else goes to the top activity.
		public static void Back() {
			var dialog = Dialog.Top;
			if (dialog != null) {
				if (dialog.IsCancelable)
					dialog.Cancel();
				return;
			}
			var top = Top;
			if (top != null)
				top.OnBackPressed();
		}

		// Drops every activity (the process died).
		internal static void Clear() {
			// Each activity gets OnPause, OnStop and OnDestroy here; when Android kills a process
			// those callbacks do not run.
			foreach (var a in stack.ToList())
				Destroy(a);
		}
	}

}

namespace Android.Content {
	public partial class ActivityNotFoundException : Exception {
		public ActivityNotFoundException(string message) : base(message) {
		}
	}
}
