// Stand-in for Android.App.Activity: one screen of the app, driven through its lifecycle by the host's activity manager.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Host;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App {
	public enum Result {
		Canceled = 0,
		FirstUser = 1,
		Ok = -1
	}

	public partial class Activity : Context {
		string title;
		View contentView;
		bool finishing;

		public Activity() {
		}

		protected Activity(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) {
		}

		public Intent Intent { get; set; }

		internal ActivityState State { get; set; }

		internal View ContentView {
			get { return contentView; }
		}

		// Who started this activity for a result, and what it answers.
		internal Activity ResultTo { get; set; }
		internal int RequestCode { get; set; } = -1;
		internal Result ResultCode { get; private set; } = Result.Canceled;
		internal Intent ResultData { get; private set; }
		internal List<Tuple<int, Result, Intent>> PendingResults { get; } = new List<Tuple<int, Result, Intent>>();

		internal void MarkFinishing() {
			finishing = true;
		}

		public string Title {
			get {
				// With no Label on the [Activity] attribute this falls back to the class name,
				// where Android would use the application's label.
				if (title == null)
					title = ActivityManager.LabelOf(GetType(), this);
				return title;
			}
			set { title = value; }
		}

		public void SetTitle(int titleId) {
			Title = GetString(titleId);
		}

		// The embedding activity (none: no activity groups here).
		public Activity Parent {
			get { return null; }
		}

		public void OpenContextMenu(View view) {
			view.ShowContextMenu();
		}

		public bool IsFinishing {
			get { return finishing; }
		}

		public Application Application {
			get { return (Application)Application.Context; }
		}

		public Looper MainLooper {
			get { return Looper.MainLooper; }
		}

		public LayoutInflater LayoutInflater {
			get { return LayoutInflater.From(this); }
		}

		public View CurrentFocus {
			get { return contentView == null ? null : contentView.FindFocus(); }
		}

		/// <summary>
		/// The base methods are empty here, so an override that never calls base.OnCreate (or
		/// another lifecycle base) still runs; Android throws SuperNotCalledException in that case.
		/// </summary>
		protected virtual void OnCreate(Bundle savedInstanceState) {
		}

		protected virtual void OnStart() {
		}

		protected virtual void OnRestart() {
		}

		protected virtual void OnResume() {
		}

		protected virtual void OnPostResume() {
		}

		protected virtual void OnPause() {
		}

		protected virtual void OnStop() {
		}

		protected virtual void OnDestroy() {
		}

		protected virtual void OnNewIntent(Intent intent) {
		}

		protected virtual void OnSaveInstanceState(Bundle outState) {
		}

		protected virtual void OnRestoreInstanceState(Bundle savedInstanceState) {
		}

		protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) {
		}

		public virtual void OnBackPressed() {
			Finish();
		}

		public virtual bool OnCreateOptionsMenu(IMenu menu) {
			return true;
		}

		public virtual bool OnPrepareOptionsMenu(IMenu menu) {
			return true;
		}

		public virtual bool OnOptionsItemSelected(IMenuItem item) {
			return false;
		}

		// Lifecycle entry points for the host (the On* methods are protected, as on Android).
		internal virtual void PerformCreate(Bundle state) {
			OnCreate(state);
		}

		internal virtual void PerformStart() {
			OnStart();
		}

		internal void PerformRestart() {
			OnRestart();
		}

		internal virtual void PerformResume() {
			OnResume();
			OnPostResume();
		}

		internal virtual void PerformPause() {
			OnPause();
		}

		internal virtual void PerformStop() {
			OnStop();
		}

		internal virtual void PerformDestroy() {
			OnDestroy();
		}

		internal void PerformNewIntent(Intent intent) {
			OnNewIntent(intent);
		}

		internal virtual void PerformSaveInstanceState(Bundle outState) {
			OnSaveInstanceState(outState);
		}

		internal virtual void PerformActivityResult(int requestCode, Result resultCode, Intent data) {
			OnActivityResult(requestCode, resultCode, data);
		}

		internal bool PerformCreateOptionsMenu(IMenu menu) {
			return OnCreateOptionsMenu(menu) && OnPrepareOptionsMenu(menu);
		}

		public virtual void SetContentView(int layoutResID) {
			SetContentView(LayoutInflater.Inflate(layoutResID, null));
		}

		public virtual void SetContentView(View view) {
			contentView = view;
		}

		public View FindViewById(int id) {
			return contentView == null ? null : contentView.FindViewById(id);
		}

		public T FindViewById<T>(int id) where T : View {
			return FindViewById(id) as T;
		}

		public void RunOnUiThread(Action action) {
			if (Phone.IsUiThread)
				action();
			else
				Phone.Post(action);
		}

		public void StartActivity(Type type) {
			StartActivity(new Intent(this, type));
		}

		public override void StartActivity(Intent intent) {
			ActivityManager.StartActivity(this, intent, -1);
		}

		public virtual void StartActivityForResult(Intent intent, int requestCode) {
			ActivityManager.StartActivity(this, intent, requestCode);
		}

		public void SetResult(Result resultCode) {
			SetResult(resultCode, null);
		}

		public void SetResult(Result resultCode, Intent data) {
			ResultCode = resultCode;
			ResultData = data;
		}

		public virtual void Finish() {
			if (finishing)
				return;
			finishing = true;
			ActivityManager.Finish(this);
		}

		public override string ToString() {
			return GetType().FullName;
		}
	}

	enum ActivityState {
		Initialized,
		Created,
		Started,
		Resumed,
		Paused,
		Stopped,
		Destroyed
	}
}
