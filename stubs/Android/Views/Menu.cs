// Stand-in for Android's android.view.Menu, MenuItem and ContextMenu: a context menu shown as a dialog of buttons on the phone.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Widget;

namespace Android.Views {
	public partial interface IMenuItem {
		int ItemId { get; }
		int GroupId { get; }
		string TitleFormatted { get; }
		bool IsEnabled { get; }
	}

	public partial interface IMenu {
		IMenuItem Add (int groupId, int itemId, int order, int titleRes);
		IMenuItem Add (int groupId, int itemId, int order, string title);
		void SetGroupEnabled (int group, bool enabled);
		int Size ();
	}

	public partial interface IContextMenu : IMenu {
		IContextMenu SetHeaderTitle (string title);
		IContextMenu SetHeaderTitle (int titleRes);
	}

	public partial interface IContextMenuContextMenuInfo {
	}

	class MenuItem : Java.Lang.Object, IMenuItem {
		public int ItemId { get; set; }
		public int GroupId { get; set; }
		public string TitleFormatted { get; set; }
		public bool IsEnabled { get; set; }
	}

	class ContextMenu : Android.Host.OptionsMenu, IContextMenu {
		readonly View view;
		readonly List<View.IOnCreateContextMenuListener> creators = new List<View.IOnCreateContextMenuListener> ();
		string header;

		public ContextMenu (View view) : base (view.Context) {
			this.view = view;
		}

		internal void AddCreator (View.IOnCreateContextMenuListener listener) {
			creators.Add (listener);
		}

		public IContextMenu SetHeaderTitle (string title) {
			header = title;
			return this;
		}

		public IContextMenu SetHeaderTitle (int titleRes) {
			return SetHeaderTitle (view.Context.Resources.GetString (titleRes));
		}

		// Shows the menu as a dialog: a title and one button per item; a tap closes it and reports the item.
		internal void Show () {
			var context = view.Context;
			var dialog = new Android.App.Dialog (context);
			var list = new LinearLayout (context);
			if (header != null)
				dialog.SetTitle (header);
			foreach (var item in Items) {
				var button = new Button (context) { Text = item.TitleFormatted, Enabled = item.IsEnabled };
				var picked = item;
				button.Click += (sender, e) => {
					dialog.Dismiss ();
					Select (picked);
				};
				list.AddView (button);
			}
			dialog.SetContentView (list);
			dialog.Show ();
		}

		void Select (IMenuItem item) {
			// Registered listeners are asked before the activity, and the first true return ends
			// the search; Android asks the activity's OnContextItemSelected first, then its
			// fragments.
			foreach (var creator in creators.Concat (new object [] { view.Context }).Distinct ()) {
				var method = creator.GetType ().GetMethod ("OnContextItemSelected", new [] { typeof (IMenuItem) });
				if (method != null && (bool)method.Invoke (creator, new object [] { item }))
					return;
			}
		}
	}
}
