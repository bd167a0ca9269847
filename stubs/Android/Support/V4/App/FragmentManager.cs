// Stand-in for the support library's FragmentManager and FragmentTransaction: adds, replaces and removes an activity's fragments, keeping them in step with its lifecycle.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Host;
using Android.OS;
using Android.Views;

namespace Android.Support.V4.App {
	using View = global::Android.Views.View;

	public partial class FragmentManager : Java.Lang.Object {
		readonly FragmentActivity activity;
		readonly List<Fragment> added = new List<Fragment>();
		readonly List<FragmentTransaction> pending = new List<FragmentTransaction>();
		FragmentState state = FragmentState.Initializing;

		internal FragmentManager(FragmentActivity activity) {
			this.activity = activity;
		}

		internal IList<Fragment> Added {
			get { return added; }
		}

		public FragmentTransaction BeginTransaction() {
			return new FragmentTransaction(this);
		}

		public Fragment FindFragmentById(int id) {
			return added.LastOrDefault(f => f.Id == id) ?? added.LastOrDefault(f => f.ContainerId == id);
		}

		internal void Enqueue(FragmentTransaction t) {
			lock (pending)
				pending.Add(t);
			Phone.Post(() => ExecutePendingTransactions());
		}

		public bool ExecutePendingTransactions() {
			bool any = false;
			while (true) {
				FragmentTransaction t;
				lock (pending) {
					if (pending.Count == 0)
						return any;
					t = pending[0];
					pending.RemoveAt(0);
				}
				any = true;
				t.Run();
			}
		}

		internal void AddFragment(Fragment f, int containerId, string tag, ViewGroup container = null) {
			f.ContainerId = containerId;
			if (f.Id == 0)
				f.Id = containerId;
			f.Tag = tag ?? f.Tag;
			f.IsRemoving = false;
			f.IsDetached = false;
			added.Add(f);
			f.FragmentManager = this;
			f.Activity = activity;
			f.OnAttach(activity);
			// OnCreate here and OnActivityCreated in MoveTo both get null, where the support
			// library passes the saved Bundle when restoring.
			f.OnCreate(null);
			f.State = FragmentState.Created;
			CreateView(f, container ?? (containerId != 0 ? activity.FindViewById(containerId) as ViewGroup : null));
			MoveTo(f, state);
		}

		internal void CreateView(Fragment f, ViewGroup container) {
			var view = f.PerformCreateView(activity.LayoutInflater, container);
			f.View = view;
			if (view == null)
				return;
			if (view.Id <= 0 && f.Id != 0)
				view.Id = f.Id;
			if (container != null)
				container.AddView(view);
			f.OnViewCreated(view, null);
		}

		internal void RemoveFragment(Fragment f, bool detachOnly) {
			if (!added.Contains(f))
				return;
			MoveTo(f, FragmentState.Created);
			if (f.View != null) {
				f.OnDestroyView();
				(f.View.Parent as ViewGroup)?.RemoveView(f.View);
				f.View = null;
			}
			if (detachOnly) {
				f.IsDetached = true;
				return;
			}
			f.IsRemoving = true;
			added.Remove(f);
			f.OnDestroy();
			f.OnDetach();
			f.State = FragmentState.Initializing;
			f.Activity = null;
		}

		// Brings one fragment up or down to the given state, one step at a time.
		void MoveTo(Fragment f, FragmentState target) {
			while (f.State < target && !f.IsDetached) {
				switch (f.State) {
				case FragmentState.Created:
					f.OnActivityCreated(null);
					break;
				case FragmentState.ActivityCreated:
					f.PerformStart();
					break;
				case FragmentState.Started:
					f.OnResume();
					break;
				}
				f.State++;
			}
			while (f.State > target && f.State > FragmentState.Created) {
				switch (f.State) {
				case FragmentState.Resumed:
					f.OnPause();
					break;
				case FragmentState.Started:
					f.PerformStop();
					break;
				}
				f.State--;
			}
		}

		// The activity reached a new state: every fragment follows.
		internal void Dispatch(FragmentState newState) {
			state = newState;
			foreach (var f in added.ToList())
				MoveTo(f, newState);
		}

		internal void DispatchSaveInstanceState(Bundle outState) {
			foreach (var f in added.ToList())
				f.OnSaveInstanceState(outState);
		}

		internal void DispatchDestroy() {
			foreach (var f in added.ToList())
				RemoveFragment(f, false);
		}
	}

	public partial class FragmentTransaction : Java.Lang.Object {
		readonly FragmentManager manager;
		readonly List<Action> ops = new List<Action>();

		internal FragmentTransaction(FragmentManager manager) {
			this.manager = manager;
		}

		public FragmentTransaction Add(int containerViewId, Fragment fragment) {
			return Add(containerViewId, fragment, null);
		}

		public FragmentTransaction Add(Fragment fragment, string tag) {
			return Add(0, fragment, tag);
		}

		public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) {
			ops.Add(() => manager.AddFragment(fragment, containerViewId, tag));
			return this;
		}

		public FragmentTransaction Replace(int containerViewId, Fragment fragment) {
			return Replace(containerViewId, fragment, null);
		}

		public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) {
			ops.Add(() => {
				foreach (var f in manager.Added.Where(f => f.ContainerId == containerViewId).ToList())
					manager.RemoveFragment(f, false);
				manager.AddFragment(fragment, containerViewId, tag);
			});
			return this;
		}

		public FragmentTransaction Remove(Fragment fragment) {
			ops.Add(() => manager.RemoveFragment(fragment, false));
			return this;
		}

		public FragmentTransaction Detach(Fragment fragment) {
			ops.Add(() => manager.RemoveFragment(fragment, true));
			return this;
		}

		internal void Run() {
			foreach (var op in ops)
				op();
		}

		public int Commit() {
			// There is no check for state already saved, so Commit and CommitAllowingStateLoss act
			// alike; the support library's Commit throws IllegalStateException after the activity
			// saved its state.
			manager.Enqueue(this);
			// Always 0 here, where the support library returns the back stack entry id, or a
			// negative number for a transaction not added to the back stack.
			return 0;
		}

		public int CommitAllowingStateLoss() {
			return Commit();
		}
	}
}
