/*
 * Gives typed access to the four views of a LinearLayout-rooted screen: two LegacyBar instances, a
 * PagerSlidingTabStrip and a support-library ViewPager. Each getter looks its view up by resource
 * id the first time it is read and then returns the cached field, and RetrieveAndMapAll looks them
 * all up at once.
 */
namespace com.lanvoto.app.Resources {
    public class HomeLayout : LayoutHelperBase {
        private HomeLayout() {
        }
        
        public HomeLayout(Android.Views.View root) : base(root) {
        }
        
        public Android.Widget.LinearLayout LayoutRoot {
            get {
                return (Android.Widget.LinearLayout)Root;
            }
        }
        
        LegacyBar.Library.Bar.LegacyBar _actionbar;
        
        public LegacyBar.Library.Bar.LegacyBar actionbar {
            get {
                if ((_actionbar == null)) {
                    RetrieveAndMap(ref _actionbar, Resource.Id.actionbar);
                }
                return _actionbar;
            }
        }
        
        PagerSlidingTabStrip.PagerSlidingTabStrip _tabs;
        
        /// <summary>
        /// The tab strip and the ViewPager have separate fields and are resolved independently, so
        /// reading tabs does not resolve TabViewPager.
        /// </summary>
        public PagerSlidingTabStrip.PagerSlidingTabStrip tabs {
            get {
                if ((_tabs == null)) {
                    RetrieveAndMap(ref _tabs, Resource.Id.tabs);
                }
                return _tabs;
            }
        }
        
        Android.Support.V4.View.ViewPager _TabViewPager;
        
        public Android.Support.V4.View.ViewPager TabViewPager {
            get {
                if ((_TabViewPager == null)) {
                    RetrieveAndMap(ref _TabViewPager, Resource.Id.TabViewPager);
                }
                return _TabViewPager;
            }
        }
        
        LegacyBar.Library.Bar.LegacyBar _bottomactionbar;
        
        public LegacyBar.Library.Bar.LegacyBar bottomactionbar {
            get {
                if ((_bottomactionbar == null)) {
                    RetrieveAndMap(ref _bottomactionbar, Resource.Id.bottomactionbar);
                }
                return _bottomactionbar;
            }
        }
        
        /// <summary>
        /// Shared instance with no root view.
        /// </summary>
        public static readonly HomeLayout Invalid = new HomeLayout();
        
        /// <summary>
        /// Resolves the four views in declaration order, from actionbar through bottomactionbar,
        /// without checking which ones the getters have already cached.
        /// </summary>
        protected override void RetrieveAndMapAll() {
            RetrieveAndMap(ref _actionbar, Resource.Id.actionbar);
            RetrieveAndMap(ref _tabs, Resource.Id.tabs);
            RetrieveAndMap(ref _TabViewPager, Resource.Id.TabViewPager);
            RetrieveAndMap(ref _bottomactionbar, Resource.Id.bottomactionbar);
        }
    }
}
