/*
 * Wraps a root LinearLayout and exposes a ListView and a TextView. Each is mapped lazily through
 * RetrieveAndMap from platform resource ids on first read, or eagerly through RetrieveAndMapAll.
 */
namespace com.lanvoto.app.Resources {
    
    
    public class SavedSearchesLayout : LayoutHelperBase {
        
        private Android.Widget.ListView _android_list;
        
        private Android.Widget.TextView _android_empty;
        
        private SavedSearchesLayout() {
        }
        
        public SavedSearchesLayout(Android.Views.View root) : 
                base(root) {
        }
        
        public Android.Widget.LinearLayout LayoutRoot {
            get {
                return ((Android.Widget.LinearLayout)(this.Root));
            }
        }
        
        public Android.Widget.ListView android_list {
            get {
                if ((this._android_list == null)) {
                    // Uses the platform's Android.Resource.Id.List rather than the app's
                    // Resource.Id. The layout must therefore declare this view as
                    // @android:id/list.
                    this.RetrieveAndMap<Android.Widget.ListView>(ref this._android_list, global::Android.Resource.Id.List);
                }
                return this._android_list;
            }
        }
        
        public Android.Widget.TextView android_empty {
            get {
                if ((this._android_empty == null)) {
                    // Likewise uses the platform id, so the layout declares this view as
                    // @android:id/empty.
                    this.RetrieveAndMap<Android.Widget.TextView>(ref this._android_empty, global::Android.Resource.Id.Empty);
                }
                return this._android_empty;
            }
        }
        
        protected override void RetrieveAndMapAll() {
            this.RetrieveAndMap<Android.Widget.ListView>(ref this._android_list, global::Android.Resource.Id.List);
            this.RetrieveAndMap<Android.Widget.TextView>(ref this._android_empty, global::Android.Resource.Id.Empty);
        }
        
        /// <summary>
        /// A shared instance with no root view.
        /// </summary>
        public static readonly SavedSearchesLayout Invalid = new SavedSearchesLayout();
    }
}
