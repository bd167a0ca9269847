// Stand-in for Android.App.ListActivity: an activity around a list (android:list in its layout, or a plain list without one).
using System;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App {
	public partial class ListActivity : Activity {
		ListView list;

		public ListActivity() {
		}

		protected ListActivity(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) {
		}

		public ListView ListView {
			get {
				EnsureList();
				return list;
			}
		}

		public IListAdapter ListAdapter {
			get { return ListView.Adapter; }
			set { ListView.Adapter = value; }
		}

		void EnsureList() {
			if (list != null)
				return;
			if (ContentView == null)
				SetContentView(new ListView(this) { Id = Android.Resource.Id.List });
			else
				Bind();
		}

		/// <summary>
		/// Only this overload binds the list in this stub; Android's ListActivity binds in
		/// OnContentChanged, after any SetContentView.
		/// </summary>
		public override void SetContentView(View view) {
			base.SetContentView(view);
			Bind();
		}

		void Bind() {
			list = FindViewById<ListView>(Android.Resource.Id.List);
			if (list == null)
				throw new InvalidOperationException("Your content must have a ListView whose id attribute is 'android.R.id.list'");
			var empty = FindViewById(Android.Resource.Id.Empty);
			if (empty != null)
				list.EmptyView = empty;
			list.ItemClick += (sender, e) => OnListItemClick(list, e.View, e.Position, e.Id);
		}

		protected virtual void OnListItemClick(ListView l, View v, int position, long id) {
		}
	}
}
