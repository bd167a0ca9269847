// Stand-in for Android's android.view.View: an in-memory view with id, tag, visibility, events and a text dump for the console.
using System;
using System.Text;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;

namespace Android.Views {
	public enum ViewStates {
		Visible = 0,
		Invisible = 4,
		Gone = 8
	}

	public enum FocusSearchDirection {
		Left = 17,
		Up = 33,
		Right = 66,
		Down = 130
	}

	public partial interface IViewParent {
	}

	public partial class View : Java.Lang.Object {
		public interface IOnClickListener {
			void OnClick (View v);
		}

		public interface IOnTouchListener {
			bool OnTouch (View v, MotionEvent e);
		}

		public class LongClickEventArgs : EventArgs {
			public LongClickEventArgs (bool handled) { Handled = handled; }
			public bool Handled { get; set; }
		}

		public class TouchEventArgs : EventArgs {
			public TouchEventArgs (bool handled, MotionEvent e) { Handled = handled; Event = e; }
			public bool Handled { get; set; }
			public MotionEvent Event { get; private set; }
		}

		Context context;
		ViewStates visibility = ViewStates.Visible;
		bool enabled = true;
		IOnClickListener clickListener;
		IOnTouchListener touchListener;
		ViewGroup.LayoutParams layoutParameters;

		public View (Context context) {
			this.context = context;
			Id = -1;
		}

		public View (Context context, IAttributeSet attrs) : this (context) {
			ApplyAttributes (attrs);
		}

		public View (Context context, IAttributeSet attrs, int defStyle) : this (context, attrs) {
		}

		protected View (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {
			Id = -1;
		}

		void ApplyAttributes (IAttributeSet attrs) {
			var xattrs = attrs as XmlAttributeSet;
			if (xattrs == null)
				return;
			if (context == null)
				context = xattrs.Context;
			string value = xattrs.GetAttributeValue (XmlAttributeSet.AndroidNamespace, "id");
			if (value != null)
				Id = XmlAttributeSet.ParseId (value);
			value = xattrs.GetAttributeValue (XmlAttributeSet.AndroidNamespace, "tag");
			if (value != null)
				Tag = new Java.Lang.String (ResourceTable.ResolveText (context, value));
			value = xattrs.GetAttributeValue (XmlAttributeSet.AndroidNamespace, "visibility");
			if (value != null)
				visibility = XmlAttributeSet.ParseVisibility (value);
			enabled = xattrs.GetAttributeBooleanValue (XmlAttributeSet.AndroidNamespace, "enabled", true);
		}

		public Context Context {
			get { return context; }
		}

		public virtual int Id { get; set; }

		public virtual Java.Lang.Object Tag { get; set; }

		public virtual ViewStates Visibility {
			get { return visibility; }
			set { visibility = value; }
		}

		public virtual bool Enabled {
			get { return enabled; }
			set { enabled = value; }
		}

		public virtual bool Selected { get; set; }

		public IViewParent Parent { get; internal set; }

		public View RootView {
			get {
				View view = this;
				while (view.Parent is View)
					view = (View)view.Parent;
				return view;
			}
		}

		public virtual ViewGroup.LayoutParams LayoutParameters {
			get { return layoutParameters; }
			set { layoutParameters = value; }
		}

		public bool HasFocus {
			// Only the view itself counts here; Android's HasFocus is also true when a descendant
			// holds focus.
			get { return IsFocused; }
		}

		public bool IsFocused {
			get { return focused == this; }
		}

		static View focused;

		public View FindFocus () {
			for (View view = focused; view != null; view = view.Parent as View) {
				if (view == this)
					return focused;
			}
			return null;
		}

		public bool RequestFocus () {
			// Any visible, enabled view takes focus here; Android also requires the view to be
			// focusable, so plain views refuse.
			if (visibility != ViewStates.Visible || !enabled)
				return false;
			focused = this;
			return true;
		}

		public Android.OS.IBinder WindowToken {
			// A token is always returned, created on the root view when needed; Android returns
			// null for a view that is not attached to a window.
			get { return RootView.windowToken ?? (RootView.windowToken = new WindowTokenBinder ()); }
		}

		WindowTokenBinder windowToken;

		class WindowTokenBinder : Java.Lang.Object, Android.OS.IBinder {
		}

		public virtual View FindViewById (int id) {
			return FindViewTraversal (id);
		}

		public T FindViewById<T> (int id) where T : View {
			return (T)FindViewById (id);
		}

		internal virtual View FindViewTraversal (int id) {
			return (id == Id && id != -1) ? this : null;
		}

		public bool Post (Action action) {
			Android.Host.Phone.Post (action);
			return true;
		}

		public virtual void Invalidate () {
		}

		public virtual void RequestLayout () {
		}

		public virtual void RefreshDrawableState () {
		}

		protected virtual void OnFinishInflate () {
		}

		internal void FinishInflate () {
			OnFinishInflate ();
		}

		protected virtual void DispatchDraw (Canvas canvas) {
		}

		// Click and touch

		public event EventHandler Click;
		public event EventHandler<LongClickEventArgs> LongClick;
		public event EventHandler<TouchEventArgs> Touch;

		public bool Clickable { get; set; }

		public void SetOnClickListener (IOnClickListener listener) {
			clickListener = listener;
		}

		public void SetOnTouchListener (IOnTouchListener listener) {
			touchListener = listener;
		}

		internal bool HasClickHandler {
			get { return Click != null || clickListener != null; }
		}

		// A tap (on the UI thread): raises Click and the click listener.
		public virtual bool PerformClick () {
			if (!Android.Host.Phone.IsUiThread) {
				bool result = false;
				Android.Host.Phone.Invoke (() => result = PerformClick ());
				return result;
			}
			// Disabled views ignore the click here; Android's performClick calls the listener
			// whatever the enabled state.
			if (!enabled)
				return false;
			bool handled = false;
			if (clickListener != null) {
				clickListener.OnClick (this);
				handled = true;
			}
			var handler = Click;
			if (handler != null) {
				handler (this, EventArgs.Empty);
				handled = true;
			}
			return handled;
		}

		public virtual bool PerformLongClick () {
			if (!Android.Host.Phone.IsUiThread) {
				bool result = false;
				Android.Host.Phone.Invoke (() => result = PerformLongClick ());
				return result;
			}
			if (!enabled)
				return false;
			var handler = LongClick;
			if (handler != null) {
				var args = new LongClickEventArgs (true);
				handler (this, args);
				if (args.Handled)
					return true;
			}
			return ShowContextMenu ();
		}

		public interface IOnCreateContextMenuListener {
			void OnCreateContextMenu (IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo);
		}

		IOnCreateContextMenuListener createContextMenuListener;

		public void SetOnCreateContextMenuListener (IOnCreateContextMenuListener listener) {
			createContextMenuListener = listener;
		}

		public bool ShowContextMenu () {
			var menu = new ContextMenu (this);
			for (View view = this; view != null; view = view.Parent as View) {
				if (view.createContextMenuListener != null) {
					menu.AddCreator (view.createContextMenuListener);
					view.createContextMenuListener.OnCreateContextMenu (menu, this, null);
				}
			}
			if (menu.Size () == 0)
				return false;
			menu.Show ();
			return true;
		}

		public virtual bool DispatchTouchEvent (MotionEvent e) {
			if (touchListener != null && enabled && touchListener.OnTouch (this, e))
				return true;
			var handler = Touch;
			if (handler != null && enabled) {
				var args = new TouchEventArgs (true, e);
				handler (this, args);
				if (args.Handled)
					return true;
			}
			return OnTouchEvent (e);
		}

		public virtual bool OnTouchEvent (MotionEvent e) {
			// A disabled view returns false here, while Android's disabled clickable view still
			// consumes the touch.
			if (!enabled)
				return false;
			if (e.Action == MotionEventActions.Up && HasClickHandler)
				return PerformClick ();
			return HasClickHandler;
		}

		// Console dump

		public virtual void Dump (StringBuilder sb, string indent) {
			if (visibility != ViewStates.Visible)
				return;
			sb.Append (indent).Append (DumpLine ()).Append ('\n');
			DumpChildren (sb, indent + "  ");
		}

		internal string DumpLine () {
			var line = new StringBuilder ();
			string name = Id > 0 ? ResourceTable.GetEntryName (Id) : null;
			line.Append (name ?? (Id > 0 ? Id.ToString (System.Globalization.CultureInfo.InvariantCulture) : "-")).Append (' ').Append (GetType ().Name);
			string text = DumpText ();
			if (text != null)
				line.Append (' ').Append (text);
			if (!enabled)
				line.Append (" [disabled]");
			if (this is Android.Widget.ICheckable)
				line.Append (((Android.Widget.ICheckable)this).Checked ? " [checked]" : " [unchecked]");
			string flags = DumpFlags ();
			if (flags != null)
				line.Append (' ').Append (flags);
			return line.ToString ();
		}

		internal virtual string DumpText () {
			return null;
		}

		internal virtual string DumpFlags () {
			return null;
		}

		internal virtual void DumpChildren (StringBuilder sb, string indent) {
		}

		internal static string Quote (string text) {
			return "\"" + text.Replace ("\r", "").Replace ("\n", "\\n") + "\"";
		}
	}
}
