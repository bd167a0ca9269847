// Stand-in for Android.App.Dialog: a window of its own over the activity, pushed on the phone's window stack while shown.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Host;
using Android.Views;
using Android.Widget;

namespace Android.App {
	public partial class Dialog : Java.Lang.Object, IDialogInterface {
		static readonly List<Dialog> showing = new List<Dialog>();
		LinearLayout window;
		TextView titleView;
		View contentView;
		string title;
		IDialogInterfaceOnCancelListener cancelListener;
		IDialogInterfaceOnDismissListener dismissListener;

		public Dialog(Context context) {
			Context = context;
		}

		/// <summary>
		/// The theme is ignored here; Android styles the dialog with it.
		/// </summary>
		public Dialog(Context context, int theme) : this(context) {
		}

		public Context Context { get; private set; }

		public bool IsShowing { get; private set; }

		internal bool IsCancelable { get; private set; } = true;

		public event EventHandler CancelEvent;
		public event EventHandler DismissEvent;

		internal static Dialog Top {
			get { return showing.Count == 0 ? null : showing[showing.Count - 1]; }
		}

		public void SetCancelable(bool flag) {
			IsCancelable = flag;
		}

		public virtual void SetTitle(string text) {
			title = text;
			if (titleView != null) {
				titleView.Text = text ?? "";
				titleView.Visibility = string.IsNullOrEmpty(text) ? ViewStates.Gone : ViewStates.Visible;
			}
		}

		public void SetTitle(int titleId) {
			SetTitle(Context.GetString(titleId));
		}

		/// <summary>
		/// The view is read only when the window is first built (first Show or FindViewById);
		/// Android puts it in the window at once.
		/// </summary>
		public void SetContentView(View view) {
			contentView = view;
		}

		public void SetContentView(int layoutResID) {
			SetContentView(LayoutInflater.From(Context).Inflate(layoutResID, null));
		}

		public View FindViewById(int id) {
			EnsureWindow();
			return window.FindViewById(id);
		}

		public T FindViewById<T>(int id) where T : View {
			return FindViewById(id) as T;
		}

		public void SetOnCancelListener(IDialogInterfaceOnCancelListener listener) {
			cancelListener = listener;
		}

		public void SetOnDismissListener(IDialogInterfaceOnDismissListener listener) {
			dismissListener = listener;
		}

		void EnsureWindow() {
			if (window != null)
				return;
			window = new LinearLayout(Context);
			titleView = new TextView(Context);
			SetTitle(title);
			window.AddView(titleView);
			BuildContent(window);
		}

		// The window's body under the title; AlertDialog lays out its message, view and buttons here.
		internal virtual void BuildContent(ViewGroup window) {
			if (contentView != null)
				window.AddView(contentView);
		}

		protected virtual void OnCreate(Android.OS.Bundle savedInstanceState) {
		}

		protected virtual void OnStart() {
		}

		protected virtual void OnStop() {
		}

		public virtual void Show() {
			if (IsShowing)
				return;
			bool first = window == null;
			EnsureWindow();
			if (first)
				OnCreate(null);
			IsShowing = true;
			showing.Add(this);
			Phone.Windows.Add(window);
			OnStart();
		}

		/// <summary>
		/// Listeners run synchronously here; Android posts them to the dialog's handler.
		/// </summary>
		public virtual void Dismiss() {
			if (!IsShowing)
				return;
			IsShowing = false;
			showing.Remove(this);
			Phone.Windows.Remove(window);
			OnStop();
			DismissEvent?.Invoke(this, EventArgs.Empty);
			dismissListener?.OnDismiss(this);
		}

		public virtual void Cancel() {
			if (!IsShowing)
				return;
			CancelEvent?.Invoke(this, EventArgs.Empty);
			cancelListener?.OnCancel(this);
			Dismiss();
		}

		internal static void DismissAllOf(Activity activity) {
			foreach (var d in showing.Where(d => d.Context == activity).ToList())
				d.Dismiss();
		}
	}
}
