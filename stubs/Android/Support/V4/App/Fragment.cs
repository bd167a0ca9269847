// Stand-in for the support library's Android.Support.V4.App.Fragment: a piece of an activity's screen with its own lifecycle, driven by its FragmentManager.
using System;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.Support.V4.App {
	using View = global::Android.Views.View;

	public partial class Fragment : Java.Lang.Object, View.IOnCreateContextMenuListener {
		public Fragment() {
		}

		protected Fragment(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) {
		}

		public FragmentActivity Activity { get; internal set; }

		public FragmentManager FragmentManager { get; internal set; }

		public Bundle Arguments { get; set; }

		public View View { get; internal set; }

		public string Tag { get; internal set; }

		public int Id { get; internal set; }

		internal int ContainerId { get; set; }

		internal FragmentState State { get; set; }

		public bool RetainInstance { get; set; }

		public virtual bool UserVisibleHint { get; set; } = true;

		public bool IsAdded {
			get { return Activity != null && State >= FragmentState.Created && !IsRemoving; }
		}

		internal bool IsRemoving { get; set; }

		internal bool IsDetached { get; set; }

		public bool IsVisible {
			get { return IsAdded && View != null && View.Visibility == ViewStates.Visible; }
		}

		public Resources Resources {
			// Without an activity this falls back to the application's resources, where the
			// support library throws IllegalStateException for an unattached fragment.
			get { return Activity != null ? Activity.Resources : Android.App.Application.Context.Resources; }
		}

		public string GetString(int resId) {
			return Resources.GetString(resId);
		}

		public string GetString(int resId, params Java.Lang.Object[] formatArgs) {
			return Resources.GetString(resId, formatArgs);
		}

		public static Fragment Instantiate(Context context, string fname) {
			return Instantiate(context, fname, null);
		}

		public static Fragment Instantiate(Context context, string fname, Bundle args) {
			Type type = null;
			foreach (var asm in ResourceTable.ProcessAssemblies) {
				type = asm.GetType(fname);
				if (type != null)
					break;
			}
			if (type == null)
				throw new InvalidOperationException("Unable to instantiate fragment " + fname + ": class not found");
			var fragment = (Fragment)Activator.CreateInstance(type, true);
			if (args != null)
				fragment.Arguments = args;
			return fragment;
		}

		internal virtual View PerformCreateView(LayoutInflater inflater, ViewGroup container) {
			// The saved state passed on is always null here, where the support library hands over
			// the saved Bundle.
			return OnCreateView(inflater, container, null);
		}

		internal virtual void PerformStart() {
			OnStart();
		}

		internal virtual void PerformStop() {
			OnStop();
		}

		public virtual void OnAttach(Android.App.Activity activity) {
		}

		public virtual void OnCreate(Bundle savedInstanceState) {
		}

		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
			return null;
		}

		public virtual void OnViewCreated(View view, Bundle savedInstanceState) {
		}

		public virtual void OnActivityCreated(Bundle savedInstanceState) {
		}

		public virtual void OnStart() {
		}

		public virtual void OnResume() {
		}

		public virtual void OnPause() {
		}

		public virtual void OnStop() {
		}

		public virtual void OnDestroyView() {
		}

		public virtual void OnDestroy() {
		}

		public virtual void OnDetach() {
		}

		public virtual void OnSaveInstanceState(Bundle outState) {
		}

		public virtual void OnActivityResult(int requestCode, int resultCode, Intent data) {
		}

		public virtual void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo) {
		}

		public virtual bool OnContextItemSelected(IMenuItem item) {
			return false;
		}

		public void RegisterForContextMenu(View view) {
			view.SetOnCreateContextMenuListener(this);
		}

		public void StartActivity(Intent intent) {
			Activity.StartActivity(intent);
		}

		public void StartActivityForResult(Intent intent, int requestCode) {
			Activity.StartActivityFromFragment(this, intent, requestCode);
		}

		public override string ToString() {
			// Gives only the class name and tag, where the support library's string also holds the
			// hash code and id.
			return GetType().Name + "{" + (Tag ?? "") + "}";
		}
	}

	enum FragmentState {
		Initializing,
		Created,
		ActivityCreated,
		Started,
		Resumed
	}
}
