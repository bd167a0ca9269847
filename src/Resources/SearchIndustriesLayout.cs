/*
 * Wraps a root LinearLayout holding two Buttons and a ListView. Each view has a null-checked
 * property that calls RetrieveAndMap with its app Resource.Id the first time it is read, then
 * returns the cached field. RetrieveAndMapAll maps all three at once, and Invalid is a shared
 * instance built without a root.
 */
namespace com.lanvoto.app.Resources {
    
    
    public class SearchIndustriesLayout : LayoutHelperBase {
        
        private Android.Widget.Button _search_btnAllIndustries;
        
        private Android.Widget.Button _search_btnNoIndustries;
        
        private Android.Widget.ListView _search_lstIndustries;
        
        private SearchIndustriesLayout() {
        }
        
        public SearchIndustriesLayout(Android.Views.View root) : 
                base(root) {
        }
        
        /// <summary>
        /// This is an explicit cast, so a root of another view type throws InvalidCastException.
        /// </summary>
        public Android.Widget.LinearLayout LayoutRoot {
            get {
                return ((Android.Widget.LinearLayout)(this.Root));
            }
        }
        
        /// <summary>
        /// The two buttons have separate fields and ids, so reading one does not map the other.
        /// </summary>
        public Android.Widget.Button search_btnAllIndustries {
            get {
                if ((this._search_btnAllIndustries == null)) {
                    this.RetrieveAndMap<Android.Widget.Button>(ref this._search_btnAllIndustries, global::com.lanvoto.app.Resource.Id.search_btnAllIndustries);
                }
                return this._search_btnAllIndustries;
            }
        }
        
        public Android.Widget.Button search_btnNoIndustries {
            get {
                if ((this._search_btnNoIndustries == null)) {
                    this.RetrieveAndMap<Android.Widget.Button>(ref this._search_btnNoIndustries, global::com.lanvoto.app.Resource.Id.search_btnNoIndustries);
                }
                return this._search_btnNoIndustries;
            }
        }
        
        /// <summary>
        /// Returned as ListView. This class only finds the view; any adapter or item handling is
        /// left to the caller.
        /// </summary>
        public Android.Widget.ListView search_lstIndustries {
            get {
                if ((this._search_lstIndustries == null)) {
                    this.RetrieveAndMap<Android.Widget.ListView>(ref this._search_lstIndustries, global::com.lanvoto.app.Resource.Id.search_lstIndustries);
                }
                return this._search_lstIndustries;
            }
        }
        
        /// <summary>
        /// Maps all three fields in declaration order, without the null checks the properties use.
        /// </summary>
        protected override void RetrieveAndMapAll() {
            this.RetrieveAndMap<Android.Widget.Button>(ref this._search_btnAllIndustries, global::com.lanvoto.app.Resource.Id.search_btnAllIndustries);
            this.RetrieveAndMap<Android.Widget.Button>(ref this._search_btnNoIndustries, global::com.lanvoto.app.Resource.Id.search_btnNoIndustries);
            this.RetrieveAndMap<Android.Widget.ListView>(ref this._search_lstIndustries, global::com.lanvoto.app.Resource.Id.search_lstIndustries);
        }
        
        /// <summary>
        /// A single static instance made through the private constructor, with no root view.
        /// </summary>
        public static readonly SearchIndustriesLayout Invalid = new SearchIndustriesLayout();
    }
}
