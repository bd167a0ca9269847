// Stand-in for the PagerSlidingTabStrip component's tab providers: what makes and fills the view of each tab.
using System;
using Android.Content;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;

namespace PagerSlidingTabStrip {
	// Implemented by a pager adapter that makes its own tab views; a tab for which GetTab returns null is a text tab showing the page title.
	public interface ITabProvider {
		View GetTab (PagerSlidingTabStrip owner, ViewGroup root, int position, View recycled = null);
		bool UpdateTab (View view, PagerSlidingTabStrip owner, int position, string hint = null);
		bool UpdateTabStyle (View view, PagerSlidingTabStrip owner, int position);
	}

	// Tabs that show the adapter's page title in a text view inflated from a layout.
	public class TextTabProvider : ITabProvider {
		readonly Context context;
		readonly PagerAdapter adapter;
		readonly int layoutResId;

		public TextTabProvider (Context context, PagerAdapter adapter, int layoutResId) {
			this.context = context;
			this.adapter = adapter;
			this.layoutResId = layoutResId;
		}

		public View GetTab (PagerSlidingTabStrip owner, ViewGroup root, int position, View recycled = null) {
			if (recycled != null)
				return recycled;
			return LayoutInflater.From (context).Inflate (layoutResId, root, false);
		}

		public bool UpdateTab (View view, PagerSlidingTabStrip owner, int position, string hint = null) {
			var text = FindTextView (view);
			if (text == null)
				return false;
			text.Text = adapter.GetPageTitle (position);
			return true;
		}

		public bool UpdateTabStyle (View view, PagerSlidingTabStrip owner, int position) {
			var text = FindTextView (view);
			if (text == null)
				return false;
			text.SetTextSize (Android.Util.ComplexUnitType.Px, owner.TextSize);
			text.SetTypeface (owner.Typeface, owner.TypefaceStyle);
			text.SetTextColor (owner.TextColor);
			return true;
		}

		static TextView FindTextView (View view) {
			var text = view as TextView;
			var group = view as ViewGroup;
			for (int i = 0; text == null && group != null && i < group.ChildCount; i++)
				text = FindTextView (group.GetChildAt (i));
			return text;
		}
	}

	// Chooses the tab provider for an adapter: the custom one when the adapter makes its own tabs, else the text one, else the icon one.
	public class CustomTabProviderFactory {
		readonly Func<Context, PagerAdapter, ITabProvider> customTabProvider;
		readonly Func<Context, PagerAdapter, ITabProvider> textTabProvider;
		readonly Func<Context, PagerAdapter, ITabProvider> iconTabProvider;

		public CustomTabProviderFactory (Func<Context, PagerAdapter, ITabProvider> customTabProvider, Func<Context, PagerAdapter, ITabProvider> textTabProvider, Func<Context, PagerAdapter, ITabProvider> iconTabProvider) {
			this.customTabProvider = customTabProvider;
			this.textTabProvider = textTabProvider;
			this.iconTabProvider = iconTabProvider;
		}

		internal ITabProvider GetTabProvider (Context context, PagerAdapter adapter) {
			if (customTabProvider != null && adapter is ITabProvider)
				return customTabProvider (context, adapter);
			if (textTabProvider != null)
				return textTabProvider (context, adapter);
			if (iconTabProvider != null)
				return iconTabProvider (context, adapter);
			return null;
		}
	}
}
