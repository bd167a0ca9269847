/*
 * Wraps a root LinearLayout holding two LegacyBar views, a PagerSlidingTabStrip and a ViewPagerEx,
 * and returns each through a property. A property calls RetrieveAndMap for its view only while the
 * field is null. RetrieveAndMapAll maps all four in one pass, and Invalid is a shared instance
 * with no root view.
 */
namespace com.lanvoto.app.Resources {
    
    
    public class SearchLayout : LayoutHelperBase {
        
        /// <summary>
        /// The fields are typed with classes from outside the Android framework. Each field's type,
        /// its property type and both RetrieveAndMap type arguments for it must agree.
        /// </summary>
        private LegacyBar.Library.Bar.LegacyBar _actionbar;
        
        private PagerSlidingTabStrip.PagerSlidingTabStrip _tabs;
        
        private com.lanvoto.app.Views.ViewPagerEx _TabViewPager;
        
        /// <summary>
        /// This is a second LegacyBar field, distinguished from _actionbar only by its own id,
        /// bottomactionbar.
        /// </summary>
        private LegacyBar.Library.Bar.LegacyBar _bottomactionbar;
        
        private SearchLayout() {
        }
        
        public SearchLayout(Android.Views.View root) : 
                base(root) {
        }
        
        public Android.Widget.LinearLayout LayoutRoot {
            get {
                return ((Android.Widget.LinearLayout)(this.Root));
            }
        }
        
        public LegacyBar.Library.Bar.LegacyBar actionbar {
            get {
                if ((this._actionbar == null)) {
                    this.RetrieveAndMap<LegacyBar.Library.Bar.LegacyBar>(ref this._actionbar, global::com.lanvoto.app.Resource.Id.actionbar);
                }
                return this._actionbar;
            }
        }
        
        public PagerSlidingTabStrip.PagerSlidingTabStrip tabs {
            get {
                if ((this._tabs == null)) {
                    this.RetrieveAndMap<PagerSlidingTabStrip.PagerSlidingTabStrip>(ref this._tabs, global::com.lanvoto.app.Resource.Id.tabs);
                }
                return this._tabs;
            }
        }
        
        /// <summary>
        /// Returned as the app's own ViewPagerEx, not the base pager type, so its added members are
        /// reachable without a cast.
        /// </summary>
        public com.lanvoto.app.Views.ViewPagerEx TabViewPager {
            get {
                if ((this._TabViewPager == null)) {
                    this.RetrieveAndMap<com.lanvoto.app.Views.ViewPagerEx>(ref this._TabViewPager, global::com.lanvoto.app.Resource.Id.TabViewPager);
                }
                return this._TabViewPager;
            }
        }
        
        public LegacyBar.Library.Bar.LegacyBar bottomactionbar {
            get {
                if ((this._bottomactionbar == null)) {
                    this.RetrieveAndMap<LegacyBar.Library.Bar.LegacyBar>(ref this._bottomactionbar, global::com.lanvoto.app.Resource.Id.bottomactionbar);
                }
                return this._bottomactionbar;
            }
        }
        
        /// <summary>
        /// Maps the four views in declaration order and skips the null checks, so views already
        /// mapped through their properties go through RetrieveAndMap again.
        /// </summary>
        protected override void RetrieveAndMapAll() {
            this.RetrieveAndMap<LegacyBar.Library.Bar.LegacyBar>(ref this._actionbar, global::com.lanvoto.app.Resource.Id.actionbar);
            this.RetrieveAndMap<PagerSlidingTabStrip.PagerSlidingTabStrip>(ref this._tabs, global::com.lanvoto.app.Resource.Id.tabs);
            this.RetrieveAndMap<com.lanvoto.app.Views.ViewPagerEx>(ref this._TabViewPager, global::com.lanvoto.app.Resource.Id.TabViewPager);
            this.RetrieveAndMap<LegacyBar.Library.Bar.LegacyBar>(ref this._bottomactionbar, global::com.lanvoto.app.Resource.Id.bottomactionbar);
        }
        
        /// <summary>
        /// A shared static instance built through the private constructor, so it has no root view.
        /// </summary>
        public static readonly SearchLayout Invalid = new SearchLayout();
    }
}
