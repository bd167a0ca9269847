// Stand-in for the support library's DialogFragment and ListFragment: a fragment shown as a dialog, and one holding a list.
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.Support.V4.App {
	using View = global::Android.Views.View;

	public partial class DialogFragment : Fragment, IDialogInterfaceOnCancelListener, IDialogInterfaceOnDismissListener {
		public DialogFragment() {
		}

		protected DialogFragment(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) {
		}

		public Dialog Dialog { get; private set; }

		public void Show(FragmentManager manager, string tag) {
			manager.BeginTransaction().Add(this, tag).Commit();
		}

		public int Show(FragmentTransaction transaction, string tag) {
			return transaction.Add(this, tag).Commit();
		}

		public virtual Dialog OnCreateDialog(Bundle savedInstanceState) {
			return new Dialog(Activity);
		}

		public virtual void OnCancel(IDialogInterface dialog) {
		}

		public virtual void OnDismiss(IDialogInterface dialog) {
			if (FragmentManager != null && IsAdded)
				FragmentManager.BeginTransaction().Remove(this).CommitAllowingStateLoss();
		}

		/// <summary>
		/// Removal commits with state loss allowed here, through OnDismiss or the else branch;
		/// Android's Dismiss commits plainly and leaves that to DismissAllowingStateLoss.
		/// </summary>
		public virtual void Dismiss() {
			if (Dialog != null)
				Dialog.Dismiss();
			else if (FragmentManager != null && IsAdded)
				FragmentManager.BeginTransaction().Remove(this).CommitAllowingStateLoss();
		}

		internal override View PerformCreateView(LayoutInflater inflater, ViewGroup container) {
			Dialog = OnCreateDialog(null);
			Dialog.SetCancelable(true);
			Dialog.SetOnCancelListener(this);
			Dialog.SetOnDismissListener(this);
			var view = OnCreateView(inflater, null, null);
			if (view != null)
				Dialog.SetContentView(view);
			return view;
		}

		// as on Android, the dialog shows in the base OnStart, so that an override finds its buttons after calling it
		public override void OnStart() {
			base.OnStart();
			if (Dialog != null && !Dialog.IsShowing)
				Dialog.Show();
		}
	}

	public partial class ListFragment : Fragment {
		ListView list;

		public ListFragment() {
		}

		protected ListFragment(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) {
		}

		public ListView ListView {
			get { return list; }
		}

		public IListAdapter ListAdapter {
			get { return list == null ? null : list.Adapter; }
			set {
				// Set before the view exists, the adapter is dropped here; Android's ListFragment
				// keeps it for the list made later.
				if (list != null)
					list.Adapter = value;
			}
		}

		// Without its own layout, a list (android:list) and an empty text (android:empty).
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
			var root = new FrameLayout(Activity);
			var listView = new ListView(Activity) { Id = Android.Resource.Id.List };
			var emptyView = new TextView(Activity) { Id = Android.Resource.Id.Empty };
			root.AddView(listView);
			root.AddView(emptyView);
			return root;
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState) {
			base.OnViewCreated(view, savedInstanceState);
			list = view.FindViewById<ListView>(Android.Resource.Id.List);
			var empty = view.FindViewById<TextView>(Android.Resource.Id.Empty);
			if (list != null) {
				if (empty != null)
					list.EmptyView = empty;
				list.ItemClick += (sender, e) => OnListItemClick(list, e.View, e.Position, e.Id);
			}
		}

		public virtual void OnListItemClick(ListView l, View v, int position, long id) {
		}
	}
}
