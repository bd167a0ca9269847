// Host side of the Android stand-in: the options menu an activity fills in OnCreateOptionsMenu, listed and chosen from the console (and the items of a context menu).
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;

namespace Android.Host {
	class OptionsMenu : Java.Lang.Object, IMenu {
		readonly Context context;

		public OptionsMenu(Context context) {
			this.context = context;
		}

		public List<MenuItem> Items { get; } = new List<MenuItem>();

		public IMenuItem Add(int groupId, int itemId, int order, int titleRes) {
			return Add(groupId, itemId, order, context.GetString(titleRes));
		}

		public IMenuItem Add(int groupId, int itemId, int order, string title) {
			var item = new MenuItem { GroupId = groupId, ItemId = itemId, TitleFormatted = title, IsEnabled = true };
			Items.Add(item);
			return item;
		}

		public void SetGroupEnabled(int group, bool enabled) {
			foreach (var item in Items.Where(i => i.GroupId == group))
				item.IsEnabled = enabled;
		}

		public int Size() {
			return Items.Count;
		}
	}
}
