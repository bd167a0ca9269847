// Stand-in for the LegacyBar component's base activities (plain, fragment and list): an activity that holds a LegacyBar and its home action.
using System;
using Android.App;
using Android.Support.V4.App;
using LegacyBar.Library.BarActions;

namespace LegacyBar.Library.BarBase {
	public class LegacyBarActivity : Activity {
		public global::LegacyBar.Library.Bar.LegacyBar LegacyBar { get; set; }

		public int MenuId { get; set; }

		public void AddHomeAction (Action action, int resId, bool isHomeAsUp = false) {
			LegacyBar.SetHomeAction (new ActionLegacyBarAction (this, action, resId));
			LegacyBar.SetDisplayHomeAsUpEnabled (isHomeAsUp);
		}
	}

	public class LegacyBarFragmentActivity : FragmentActivity {
		public global::LegacyBar.Library.Bar.LegacyBar LegacyBar { get; set; }

		public int MenuId { get; set; }

		public void AddHomeAction (Action action, int resId, bool isHomeAsUp = false) {
			LegacyBar.SetHomeAction (new ActionLegacyBarAction (this, action, resId));
			LegacyBar.SetDisplayHomeAsUpEnabled (isHomeAsUp);
		}
	}

	public class LegacyBarListActivity : ListActivity {
		public global::LegacyBar.Library.Bar.LegacyBar LegacyBar { get; set; }

		public int MenuId { get; set; }

		public void AddHomeAction (Action action, int resId, bool isHomeAsUp = false) {
			LegacyBar.SetHomeAction (new ActionLegacyBarAction (this, action, resId));
			LegacyBar.SetDisplayHomeAsUpEnabled (isHomeAsUp);
		}
	}
}
