/*
 * Base support-library fragment that gives subclasses short paths to the shared API client, its
 * settings and the app model. It also posts actions to the UI thread and hides the soft keyboard.
 * Each overridden lifecycle callback writes a verbose log line and then defers to the base class.
 * The Log helpers pass their arguments to Logger unchanged.
 */
using System;
using Android.Support.V4.App;
using Android.Views;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using LanvoTo.API;

namespace com.lanvoto.app.Fragments
{
	public class BaseFragment : Fragment
	{
		protected IClientSettings ClientSettings
		{
			get { return APIClient.ClientSettings; }
		}

		protected IClient Client
		{
			get { return APIClient.Client; }
		}

		protected AppModel AppModel
		{
			get { return AppModel.Instance; }
		}

		protected Android.App.Activity TopActivity
		{
			get { return Activity.TopActivity(); }
		}

		/// <summary>
		/// While attached, the action runs through the host activity. Once Activity is null it is
		/// handed to AppModel.RunOnMainThread rather than dropped.
		/// </summary>
		protected void RunOnUiThread(Action action)
		{
			if (Activity != null)
			{
				Activity.RunOnUiThread(action);
				return;
			}

			AppModel.RunOnMainThread(action);
		}

		protected void HideSoftKeyboard()
		{
			// With no host activity there is no context to get the input method manager from, so
			// nothing is done.
			if (Activity == null)
			{
				return;
			}

			var imm = Android.Views.InputMethods.InputMethodManager.FromContext(Activity);
			// Hiding needs the focused view's window token, so the call is skipped when no view
			// has focus.
			if (imm != null && Activity.CurrentFocus != null)
			{
				imm.HideSoftInputFromWindow(Activity.CurrentFocus.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.None);
			}
		}

		public override void OnCreate (Android.OS.Bundle savedInstanceState)
		{
			this.LogEventVerbose();
			base.OnCreate (savedInstanceState);
		}

		public override void OnAttach (Android.App.Activity activity)
		{
			this.LogEventVerbose();
			base.OnAttach (activity);
		}

		public override Android.Views.View OnCreateView (Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
		{
			this.LogEventVerbose();
			return base.OnCreateView (inflater, container, savedInstanceState);
		}

		public override void OnResume ()
		{
			this.LogEventVerbose();
			base.OnResume ();
		}

		public override void OnPause ()
		{
			this.LogEventVerbose();
			base.OnPause ();
		}

		public override void OnStop ()
		{
			this.LogEventVerbose();
			base.OnStop ();
		}

		public override void OnDestroy ()
		{
			this.LogEventVerbose();
			base.OnDestroy ();
		}

		public override void OnDestroyView ()
		{
			this.LogEventVerbose();
			base.OnDestroyView ();
		}

		public override void OnActivityCreated (Android.OS.Bundle savedInstanceState)
		{
			this.LogEventVerbose();
			base.OnActivityCreated (savedInstanceState);
		}

		/// <summary>
		/// CallerMemberName fills eventName with the caller's name. A call from OnPause in a
		/// subclass named CandidateMain logs "Fragment event for CandidateMain: OnPause", since
		/// GetType gives the runtime type.
		/// </summary>
		protected void LogEventVerbose([CallerMemberName]string eventName = null)
		{
			var fragName = this.GetType().Name;
			this.LogVerbose ("Fragment event for {0}: {1}", fragName, eventName);
		}

		protected void LogVerbose(string format, params object[] formatArgs)
		{
			Logger.LogVerbose (format, formatArgs);
		}

		protected void LogDebug(string format, params object[] formatArgs)
		{
			Logger.LogDebug (format, formatArgs);
		}

		protected void LogInfo(string format, params object[] formatArgs)
		{
			Logger.LogInfo (format, formatArgs);
		}

		protected void LogAssert(string format, params object[] formatArgs)
		{
			Logger.LogAssert (format, formatArgs);
		}

		protected void LogWarning(string format, params object[] formatArgs)
		{
			Logger.LogWarning (format, formatArgs);
		}

		protected void LogError(string format, params object[] formatArgs)
		{
			Logger.LogError (format, formatArgs);
		}

		protected void LogException(Exception ex)
		{
			Logger.LogException (ex);
		}
	}
}
