// Stand-in for Android's android.widget.AdapterView, AbsListView, ListView and Spinner: views whose rows come from an adapter.
using System;
using System.Collections.Generic;
using System.Text;
using Android.Content;
using Android.Database;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget {
	public enum ChoiceMode {
		None = 0,
		Single = 1,
		Multiple = 2
	}

	public abstract partial class AdapterView : ViewGroup {
		public const int InvalidPosition = -1;

		public class ItemClickEventArgs : EventArgs {
			public ItemClickEventArgs (AdapterView parent, View view, int position, long id) {
				Parent = parent;
				View = view;
				Position = position;
				Id = id;
			}

			public AdapterView Parent { get; private set; }
			public View View { get; private set; }
			public int Position { get; private set; }
			public long Id { get; private set; }
		}

		public class ItemLongClickEventArgs : EventArgs {
			public ItemLongClickEventArgs (bool handled, AdapterView parent, View view, int position, long id) {
				Handled = handled;
				Parent = parent;
				View = view;
				Position = position;
				Id = id;
			}

			public bool Handled { get; set; }
			public AdapterView Parent { get; private set; }
			public View View { get; private set; }
			public int Position { get; private set; }
			public long Id { get; private set; }
		}

		public class ItemSelectedEventArgs : EventArgs {
			public ItemSelectedEventArgs (AdapterView parent, View view, int position, long id) {
				Parent = parent;
				View = view;
				Position = position;
				Id = id;
			}

			public AdapterView Parent { get; private set; }
			public View View { get; private set; }
			public int Position { get; private set; }
			public long Id { get; private set; }
		}

		class Observer : DataSetObserver {
			readonly AdapterView owner;

			public Observer (AdapterView owner) {
				this.owner = owner;
			}

			public override void OnChanged () {
				owner.RequestLayout ();
			}

			public override void OnInvalidated () {
				owner.RequestLayout ();
			}
		}

		IAdapter adapter;
		Observer observer;
		View emptyView;
		bool layoutPending;
		readonly Dictionary<int, View> rows = new Dictionary<int, View> ();

		public AdapterView (Context context) : base (context) {
		}

		public AdapterView (Context context, IAttributeSet attrs) : base (context, attrs) {
		}

		public AdapterView (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle) {
		}

		protected AdapterView (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {
		}

		public event EventHandler<ItemClickEventArgs> ItemClick;
		public event EventHandler<ItemLongClickEventArgs> ItemLongClick;
		public event EventHandler<ItemSelectedEventArgs> ItemSelected;

		internal IAdapter RawAdapter {
			get { return adapter; }
			set {
				if (adapter != null && observer != null)
					adapter.UnregisterDataSetObserver (observer);
				adapter = value;
				rows.Clear ();
				if (adapter != null)
					adapter.RegisterDataSetObserver (observer ?? (observer = new Observer (this)));
				OnAdapterChanged ();
				RequestLayout ();
			}
		}

		internal virtual void OnAdapterChanged () {
		}

		internal int AdapterCount {
			get { return adapter == null ? 0 : adapter.Count; }
		}

		public View EmptyView {
			get { return emptyView; }
			set {
				emptyView = value;
				UpdateEmptyStatus ();
			}
		}

		void UpdateEmptyStatus () {
			if (emptyView == null)
				return;
			bool empty = AdapterCount == 0;
			emptyView.Visibility = empty ? ViewStates.Visible : ViewStates.Gone;
			Visibility = empty ? ViewStates.Gone : ViewStates.Visible;
		}

		public override void AddView (View child, int index) {
			throw new NotSupportedException ("addView(View, int) is not supported in AdapterView");
		}

		public override void RemoveView (View child) {
			throw new NotSupportedException ("removeView(View) is not supported in AdapterView");
		}

		public override void RemoveAllViews () {
			throw new NotSupportedException ("removeAllViews() is not supported in AdapterView");
		}

		// Layout happens on the UI thread after the change, as on a phone; reading the rows forces a pending one.
		public override void RequestLayout () {
			lock (rows) {
				if (layoutPending)
					return;
				layoutPending = true;
			}
			Android.Host.Phone.Post (LayoutIfNeeded);
		}

		internal void LayoutIfNeeded () {
			lock (rows) {
				if (!layoutPending)
					return;
				layoutPending = false;
			}
			UpdateEmptyStatus ();
			LayoutChildren ();
		}

		internal abstract void LayoutChildren ();

		// The row view of an adapter position, built through GetView with the row last built there as convertView.
		internal View GetRow (int position, bool dropDown) {
			// convertView is only the view last built for this same position; Android's recycler
			// can hand over any scrapped row of the same view type.
			View convertView;
			rows.TryGetValue (position, out convertView);
			if (convertView != null && convertView.Parent != null && convertView.Parent != this)
				convertView = null;
			var spinnerAdapter = adapter as ISpinnerAdapter;
			var view = dropDown && spinnerAdapter != null ? spinnerAdapter.GetDropDownView (position, convertView, this) : adapter.GetView (position, convertView, this);
			if (view != null)
				rows [position] = view;
			return view;
		}

		internal void DetachRows () {
			for (int i = base.ChildCount - 1; i >= 0; i--)
				base.RemoveView (base.GetChildAt (i));
		}

		internal void AttachRow (View row) {
			if (row.Parent is ViewGroup && row.Parent != this)
				((ViewGroup)row.Parent).RemoveView (row);
			if (row.Parent == null)
				base.AddView (row, -1);
		}

		// A tap on a row (on the UI thread); without a view, the row's view is built for it.
		public virtual bool PerformItemClick (View view, int position, long id) {
			bool handled = false;
			Android.Host.Phone.Invoke (() => {
				if (view == null)
					view = GetPositionView (position);
				handled = OnItemClick (view, position, id);
			});
			return handled;
		}

		internal virtual bool OnItemClick (View view, int position, long id) {
			var handler = ItemClick;
			if (handler == null)
				return false;
			handler (this, new ItemClickEventArgs (this, view, position, id));
			return true;
		}

		// A long press on a row: raises ItemLongClick, else opens the row's context menu.
		public virtual bool PerformItemLongClick (View view, int position, long id) {
			bool handled = false;
			Android.Host.Phone.Invoke (() => {
				if (view == null)
					view = GetPositionView (position);
				var handler = ItemLongClick;
				if (handler != null) {
					var args = new ItemLongClickEventArgs (true, this, view, position, id);
					handler (this, args);
					handled = args.Handled;
				}
				if (!handled)
					handled = ShowContextMenu ();
			});
			return handled;
		}

		internal virtual View GetPositionView (int position) {
			LayoutIfNeeded ();
			return GetRow (position, false);
		}

		internal void RaiseItemSelected (View view, int position, long id) {
			var handler = ItemSelected;
			if (handler != null)
				handler (this, new ItemSelectedEventArgs (this, view, position, id));
		}

		internal static string FindText (View view) {
			if (view is TextView)
				return ((TextView)view).Text;
			var group = view as ViewGroup;
			if (group == null)
				return null;
			for (int i = 0; i < group.ChildCount; i++) {
				var text = FindText (group.GetChildAt (i));
				if (!string.IsNullOrEmpty (text))
					return text;
			}
			return null;
		}

		internal static void DumpRow (StringBuilder sb, string indent, string label, View row) {
			if (row == null) {
				sb.Append (indent).Append (label).Append (" (no view)\n");
				return;
			}
			var rowText = new StringBuilder ();
			row.Dump (rowText, "");
			string[] lines = rowText.ToString ().TrimEnd ('\n').Split ('\n');
			sb.Append (indent).Append (label).Append (' ').Append (lines [0]).Append ('\n');
			for (int i = 1; i < lines.Length; i++)
				sb.Append (indent).Append ("   ").Append (lines [i]).Append ('\n');
		}
	}

	public abstract partial class AbsListView : AdapterView {
		public new class LayoutParams : ViewGroup.LayoutParams {
			public LayoutParams (int width, int height) : base (width, height) {
			}
		}

		public class ScrollEventArgs : EventArgs {
			public ScrollEventArgs (AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount) {
				View = view;
				FirstVisibleItem = firstVisibleItem;
				VisibleItemCount = visibleItemCount;
				TotalItemCount = totalItemCount;
			}

			public AbsListView View { get; private set; }
			public int FirstVisibleItem { get; private set; }
			public int VisibleItemCount { get; private set; }
			public int TotalItemCount { get; private set; }
		}

		// How many rows the phone's screen shows at once.
		internal const int ScreenRows = 8;

		int firstPosition;
		ChoiceMode choiceMode;
		SparseBooleanArray checkedStates;

		public AbsListView (Context context) : base (context) {
		}

		public AbsListView (Context context, IAttributeSet attrs) : base (context, attrs) {
			string mode = attrs == null ? null : attrs.GetAttributeValue (XmlAttributeSet.AndroidNamespace, "choiceMode");
			if (mode == "singleChoice" || mode == "multipleChoice")
				ChoiceMode = mode == "singleChoice" ? ChoiceMode.Single : ChoiceMode.Multiple;
		}

		public AbsListView (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle) {
		}

		protected AbsListView (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {
		}

		public event EventHandler<ScrollEventArgs> Scroll;

		public virtual IListAdapter Adapter {
			get { return (IListAdapter)RawAdapter; }
			set { RawAdapter = value; }
		}

		internal virtual int FooterCount {
			get { return 0; }
		}

		internal int TotalCount {
			get { return AdapterCount + FooterCount; }
		}

		public int FirstVisiblePosition {
			get { return firstPosition; }
		}

		public int LastVisiblePosition {
			get { return firstPosition + base.ChildCount - 1; }
		}

		// Scrolls so that the given position is the first row on the screen.
		public void SetSelectionFromTop (int position, int y) {
			// y is ignored here; Android places the row y pixels below the list's top.
			firstPosition = Math.Max (0, position);
			RequestLayout ();
		}

		public bool ItemsCanFocus { get; set; }

		public ChoiceMode ChoiceMode {
			get { return choiceMode; }
			set {
				choiceMode = value;
				checkedStates = value == ChoiceMode.None ? null : new SparseBooleanArray ();
			}
		}

		public SparseBooleanArray CheckedItemPositions {
			get { return checkedStates; }
		}

		public bool IsItemChecked (int position) {
			return checkedStates != null && checkedStates.Get (position);
		}

		public void SetItemChecked (int position, bool value) {
			if (checkedStates == null)
				return;
			if (choiceMode == ChoiceMode.Single && value)
				checkedStates.Clear ();
			if (value)
				checkedStates.Put (position, true);
			else
				checkedStates.Delete (position);
			RequestLayout ();
		}

		internal override bool OnItemClick (View view, int position, long id) {
			if (choiceMode == ChoiceMode.Multiple)
				SetItemChecked (position, !IsItemChecked (position));
			else if (choiceMode == ChoiceMode.Single)
				SetItemChecked (position, true);
			return base.OnItemClick (view, position, id) || choiceMode != ChoiceMode.None;
		}

		internal override void OnAdapterChanged () {
			if (checkedStates != null)
				checkedStates.Clear ();
		}

		internal override void LayoutChildren () {
			int total = TotalCount;
			// The screen is always eight rows tall here, whatever the row heights; Android's list
			// shows as many rows as fit in its height.
			firstPosition = Math.Max (0, Math.Min (firstPosition, total - ScreenRows));
			DetachRows ();
			int count = Math.Min (ScreenRows, total - firstPosition);
			for (int i = 0; i < count; i++) {
				int position = firstPosition + i;
				var row = GetPositionView (position);
				if (row == null)
					continue;
				var checkable = row as ICheckable;
				if (checkable != null && checkedStates != null)
					checkable.Checked = IsItemChecked (position);
				AttachRow (row);
			}
			var handler = Scroll;
			if (handler != null)
				handler (this, new ScrollEventArgs (this, firstPosition, base.ChildCount, total));
		}

		internal override void DumpChildren (StringBuilder sb, string indent) {
			LayoutIfNeeded ();
			int total = TotalCount;
			if (firstPosition > 0)
				sb.Append (indent).Append ("(").Append (firstPosition).Append (" rows above)\n");
			int shown = Math.Min (ScreenRows, total - firstPosition);
			for (int i = 0; i < shown; i++) {
				int position = firstPosition + i;
				string label = "#" + position;
				if (checkedStates != null && IsItemChecked (position))
					label += " [checked]";
				var row = GetPositionView (position);
				if (row is ICheckable && checkedStates != null)
					((ICheckable)row).Checked = IsItemChecked (position);
				DumpRow (sb, indent, label, row);
			}
			int below = total - firstPosition - shown;
			if (below > 0)
				sb.Append (indent).Append ("(").Append (below).Append (" rows below)\n");
		}
	}

	public partial class ListView : AbsListView {
		readonly List<View> footers = new List<View> ();

		public ListView (Context context) : base (context) {
		}

		public ListView (Context context, IAttributeSet attrs) : base (context, attrs) {
		}

		public ListView (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle) {
		}

		protected ListView (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {
		}

		public Drawable Divider { get; set; }

		public int DividerHeight { get; set; }

		public void AddFooterView (View v) {
			footers.Add (v);
			RequestLayout ();
		}

		internal override int FooterCount {
			get { return footers.Count; }
		}

		internal override View GetPositionView (int position) {
			if (position < AdapterCount)
				return GetRow (position, false);
			return footers [position - AdapterCount];
		}

		public void SetSelection (int position) {
			SetSelectionFromTop (position, 0);
		}

		internal override View FindViewTraversal (int id) {
			var found = base.FindViewTraversal (id);
			if (found != null)
				return found;
			foreach (var v in footers) {
				if (v.Parent == null && (found = v.FindViewTraversal (id)) != null)
					return found;
			}
			return null;
		}
	}

	public abstract partial class AbsSpinner : AdapterView {
		int selectedPosition = InvalidPosition;
		int notifiedPosition = InvalidPosition;

		public AbsSpinner (Context context) : base (context) {
		}

		public AbsSpinner (Context context, IAttributeSet attrs) : base (context, attrs) {
		}

		public AbsSpinner (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle) {
		}

		protected AbsSpinner (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {
		}

		public virtual ISpinnerAdapter Adapter {
			get { return (ISpinnerAdapter)RawAdapter; }
			set { RawAdapter = value; }
		}

		internal override void OnAdapterChanged () {
			selectedPosition = AdapterCount > 0 ? 0 : InvalidPosition;
			notifiedPosition = InvalidPosition;
		}

		public int SelectedItemPosition {
			get { return selectedPosition; }
		}

		public virtual void SetSelection (int position) {
			if (position < 0 || position >= AdapterCount)
				return;
			selectedPosition = position;
			RequestLayout ();
		}

		// Shows the selected row and tells the listener when the selection differs from the last one it was told about.
		internal override void LayoutChildren () {
			int count = AdapterCount;
			if (selectedPosition >= count)
				selectedPosition = count - 1;
			if (selectedPosition < 0 && count > 0)
				selectedPosition = 0;
			DetachRows ();
			View selected = null;
			if (selectedPosition >= 0) {
				selected = GetRow (selectedPosition, false);
				if (selected != null)
					AttachRow (selected);
			}
			if (selectedPosition != notifiedPosition) {
				notifiedPosition = selectedPosition;
				// Nothing is raised when the adapter becomes empty; Android calls
				// onNothingSelected in that case.
				if (selectedPosition >= 0)
					RaiseItemSelected (selected, selectedPosition, RawAdapter.GetItemId (selectedPosition));
			}
		}

		internal override string DumpFlags () {
			LayoutIfNeeded ();
			if (selectedPosition < 0)
				return "[selected: none]";
			var row = base.ChildCount > 0 ? base.GetChildAt (0) : null;
			return "[selected: " + (row != null ? FindText (row) : "#" + selectedPosition) + "]";
		}

		internal override void DumpChildren (StringBuilder sb, string indent) {
			for (int i = 0; i < AdapterCount; i++) {
				var row = RawAdapter is ISpinnerAdapter ? ((ISpinnerAdapter)RawAdapter).GetDropDownView (i, null, this) : RawAdapter.GetView (i, null, this);
				string text = row == null ? null : FindText (row);
				sb.Append (indent).Append ('#').Append (i).Append (' ').Append (text != null ? Quote (text) : "-").Append ('\n');
			}
		}
	}

	public partial class Spinner : AbsSpinner {
		/// <summary>
		/// Spinner keeps AdapterView's ItemClick here; Android's Spinner throws when an item-click
		/// listener is set.
		/// </summary>
		public Spinner (Context context) : base (context) {
		}

		public Spinner (Context context, IAttributeSet attrs) : base (context, attrs) {
			int entries = attrs.GetAttributeResourceValue (XmlAttributeSet.AndroidNamespace, "entries", 0);
			if (entries != 0)
				Adapter = new ArrayAdapter<string> (context, Android.Resource.Layout.SimpleSpinnerItem, 0, context.Resources.GetStringArray (entries));
		}

		public Spinner (Context context, IAttributeSet attrs, int defStyle) : this (context, attrs) {
		}

		protected Spinner (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {
		}
	}
}
