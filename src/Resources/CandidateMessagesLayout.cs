/*
 * Wraps a LinearLayout-rooted layout and caches its two children, a ListView and a TextView, found
 * either by lazy getters or all at once by RetrieveAndMapAll.
 */
namespace com.lanvoto.app.Resources {
    public class CandidateMessagesLayout : LayoutHelperBase {
        private CandidateMessagesLayout() {
        }
        
        public CandidateMessagesLayout(Android.Views.View root) : base(root) {
        }
        
        public Android.Widget.LinearLayout LayoutRoot {
            get {
                return (Android.Widget.LinearLayout)Root;
            }
        }
        
        Android.Widget.ListView _android_list;
        
        public Android.Widget.ListView android_list {
            get {
                if ((_android_list == null)) {
                    // Uses the framework id Android.Resource.Id.List rather than an app id, so the
                    // layout must declare the list with the android: id prefix or this lookup will
                    // not match it.
                    RetrieveAndMap(ref _android_list, Android.Resource.Id.List);
                }
                return _android_list;
            }
        }
        
        Android.Widget.TextView _android_empty;
        
        public Android.Widget.TextView android_empty {
            get {
                if ((_android_empty == null)) {
                    RetrieveAndMap(ref _android_empty, Android.Resource.Id.Empty);
                }
                return _android_empty;
            }
        }
        
        /// <summary>
        /// Shared instance with no root view, built through the private constructor.
        /// </summary>
        public static readonly CandidateMessagesLayout Invalid = new CandidateMessagesLayout();
        
        protected override void RetrieveAndMapAll() {
            RetrieveAndMap(ref _android_list, Android.Resource.Id.List);
            RetrieveAndMap(ref _android_empty, Android.Resource.Id.Empty);
        }
    }
}
