// Stand-in for the support library's FragmentActivity: an activity that hosts fragments (from transactions or <fragment> layout tags).
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.App {
	using View = global::Android.Views.View;

	public partial class FragmentActivity : Android.App.Activity, LayoutInflater.IFactory {
		FragmentManager fragments;

		public FragmentActivity() {
		}

		protected FragmentActivity(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) {
		}

		public FragmentManager SupportFragmentManager {
			get {
				if (fragments == null)
					fragments = new FragmentManager(this);
				return fragments;
			}
		}

		internal override void PerformCreate(Bundle state) {
			SupportFragmentManager.Dispatch(FragmentState.Created);
			base.PerformCreate(state);
			SupportFragmentManager.Dispatch(FragmentState.ActivityCreated);
		}

		internal override void PerformStart() {
			base.PerformStart();
			SupportFragmentManager.ExecutePendingTransactions();
			SupportFragmentManager.Dispatch(FragmentState.Started);
		}

		internal override void PerformResume() {
			base.PerformResume();
			SupportFragmentManager.ExecutePendingTransactions();
			SupportFragmentManager.Dispatch(FragmentState.Resumed);
		}

		internal override void PerformPause() {
			SupportFragmentManager.Dispatch(FragmentState.Started);
			base.PerformPause();
		}

		internal override void PerformStop() {
			SupportFragmentManager.Dispatch(FragmentState.ActivityCreated);
			base.PerformStop();
		}

		internal override void PerformDestroy() {
			SupportFragmentManager.DispatchDestroy();
			base.PerformDestroy();
		}

		internal override void PerformSaveInstanceState(Bundle outState) {
			base.PerformSaveInstanceState(outState);
			SupportFragmentManager.DispatchSaveInstanceState(outState);
		}

		// Results for a fragment's StartActivityForResult come back to that fragment (request codes above 0xffff name it).
		internal override void PerformActivityResult(int requestCode, Result resultCode, Intent data) {
			int index = (requestCode >> 16) - 1;
			if (index >= 0) {
				var list = SupportFragmentManager.Added;
				if (index < list.Count)
					list[index].OnActivityResult(requestCode & 0xffff, (int)resultCode, data);
				return;
			}
			base.PerformActivityResult(requestCode, resultCode, data);
		}

		internal void StartActivityFromFragment(Fragment fragment, Intent intent, int requestCode) {
			int index = SupportFragmentManager.Added.IndexOf(fragment);
			// Codes above 0xffff lose their high bits here, where the support library throws
			// IllegalArgumentException; index 0 with code 5 becomes 0x10005.
			StartActivityForResult(intent, requestCode < 0 ? -1 : ((index + 1) << 16) + (requestCode & 0xffff));
		}

		// <fragment class="..." android:id="..."/> in a layout: the fragment is added at once and its view stands in the layout.
		View LayoutInflater.IFactory.OnCreateView(string name, Context context, IAttributeSet attrs) {
			if (name != "fragment")
				return null;
			string fname = attrs.GetAttributeValue(null, "class") ?? attrs.GetAttributeValue("http://schemas.android.com/apk/res/android", "name");
			int id = attrs.GetAttributeResourceValue("http://schemas.android.com/apk/res/android", "id", 0);
			string tag = attrs.GetAttributeValue("http://schemas.android.com/apk/res/android", "tag");
			var fragment = Fragment.Instantiate(this, fname);
			fragment.Id = id;
			SupportFragmentManager.AddFragment(fragment, 0, tag);
			// A fragment without a view gets an empty View here, where the support library throws
			// IllegalStateException because the fragment did not create a view.
			var view = fragment.View ?? new View(this);
			if (id != 0)
				view.Id = id;
			return view;
		}
	}
}
