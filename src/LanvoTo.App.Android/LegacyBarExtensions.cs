/*
 * Finds the views behind LegacyBar actions so their enabled state can be changed. Action buttons
 * are matched through the action object each child view holds in its Tag, and the home button is
 * found by its layout ID. Lookups return null when the bar's layout lacks the expected views, and
 * EnableDisableActionButton then does nothing.
 */
using Android.Views;
using LegacyBar.Library.Bar;
using LegacyBar.Library.BarActions;
using System;

namespace com.lanvoto.app
{
	public static class LegacyBarExtensions
	{
		/// <summary>
		/// Return the view control for the bar action or null if not found
		/// </summary>
		public static View GetActionButton(this LegacyBar.Library.Bar.LegacyBar bar, LegacyBarAction action)
		{
			bar.ThrowIfNull("bar");
			action.ThrowIfNull("action");
			var barView = bar.FindViewById(Resource.Id.ActionBarHold);
			if (barView == null)
				return null;
			var actions = barView.FindViewById(Resource.Id.actionbar_items_container) as ViewGroup;
			if (actions == null)
				return null;
			for (int i = 0; i < actions.ChildCount; i++)
			{
				var child = actions.GetChildAt(i);
				if (child != null)
				{
					var asBarAction = child.Tag as LegacyBarAction;
					// A child whose Tag is not a LegacyBarAction yields null from the cast and
					// does not match.
					if (action.Equals(asBarAction))
						return child;
				}
			}
			return null;
		}

		/// <summary>
		/// Return the view control for the Home action or null if not found
		/// </summary>
		public static View GetHomeActionButton(this LegacyBar.Library.Bar.LegacyBar bar)
		{
			bar.ThrowIfNull("bar");
			var barView = bar.FindViewById(Resource.Id.ActionBarHold);
			if (barView == null)
				return null;
			return barView.FindViewById(Resource.Id.actionbar_home);
		}

		public static void EnableDisableActionButton(this LegacyBar.Library.Bar.LegacyBar bar, LegacyBarAction action, bool enabled, bool isHomeAction = false)
		{
			bar.ThrowIfNull("bar");
			// A null action is allowed only when isHomeAction is true, since the home button is
			// found without it.
			action.ThrowIf(a => a == null && !isHomeAction, "action", "argument must be non-null if you are not after the home action");
			var control = isHomeAction ? bar.GetHomeActionButton() : bar.GetActionButton(action);
			if (control != null)
				control.Enabled = enabled;
		}
	}
}
