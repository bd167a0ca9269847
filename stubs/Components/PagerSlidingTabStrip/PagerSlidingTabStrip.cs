// Stand-in for the PagerSlidingTabStrip component's view: a row of tabs, one per page of a ViewPager; a tap on a tab shows its page.
using System;
using Android.Content;
using Android.Graphics;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace PagerSlidingTabStrip {
	public class PagerSlidingTabStrip : HorizontalScrollView {
		readonly LinearLayout tabsContainer;
		ViewPager pager;
		ITabProvider provider;
		TextTabProvider textTabs;

		public PagerSlidingTabStrip (Context context, IAttributeSet attrs) : base (context, attrs) {
			tabsContainer = new LinearLayout (context);
			AddView (tabsContainer);
			TextSize = 12 * context.Resources.DisplayMetrics.Density;
			Typeface = Typeface.Default;
			TypefaceStyle = TypefaceStyle.Bold;
			TextColor = new Color (0x66, 0x66, 0x66, 0xFF);
		}

		public event EventHandler<ViewPager.PageSelectedEventArgs> PageSelected;

		public float TextSize { get; set; }
		public Typeface Typeface { get; set; }
		public TypefaceStyle TypefaceStyle { get; set; }
		public Color TextColor { get; set; }

		public void SetViewPager (ViewPager pager) {
			SetViewPager (pager, null);
		}

		public void SetViewPager (ViewPager pager, CustomTabProviderFactory factory) {
			if (pager.Adapter == null)
				throw new InvalidOperationException ("ViewPager does not have adapter instance.");
			this.pager = pager;
			var adapter = pager.Adapter;
			provider = factory != null ? factory.GetTabProvider (Context, adapter) : adapter as ITabProvider;
			textTabs = new TextTabProvider (Context, adapter, Resource.Layout.pagerslidingtabstrip_texttab);
			pager.PageSelected += Pager_PageSelected;
			adapter.RegisterDataSetObserver (new AdapterObserver (this));
			NotifyDataSetChanged ();
		}

		public void SetCurrentItem (int item, bool smoothScroll) {
			pager.SetCurrentItem (item, smoothScroll);
		}

		// Makes the tabs anew from the adapter's pages and titles.
		public void NotifyDataSetChanged () {
			tabsContainer.RemoveAllViews ();
			int count = pager.Adapter.Count;
			for (int i = 0; i < count; i++) {
				// A tab that the provider does not make is a text tab.
				View tab = provider != null ? provider.GetTab (this, tabsContainer, i) : null;
				var tabProvider = tab != null ? provider : textTabs;
				if (tab == null)
					tab = textTabs.GetTab (this, tabsContainer, i);
				int position = i;
				tab.Clickable = true;
				tab.Click += (sender, e) => pager.SetCurrentItem (position, true);
				tabProvider.UpdateTab (tab, this, i);
				tabProvider.UpdateTabStyle (tab, this, i);
				tabsContainer.AddView (tab);
			}
			UpdateSelection ();
		}

		void UpdateSelection () {
			for (int i = 0; i < tabsContainer.ChildCount; i++)
				tabsContainer.GetChildAt (i).Selected = i == pager.CurrentItem;
		}

		/// <summary>
		/// Only the tabs' selected state changes here; the real strip also moves its indicator and
		/// scrolls the selected tab into view.
		/// </summary>
		void Pager_PageSelected (object sender, ViewPager.PageSelectedEventArgs e) {
			UpdateSelection ();
			var handler = PageSelected;
			if (handler != null)
				handler (this, e);
		}

		class AdapterObserver : Android.Database.DataSetObserver {
			readonly PagerSlidingTabStrip strip;

			public AdapterObserver (PagerSlidingTabStrip strip) {
				this.strip = strip;
			}

			public override void OnChanged () {
				strip.NotifyDataSetChanged ();
			}
		}
	}
}
