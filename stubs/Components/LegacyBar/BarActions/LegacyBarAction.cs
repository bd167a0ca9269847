// Stand-in for the LegacyBar component's bar actions: an item of the bar and what a press on it does.
using System;
using Android.App;
using Android.Content;
using Android.Views;

namespace LegacyBar.Library.BarActions {
	public enum ActionType {
		AlwaysShow,
		DefaultBackground,
		ButtonMenuItem
	}

	public abstract class LegacyBarAction : Java.Lang.Object {
		protected LegacyBarAction (Context context, int drawable, int popUpMessage) {
			Context = context;
			Drawable = drawable;
			PopUpMessage = popUpMessage;
		}

		internal Context Context { get; private set; }
		internal int Drawable { get; private set; }
		internal int PopUpMessage { get; private set; }

		public ActionType ActionType { get; set; }

		// The text the bar shows for the action: its message, or else its icon's resource name.
		internal string Text {
			get {
				if (PopUpMessage != 0)
					return Context.GetString (PopUpMessage);
				return Context.Resources.GetResourceEntryName (Drawable);
			}
		}

		internal abstract void PerformAction ();
	}

	public class ActionLegacyBarAction : LegacyBarAction {
		readonly Action action;

		public ActionLegacyBarAction (Context context, Action action, int drawable) : base (context, drawable, 0) {
			this.action = action;
		}

		internal override void PerformAction () {
			action ();
		}
	}

	public class MenuItemLegacyBarAction : LegacyBarAction {
		readonly Activity activity;

		public MenuItemLegacyBarAction (Context context, Activity activity, int menuId, int drawable, int popUpMessage) : base (context, drawable, popUpMessage) {
			this.activity = activity;
			MenuItemId = menuId;
		}

		public int MenuItemId { get; private set; }

		internal override void PerformAction () {
			activity.OnOptionsItemSelected (new BarMenuItem (MenuItemId, Text));
		}

		class BarMenuItem : Java.Lang.Object, IMenuItem {
			public BarMenuItem (int itemId, string title) {
				ItemId = itemId;
				TitleFormatted = title;
			}

			public int ItemId { get; private set; }
			public int GroupId { get { return 0; } }
			public string TitleFormatted { get; private set; }
			public bool IsEnabled { get { return true; } }
		}
	}
}
