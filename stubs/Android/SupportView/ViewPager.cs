// Stand-in for the support library's Android.Support.V4.View.ViewPager and PagerAdapter: pages from an adapter, one shown at a time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.Content;
using Android.Database;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.View {
	public abstract partial class PagerAdapter : Java.Lang.Object {
		public const int PositionUnchanged = -1;
		public const int PositionNone = -2;

		readonly DataSetObservable observers = new DataSetObservable ();

		public PagerAdapter () {
		}

		protected PagerAdapter (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {
		}

		public abstract int Count { get; }

		public abstract bool IsViewFromObject (Android.Views.View view, Java.Lang.Object @object);

		public virtual Java.Lang.Object InstantiateItem (ViewGroup container, int position) {
			throw new NotSupportedException ("Required method instantiateItem was not overridden");
		}

		public virtual void DestroyItem (ViewGroup container, int position, Java.Lang.Object @object) {
			throw new NotSupportedException ("Required method destroyItem was not overridden");
		}

		public virtual void StartUpdate (ViewGroup container) {
		}

		public virtual void FinishUpdate (ViewGroup container) {
		}

		public virtual void SetPrimaryItem (ViewGroup container, int position, Java.Lang.Object @object) {
		}

		public virtual int GetItemPosition (Java.Lang.Object @object) {
			return PositionUnchanged;
		}

		public virtual Java.Lang.ICharSequence GetPageTitleFormatted (int position) {
			return null;
		}

		public string GetPageTitle (int position) {
			var title = GetPageTitleFormatted (position);
			return title == null ? null : title.ToString ();
		}

		public virtual void NotifyDataSetChanged () {
			observers.Notify (o => o.OnChanged ());
		}

		public virtual void RegisterDataSetObserver (DataSetObserver observer) {
			observers.Register (observer);
		}

		public virtual void UnregisterDataSetObserver (DataSetObserver observer) {
			observers.Unregister (observer);
		}
	}

	public partial class ViewPager : ViewGroup {
		public class PageSelectedEventArgs : EventArgs {
			public PageSelectedEventArgs (int position) {
				Position = position;
			}

			public int Position { get; private set; }
		}

		class Observer : DataSetObserver {
			readonly ViewPager owner;

			public Observer (ViewPager owner) {
				this.owner = owner;
			}

			public override void OnChanged () {
				owner.DataSetChanged ();
			}
		}

		PagerAdapter adapter;
		Observer observer;
		int currentItem;
		// Pages kept on either side of the current one (the default OffscreenPageLimit).
		const int offscreenPageLimit = 1;
		bool firstLayout = true;
		bool layoutPending;
		readonly SortedDictionary<int, Java.Lang.Object> items = new SortedDictionary<int, Java.Lang.Object> ();

		public ViewPager (Context context) : base (context) {
		}

		public ViewPager (Context context, IAttributeSet attrs) : base (context, attrs) {
		}

		protected ViewPager (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {
		}

		public event EventHandler<PageSelectedEventArgs> PageSelected;

		public PagerAdapter Adapter {
			get { return adapter; }
			set {
				if (adapter != null) {
					adapter.UnregisterDataSetObserver (observer);
					adapter.StartUpdate (this);
					foreach (var item in items)
						adapter.DestroyItem (this, item.Key, item.Value);
					adapter.FinishUpdate (this);
					items.Clear ();
					RemoveAllViews ();
				}
				adapter = value;
				currentItem = 0;
				if (adapter != null) {
					adapter.RegisterDataSetObserver (observer ?? (observer = new Observer (this)));
					if (firstLayout)
						RequestLayout ();
					else
						Populate ();
				}
			}
		}

		public int CurrentItem {
			get { return currentItem; }
			set { SetCurrentItem (value, true); }
		}

		/// <summary>
		/// smoothScroll is ignored: the page switches at once, where ViewPager would animate the
		/// scroll.
		/// </summary>
		public void SetCurrentItem (int item, bool smoothScroll) {
			if (adapter == null || adapter.Count <= 0)
				return;
			item = Math.Max (0, Math.Min (item, adapter.Count - 1));
			bool changed = item != currentItem;
			currentItem = item;
			Populate ();
			if (changed)
				RaisePageSelected (item);
		}

		// The first population happens on the UI thread after the adapter is set, as the phone's first layout pass.
		public override void RequestLayout () {
			if (layoutPending)
				return;
			layoutPending = true;
			Android.Host.Phone.Post (LayoutIfNeeded);
		}

		void LayoutIfNeeded () {
			if (!layoutPending)
				return;
			layoutPending = false;
			firstLayout = false;
			Populate ();
		}

		void RaisePageSelected (int position) {
			var handler = PageSelected;
			if (handler != null)
				handler (this, new PageSelectedEventArgs (position));
		}

		// Keeps the pages within offscreenPageLimit of the current one instantiated, and no others.
		void Populate () {
			if (adapter == null || firstLayout)
				return;
			int count = adapter.Count;
			int first = Math.Max (0, currentItem - offscreenPageLimit);
			int last = Math.Min (count - 1, currentItem + offscreenPageLimit);
			adapter.StartUpdate (this);
			foreach (var position in items.Keys.ToList ()) {
				if (position < first || position > last) {
					adapter.DestroyItem (this, position, items [position]);
					items.Remove (position);
				}
			}
			for (int position = first; position <= last; position++) {
				if (!items.ContainsKey (position))
					items [position] = adapter.InstantiateItem (this, position);
			}
			Java.Lang.Object current;
			if (items.TryGetValue (currentItem, out current))
				adapter.SetPrimaryItem (this, currentItem, current);
			adapter.FinishUpdate (this);
		}

		void DataSetChanged () {
			int count = adapter.Count;
			var kept = new SortedDictionary<int, Java.Lang.Object> ();
			adapter.StartUpdate (this);
			foreach (var item in items) {
				int newPosition = adapter.GetItemPosition (item.Value);
				if (newPosition == PagerAdapter.PositionUnchanged && item.Key < count)
					kept [item.Key] = item.Value;
				else if (newPosition >= 0 && newPosition < count)
					kept [newPosition] = item.Value;
				else
					adapter.DestroyItem (this, item.Key, item.Value);
			}
			adapter.FinishUpdate (this);
			items.Clear ();
			foreach (var item in kept)
				items [item.Key] = item.Value;
			if (currentItem >= count)
				currentItem = Math.Max (0, count - 1);
			Populate ();
		}

		internal Android.Views.View CurrentPageView {
			get {
				Java.Lang.Object current;
				if (adapter == null || !items.TryGetValue (currentItem, out current))
					return null;
				for (int i = 0; i < ChildCount; i++) {
					if (adapter.IsViewFromObject (GetChildAt (i), current))
						return GetChildAt (i);
				}
				return null;
			}
		}

		internal override string DumpFlags () {
			if (adapter == null)
				return null;
			string title = adapter.GetPageTitle (currentItem);
			return "[page " + (currentItem + 1) + "/" + adapter.Count + (title != null ? ": " + title : "") + "]";
		}

		// Only the page on the screen is shown.
		internal override void DumpChildren (StringBuilder sb, string indent) {
			LayoutIfNeeded ();
			var page = CurrentPageView;
			if (page != null)
				page.Dump (sb, indent);
		}
	}
}
