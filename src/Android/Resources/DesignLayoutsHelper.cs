/*
 * Caches views found under a root view, keyed by resource id, so subclasses can look each one up
 * once and release them all together. Subclasses fill typed fields through RetrieveAndMap inside
 * RetrieveAndMapAll. AllViews runs that pass and returns a snapshot of the map, and Dispose
 * disposes every mapped view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Views;

namespace com.lanvoto.app.Resources
{
	public abstract class LayoutHelperBase : IDisposable
	{
		private Dictionary<int, View> Views;
		
		protected readonly View Root;
	
		protected abstract void RetrieveAndMapAll ();
	
		/// <summary>
		/// True only for helpers built through the parameterless constructor, which leaves Root
		/// unset; such a helper throws from AllViews and RetrieveAndMap.
		/// </summary>
		public bool IsInvalid
		{
			get
			{
				return (this.Root == null);
			}
		}
		
		public IEnumerable<View> AllViews
		{
			get
			{
				CheckIsValid ();
				RetrieveAndMapAll ();
	
				return this.Views.Values.ToArray();
			}
		}
	
		protected void CheckIsValid ()
		{
			if (this.IsInvalid)
			    throw new System.InvalidOperationException ("Attempted to access an invalid layout helper");
	    }
		protected LayoutHelperBase ()
		{
			this.Views = new Dictionary<int, View> ();
		}
		
		public LayoutHelperBase (View root)
		{
			root.ThrowIfNull ("root", null);
			
			this.Views = new Dictionary<int, View> ();
			this.Root = root;
		}
		
		protected void RetrieveAndMap<TView> (ref TView field, int resId) where TView : View
		{
			// A field that is already filled is left as is, so repeated calls search the root only
			// once per field.
			if (field != null)
			    return;
			
			CheckIsValid ();
			
			this.Root.FindViewById (out field, resId);
			
			if (field != null)
				this.MapView (resId, field);
		}
		
		protected void MapView (int resId, View view)
		{
			if (view == null)
				return;
			
			View previousView;
			
			// Mapping an id that is already mapped disposes the old view first; dispose errors are
			// swallowed so the new view is still stored.
			if (Views.TryGetValue (resId, out previousView)) {
				try {
					previousView.Dispose ();
				} catch (System.Exception) {
				}
			}
			
			Views [resId] = view;
		}
		
		protected void UnmapView (int resId, bool dispose = true)
		{
			View view;
			
			if (Views.TryGetValue (resId, out view)) {
				if (dispose) {
					try {
						view.Dispose ();
					} catch (System.Exception) {
					}
				}
				
				Views.Remove (resId);
			}
		}
		
		public void Dispose ()
		{
			foreach (var view in this.Views.Values) {
				try {
					view.Dispose ();
				} catch (System.Exception) {
				}
			}
			
			this.Views.Clear ();
		}
	}
}
