// Stand-in for the support library's FragmentStatePagerAdapter: a ViewPager adapter whose pages are fragments added into the pager.
using System;
using System.Collections.Generic;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Views;

namespace Android.Support.V4.App {
	public abstract partial class FragmentStatePagerAdapter : PagerAdapter {
		readonly FragmentManager manager;
		readonly Dictionary<int, Fragment> pages = new Dictionary<int, Fragment>();
		Fragment primary;

		protected FragmentStatePagerAdapter(FragmentManager fm) {
			manager = fm;
		}

		protected FragmentStatePagerAdapter(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) {
		}

		public abstract Fragment GetItem(int position);

		public override Java.Lang.Object InstantiateItem(ViewGroup container, int position) {
			Fragment f;
			if (pages.TryGetValue(position, out f))
				return f;
			f = GetItem(position);
			f.UserVisibleHint = false;
			pages[position] = f;
			manager.AddFragment(f, container.Id, null, container);
			return f;
		}

		public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object) {
			var f = (Fragment)@object;
			pages.Remove(position);
			manager.RemoveFragment(f, false);
		}

		// The page on the screen is the one the user sees: its fragment's UserVisibleHint is on, the others' off.
		public override void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object) {
			var f = (Fragment)@object;
			if (f == primary)
				return;
			if (primary != null)
				primary.UserVisibleHint = false;
			if (f != null)
				f.UserVisibleHint = true;
			primary = f;
		}

		public override bool IsViewFromObject(global::Android.Views.View view, Java.Lang.Object @object) {
			return ((Fragment)@object).View == view;
		}
	}
}
