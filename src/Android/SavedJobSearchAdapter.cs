/*
 * Feeds a list view with the saved job searches held by AppModel.Instance, and redraws the list
 * whenever AppModel reports a change to those searches or to their loading flag. Each row's view
 * carries a RowHolder in its Tag. The holder listens to its search and redraws the saving spinner
 * and alert count as they change. Delete and alert taps find that holder through the tapped view's
 * parent and raise DeleteSearchRequested or ManageAlertsRequested with the row position, leaving
 * the actual work to subscribers.
 */
using System;
using System.ComponentModel;
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace com.lanvoto.app
{
	public partial class SavedJobSearchAdapter : BaseAdapter<SavedJobSearchModel>
	{
		readonly Activity Context;
		
		/// <summary>
		/// A shared empty list, so SavedJobSearches returns an empty collection rather than null
		/// while AppModel has none.
		/// </summary>
		static readonly SavedJobSearchModelCollection EmptyCollection = new SavedJobSearchModelCollection();

		public event EventHandler<int> DeleteSearchRequested;
		public event EventHandler<int> ManageAlertsRequested;
		public event EventHandler<Resources.item_SavedJobSearchLayout> NewItemLayoutCreated;

		AppModel AppModel { get {
				return AppModel.Instance;
			} }

		public bool LoadingSavedJobSearches {
			get {
				return AppModel.LoadingSavedJobSearches;
			}
		}

		public SavedJobSearchModelCollection SavedJobSearches {
			get {
				return AppModel.SavedJobSearches ?? EmptyCollection;
			}
		}

		public SavedJobSearchAdapter(Activity context) {
			Context = context;
			AppModel.PropertyChanged += AppModel_PropertyChanged;
		}

		void AppModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
			if(e.PropertyName == "SavedJobSearches" || e.PropertyName == "LoadingSavedJobSearches") {
				// NotifyDataSetChanged must run on the UI thread, and AppModel may raise its
				// events from a background thread, so off-thread calls are marshalled through
				// RunOnUiThread.
				if(Looper.MyLooper() != Context.MainLooper) {
					Context.RunOnUiThread(() => { NotifyDataSetChanged(); });
				} else {
					NotifyDataSetChanged();
				}
			}
		}

		public override SavedJobSearchModel this[int position] {
			get {
				// A position past the end yields null instead of throwing.
				if(SavedJobSearches.Count > position) {
					return SavedJobSearches[position];
				}

				return null;
			}
		}
		public override int Count {
			get {
				// While searches are loading the list shows no rows, even if an older collection
				// is still present.
				if(LoadingSavedJobSearches)
					return 0;
				return SavedJobSearches.Count;
			}
		}
		public override long GetItemId(int position)
		{
			return position;
		}
	
		public override View GetView (int position, View convertView, ViewGroup parent) {
			SavedJobSearchModel search = null;

			if(position < SavedJobSearches.Count) {
				search = SavedJobSearches[position];
			}
			if(search == null)
				return null;

			var view = convertView;
			// Only a RelativeLayout is reused as a row; a null or other view gets a freshly
			// inflated row instead.
			var needsSetup = convertView == null || !(convertView is RelativeLayout);
			if(needsSetup) {
				view = Context.LayoutInflater.Inflate(Resource.Layout.item_SavedJobSearch, parent, false);
			} else {
				// this thing is a handle
				if(view.Tag != null)
					view.Tag.Dispose();
			}

			// Any earlier holder on a recycled view was disposed just above, which unhooks it from
			// its old search; the new holder subscribes to this row's search.
			view.Tag = new RowHolder(position, search, view);

			using(var helper = new Resources.item_SavedJobSearchLayout(view)) {
				helper.item_lblSavedJobSearchName.SetText(search.Search.Name, TextView.BufferType.Normal);

				(view.Tag as RowHolder).Update(helper);

				// Click handlers are attached only to freshly inflated rows, so recycled rows do
				// not collect duplicate handlers; the handlers read the position from the Tag at
				// click time, so it stays current after recycling.
				if(needsSetup) {
					helper.btnDelete.Click += btnDelete_Click;
					helper.btnAlerts.Click += btnAlerts_Click;
					// Tapping the alert count label behaves the same as tapping the alerts button.
					helper.lblAlertCount.Click += btnAlerts_Click;

					OnNewItemLayoutCreated(helper);
				}
			}

			return view;
		}

		protected void OnNewItemLayoutCreated(Resources.item_SavedJobSearchLayout helper) {
			EventHandler<Resources.item_SavedJobSearchLayout> handler = NewItemLayoutCreated;
			if(handler != null) {
				handler(this, helper);
			}
		}

		void btnDelete_Click(object sender, EventArgs e) {
			// The tapped view's parent is taken to be the row RelativeLayout, and its Tag holds
			// the RowHolder that supplies the row position for the event.
			var holder = (RowHolder)((RelativeLayout)((View)sender).Parent).Tag;
			if(holder == null) return;

			var handler = DeleteSearchRequested;
			if(handler != null) {
				handler(sender, holder.Position);
			}
		}
		void btnAlerts_Click(object sender, EventArgs e) {
			var holder = (RowHolder)((RelativeLayout)((View)sender).Parent).Tag;
			if(holder == null) return;

			var handler = ManageAlertsRequested;
			if(handler != null) {
				handler(sender, holder.Position);
			}
		}


		internal partial class RowHolder : Java.Lang.Object {
			public int Position { get; private set; }
			public SavedJobSearchModel Search { get; private set; }
			public View RootView { get; private set; }

			public RowHolder(int position, SavedJobSearchModel search, View rootView) {
				Position = position;
				Search = search;
				RootView = rootView;

				Search.PropertyChanged += Search_PropertyChanged;
			}

			void Search_PropertyChanged(object sender, PropertyChangedEventArgs e) {
				// PropertyChanged may arrive on any thread, so the redraw is posted to the row
				// view's UI thread.
				RootView.Post(() => {
					using(var layout = new Resources.item_SavedJobSearchLayout(RootView)) {
						Update(layout);
					}
				});
			}

			public void Update(Resources.item_SavedJobSearchLayout layout) {
				// While alerts are saving, the spinner shows and the alerts button is hidden and
				// disabled; otherwise the reverse holds.
				var saving = Search.SavingAlerts;
				layout.prgSaving.Visibility = saving ? ViewStates.Visible : ViewStates.Gone;
				layout.btnAlerts.Visibility = saving ? ViewStates.Gone : ViewStates.Visible;
				layout.btnAlerts.Enabled = !saving;
				layout.lblAlertCount.Text = Search.AlertCount.ToString();
			}

			protected override void Dispose(bool disposing) {
				base.Dispose(disposing);

				if(disposing) {
					// Unhooking here stops a disposed holder from redrawing a row that now shows a
					// different search.
					Search.PropertyChanged -= Search_PropertyChanged;
				}
			}
		}
	}
}
