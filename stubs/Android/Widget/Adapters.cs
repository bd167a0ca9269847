// Stand-in for Android's android.widget adapters (Adapter, ListAdapter, SpinnerAdapter, BaseAdapter, ArrayAdapter) and android.database.DataSetObserver.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Database;
using Android.Runtime;
using Android.Views;

namespace Android.Database {
	public abstract partial class DataSetObserver : Java.Lang.Object {
		public virtual void OnChanged () {
		}

		public virtual void OnInvalidated () {
		}
	}

	// The observers of an adapter's data (android.database.DataSetObservable), told of a change on a copy of the list.
	sealed class DataSetObservable {
		readonly List<DataSetObserver> observers = new List<DataSetObserver> ();

		/// <summary>
		/// Null and duplicate observers are both added here, unlike Android, whose Observable
		/// throws on a null or an already registered observer.
		/// </summary>
		public void Register (DataSetObserver observer) {
			lock (observers)
				observers.Add (observer);
		}

		/// <summary>
		/// An observer that is not registered is silently ignored here, unlike Android, which
		/// throws IllegalStateException.
		/// </summary>
		public void Unregister (DataSetObserver observer) {
			lock (observers)
				observers.Remove (observer);
		}

		/// <summary>
		/// Observers are called in registration order here, while Android notifies them from the
		/// last registered to the first.
		/// </summary>
		public void Notify (Action<DataSetObserver> call) {
			DataSetObserver[] current;
			lock (observers)
				current = observers.ToArray ();
			foreach (var observer in current)
				call (observer);
		}
	}
}

namespace Android.Widget {
	public partial interface IAdapter : IDisposable {
		int Count { get; }
		Java.Lang.Object GetItem (int position);
		long GetItemId (int position);
		View GetView (int position, View convertView, ViewGroup parent);
		void RegisterDataSetObserver (DataSetObserver observer);
		void UnregisterDataSetObserver (DataSetObserver observer);
	}

	public partial interface IListAdapter : IAdapter {
	}

	public partial interface ISpinnerAdapter : IAdapter {
		View GetDropDownView (int position, View convertView, ViewGroup parent);
	}

	public abstract partial class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter {
		readonly DataSetObservable observers = new DataSetObservable ();

		public BaseAdapter () {
		}

		public BaseAdapter (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {
		}

		public abstract int Count { get; }

		public abstract Java.Lang.Object GetItem (int position);

		public abstract long GetItemId (int position);

		public abstract View GetView (int position, View convertView, ViewGroup parent);

		public virtual View GetDropDownView (int position, View convertView, ViewGroup parent) {
			return GetView (position, convertView, parent);
		}

		public virtual void RegisterDataSetObserver (DataSetObserver observer) {
			observers.Register (observer);
		}

		public virtual void UnregisterDataSetObserver (DataSetObserver observer) {
			observers.Unregister (observer);
		}

		public virtual void NotifyDataSetChanged () {
			observers.Notify (o => o.OnChanged ());
		}

		public virtual void NotifyDataSetInvalidated () {
			observers.Notify (o => o.OnInvalidated ());
		}
	}

	public abstract partial class BaseAdapter<T> : BaseAdapter {
		public BaseAdapter () {
		}

		public BaseAdapter (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {
		}

		public abstract T this [int position] { get; }

		public override Java.Lang.Object GetItem (int position) {
			return this [position] as Java.Lang.Object;
		}
	}

	public partial class ArrayAdapter : BaseAdapter {
		readonly Context context;
		readonly int resource;
		readonly int textViewResourceId;
		internal readonly List<object> items = new List<object> ();

		protected ArrayAdapter (Context context, int resource, int textViewResourceId) {
			this.context = context;
			this.resource = resource;
			this.textViewResourceId = textViewResourceId;
		}

		public Context Context {
			get { return context; }
		}

		public override int Count {
			get { return items.Count; }
		}

		public override Java.Lang.Object GetItem (int position) {
			return items [position] as Java.Lang.Object ?? new Java.Lang.String (Convert.ToString (items [position]));
		}

		public override long GetItemId (int position) {
			return position;
		}

		public void Clear () {
			items.Clear ();
			NotifyDataSetChanged ();
		}

		public override View GetView (int position, View convertView, ViewGroup parent) {
			var view = convertView ?? LayoutInflater.From (context).Inflate (resource, parent, false);
			var text = (textViewResourceId == 0 ? view : view.FindViewById (textViewResourceId)) as TextView;
			if (text == null)
				throw new InvalidOperationException ("ArrayAdapter requires the resource ID to be a TextView");
			var item = items [position];
			// A null item shows as the text null here, where Android calls toString on it and
			// throws NullPointerException.
			text.Text = item == null ? "null" : item.ToString ();
			return view;
		}
	}

	public partial class ArrayAdapter<T> : ArrayAdapter {
		public ArrayAdapter (Context context, int textViewResourceId) : base (context, textViewResourceId, 0) {
		}

		public ArrayAdapter (Context context, int resource, int textViewResourceId, IList<T> objects) : base (context, resource, textViewResourceId) {
			foreach (var item in objects)
				items.Add (item);
		}

		public new T GetItem (int position) {
			return (T)items [position];
		}

		public void Add (T item) {
			items.Add (item);
			NotifyDataSetChanged ();
		}
	}
}
