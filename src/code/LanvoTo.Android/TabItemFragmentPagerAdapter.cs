/*
 * Pages a ViewPager and its PagerSlidingTabStrip from a fixed array of TabItems, of which only the
 * visible ones become pages, in array order. Each tab's PropertyChanged reaches
 * Tab_PropertyChanged. A Visible change rebuilds the visible list, renumbers Position and notifies
 * the pager, which asks GetItemPosition whether to keep each live fragment. Other changes of a
 * visible tab just refresh the pager.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.Content;
using Android.Support.V4.App;
using Android.Views;
using PagerSlidingTabStrip;

namespace com.lanvoto.app
{
    /// <summary>
    /// Pages for the visible ones of a set of tab items: each page is a new fragment of its tab's type,
    /// titled with the tab's title. Tabs that change (visibility, title, progress) update the pager and its tab strip.
    /// </summary>
    public class TabItemFragmentPagerAdapter
        : FragmentStatePagerAdapter, ITabProvider
    {
        private readonly Context _context;
        private readonly TabItem[] _tabs;
        private List<TabItem> _visibleTabs;
        /// <summary>
        /// The visible list that the current pages were laid out from, which GetItemPosition
        /// compares against.
        /// </summary>
        private List<TabItem> _pagedTabs;

        public TabItemFragmentPagerAdapter(Context context, FragmentManager fragmentManager, params TabItem[] tabs)
            : base(fragmentManager)
        {
            _context = context;
            _tabs = tabs;
            UpdateVisibleTabs();
            _pagedTabs = _visibleTabs;
            foreach (var tab in _tabs)
            {
                // Hidden tabs are watched too, so one that turns visible is noticed.
                tab.PropertyChanged += Tab_PropertyChanged;
            }
        }

        public override int Count
        {
            get { return _visibleTabs.Count; }
        }

        public override Fragment GetItem(int position)
        {
            return Fragment.Instantiate(_context, _visibleTabs[position].FragmentType);
        }

        public override int GetItemPosition(Java.Lang.Object @object)
        {
            // a fragment stays while its tab keeps its page; a moved or hidden tab's fragment goes
            var type = Java.Lang.Class.FromType(@object.GetType()).Name;
            // Fragments are matched to tabs only by Java class name, and the first tab with that
            // FragmentType wins. Example: with A, B and C visible and B then hidden, A is at 0
            // before and after, so it is kept; C moves from 2 to 1, so it is recreated; B is
            // dropped.
            var position = _visibleTabs.FindIndex(t => t.FragmentType == type);
            return position >= 0 && position == _pagedTabs.FindIndex(t => t.FragmentType == type) ? PositionUnchanged : PositionNone;
        }

        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            return new Java.Lang.String(_visibleTabs[position].Title);
        }

        public void RequestTabUpdate(int position)
        {
            // Out-of-range positions are ignored; otherwise the whole pager refreshes, not just
            // that tab.
            if (position >= 0 && position < _visibleTabs.Count)
            {
                NotifyDataSetChanged();
            }
        }

        public View GetTab(PagerSlidingTabStrip.PagerSlidingTabStrip owner, ViewGroup root, int position, View recycled = null)
        {
            return _visibleTabs[position].GetTab(owner, root, position, recycled);
        }

        public bool UpdateTab(View view, PagerSlidingTabStrip.PagerSlidingTabStrip owner, int position, string hint = null)
        {
            return _visibleTabs[position].UpdateTab(view, owner, position, hint);
        }

        public bool UpdateTabStyle(View view, PagerSlidingTabStrip.PagerSlidingTabStrip owner, int position)
        {
            return _visibleTabs[position].UpdateTabStyle(view, owner, position);
        }

        private void UpdateVisibleTabs()
        {
            _visibleTabs = _tabs.Where(t => t.Visible).ToList();
            for (int i = 0; i < _visibleTabs.Count; i++)
            {
                _visibleTabs[i].Position = i;
            }
        }

        private void Tab_PropertyChanged(object sender, TabItemPropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Visible")
            {
                UpdateVisibleTabs();
                NotifyDataSetChanged();
                // Set only after NotifyDataSetChanged, because the pager calls GetItemPosition
                // during the notification, and it needs the old list to tell kept pages from moved
                // ones.
                _pagedTabs = _visibleTabs;
            }
            else if (((TabItem)sender).Visible)
            {
                RequestTabUpdate(e.Position);
            }
        }
    }
}
