/*
 * Wraps a LinearLayout-rooted dialog layout and exposes its single WebView, looked up by id on the
 * first read of changeLog_WebView or eagerly by RetrieveAndMapAll.
 */
namespace com.lanvoto.app.Resources {
    public class Dialog_ChangeLogLayout : LayoutHelperBase {
        private Dialog_ChangeLogLayout() {
        }
        
        public Dialog_ChangeLogLayout(Android.Views.View root) : base(root) {
        }
        
        public Android.Widget.LinearLayout LayoutRoot {
            get {
                return (Android.Widget.LinearLayout)Root;
            }
        }
        
        Android.Webkit.WebView _changeLog_WebView;
        
        public Android.Webkit.WebView changeLog_WebView {
            get {
                if ((_changeLog_WebView == null)) {
                    RetrieveAndMap(ref _changeLog_WebView, Resource.Id.changeLog_WebView);
                }
                return _changeLog_WebView;
            }
        }
        
        public static readonly Dialog_ChangeLogLayout Invalid = new Dialog_ChangeLogLayout();
        
        /// <summary>
        /// Repeats the single lookup even if the getter has already cached the WebView.
        /// </summary>
        protected override void RetrieveAndMapAll() {
            RetrieveAndMap(ref _changeLog_WebView, Resource.Id.changeLog_WebView);
        }
    }
}
