// Stand-in for Android's android.view.ViewGroup: a view holding an ordered list of child views.
using System;
using System.Collections.Generic;
using System.Text;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Views {
	public partial class ViewGroup : View, IViewParent {
		public partial class LayoutParams : Java.Lang.Object {
			public const int MatchParent = -1;
			public const int WrapContent = -2;

			public LayoutParams (int width, int height) {
				Width = width;
				Height = height;
			}

			public int Width { get; set; }
			public int Height { get; set; }
		}

		readonly List<View> children = new List<View> ();

		public ViewGroup (Context context) : base (context) {
		}

		public ViewGroup (Context context, IAttributeSet attrs) : base (context, attrs) {
		}

		public ViewGroup (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle) {
		}

		protected ViewGroup (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {
		}

		public virtual int ChildCount {
			get { return children.Count; }
		}

		public virtual View GetChildAt (int index) {
			return (index >= 0 && index < children.Count) ? children [index] : null;
		}

		public virtual void AddView (View child) {
			AddView (child, -1);
		}

		public virtual void AddView (View child, int index) {
			if (child.Parent != null)
				throw new InvalidOperationException ("The specified child already has a parent. You must call removeView() on the child's parent first.");
			// Any index outside 0..ChildCount appends the child here; Android takes only -1 for
			// that and throws on other out-of-range indexes.
			if (index < 0 || index > children.Count)
				children.Add (child);
			else
				children.Insert (index, child);
			child.Parent = this;
		}

		public virtual void RemoveView (View child) {
			if (children.Remove (child))
				child.Parent = null;
		}

		public virtual void RemoveAllViews () {
			foreach (var child in children)
				child.Parent = null;
			children.Clear ();
		}

		internal override View FindViewTraversal (int id) {
			if (base.FindViewTraversal (id) != null)
				return this;
			for (int i = 0; i < ChildCount; i++) {
				var found = GetChildAt (i).FindViewTraversal (id);
				if (found != null)
					return found;
			}
			return null;
		}

		internal override void DumpChildren (StringBuilder sb, string indent) {
			for (int i = 0; i < ChildCount; i++)
				GetChildAt (i).Dump (sb, indent);
		}

		public virtual bool OnInterceptTouchEvent (MotionEvent ev) {
			return false;
		}
	}
}
