// Stand-in for the LegacyBar component's LegacyBar view: an action bar holding a home button, a title, a progress bar and a button per action.
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using LegacyBar.Library.BarActions;

namespace LegacyBar.Library.Bar {
	public class LegacyBar : RelativeLayout {
		readonly ImageButton home;
		readonly ImageView homeIsBack;
		readonly TextView title;
		readonly ProgressBar progress;
		readonly LinearLayout actions;

		/// <summary>
		/// The real bar inflates its views from the component's layout; this stub builds them in
		/// code.
		/// </summary>
		public LegacyBar (Context context, IAttributeSet attrs) : base (context, attrs) {
			// The app finds the bar's parts by these ids (Resource ids, or names the app's layouts give them).
			var hold = new LinearLayout (context) { Id = context.Resources.GetIdentifier ("ActionBarHold", "id", context.PackageName) };
			home = new ImageButton (context) { Id = Resource.Id.actionbar_home, Visibility = ViewStates.Gone };
			home.Click += (sender, e) => {
				var action = home.Tag as LegacyBarAction;
				if (action != null)
					action.PerformAction ();
			};
			homeIsBack = new ImageView (context) { Id = Resource.Id.actionbar_home_is_back, Visibility = ViewStates.Gone };
			title = new TextView (context) { Id = Resource.Id.actionbar_title };
			int titleRes = attrs.GetAttributeResourceValue (null, "title", 0);
			title.Text = titleRes != 0 ? context.GetString (titleRes) : attrs.GetAttributeValue (null, "title");
			if (string.IsNullOrEmpty (title.Text))
				title.Visibility = ViewStates.Gone;
			progress = new ProgressBar (context) { Id = Resource.Id.actionbar_progress, Visibility = ViewStates.Gone };
			actions = new LinearLayout (context) { Id = context.Resources.GetIdentifier ("actionbar_items_container", "id", context.PackageName) };
			hold.AddView (homeIsBack);
			hold.AddView (home);
			hold.AddView (title);
			hold.AddView (progress);
			hold.AddView (actions);
			AddView (hold);
		}

		public ViewStates ProgressBarVisibility {
			get { return progress.Visibility; }
			set { progress.Visibility = value; }
		}

		public void SetHomeAction (LegacyBarAction action) {
			home.Tag = action;
			home.SetImageResource (action.Drawable);
			home.ContentDescription = action.Text;
			home.Enabled = true;
			home.Visibility = ViewStates.Visible;
		}

		public void ClearHomeAction () {
			home.Tag = null;
			home.Visibility = ViewStates.Gone;
			homeIsBack.Visibility = ViewStates.Gone;
		}

		internal void SetDisplayHomeAsUpEnabled (bool show) {
			homeIsBack.Visibility = show ? ViewStates.Visible : ViewStates.Gone;
		}

		public void AddAction (LegacyBarAction action) {
			AddAction (action, actions.ChildCount);
		}

		public void AddAction (LegacyBarAction action, int index) {
			var button = new ImageButton (Context) { Id = Resource.Id.actionbar_item, Tag = action };
			button.SetImageResource (action.Drawable);
			button.ContentDescription = action.Text;
			button.Click += (sender, e) => action.PerformAction ();
			actions.AddView (button, index);
		}

		public void RemoveAction (LegacyBarAction action) {
			for (int i = 0; i < actions.ChildCount; i++) {
				var child = actions.GetChildAt (i);
				if (action.Equals (child.Tag)) {
					actions.RemoveView (child);
					return;
				}
			}
		}
	}
}
