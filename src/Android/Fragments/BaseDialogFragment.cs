/*
 * Base dialog fragment that exposes the shared API client and app model, and runs actions on the
 * UI thread.
 */
using System;
using Android.Support.V4.App;
using LanvoTo.API;

namespace com.lanvoto.app.Fragments
{
	public class BaseDialogFragment : DialogFragment
	{
		protected IClient Client
		{
			get { return APIClient.Client; }
		}

		protected AppModel AppModel
		{
			get { return AppModel.Instance; }
		}

		protected void RunOnUiThread(Action action)
		{
			// With no Activity attached, the app model's main-thread runner takes the action
			// instead.
			if (Activity != null)
			{
				Activity.RunOnUiThread(action);
				return;
			}

			AppModel.RunOnMainThread(action);
		}
	}
}
