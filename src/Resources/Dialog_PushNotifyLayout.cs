/*
 * Wraps a LinearLayout-rooted dialog holding two TextViews and a Spinner, and caches each view in
 * a field after its first lookup by resource id.
 */
namespace com.lanvoto.app.Resources {
    public class Dialog_PushNotifyLayout : LayoutHelperBase {
        private Dialog_PushNotifyLayout() {
        }
        
        public Dialog_PushNotifyLayout(Android.Views.View root) : base(root) {
        }
        
        public Android.Widget.LinearLayout LayoutRoot {
            get {
                return (Android.Widget.LinearLayout)Root;
            }
        }
        
        Android.Widget.TextView _textView1;
        
        public Android.Widget.TextView textView1 {
            get {
                if ((_textView1 == null)) {
                    RetrieveAndMap(ref _textView1, Resource.Id.textView1);
                }
                return _textView1;
            }
        }
        
        Android.Widget.Spinner _spinner1;
        
        public Android.Widget.Spinner spinner1 {
            get {
                if ((_spinner1 == null)) {
                    RetrieveAndMap(ref _spinner1, Resource.Id.spinner1);
                }
                return _spinner1;
            }
        }
        
        Android.Widget.TextView _textView2;
        
        /// <summary>
        /// Lazy getter like textView1, but with its own field and id, so the two TextViews are
        /// cached independently.
        /// </summary>
        public Android.Widget.TextView textView2 {
            get {
                if ((_textView2 == null)) {
                    RetrieveAndMap(ref _textView2, Resource.Id.textView2);
                }
                return _textView2;
            }
        }
        
        public static readonly Dialog_PushNotifyLayout Invalid = new Dialog_PushNotifyLayout();
        
        /// <summary>
        /// Looks up all three views in field order, whether or not the getters have cached them.
        /// Afterwards, a getter read finds its field already set wherever a lookup stored a view.
        /// </summary>
        protected override void RetrieveAndMapAll() {
            RetrieveAndMap(ref _textView1, Resource.Id.textView1);
            RetrieveAndMap(ref _spinner1, Resource.Id.spinner1);
            RetrieveAndMap(ref _textView2, Resource.Id.textView2);
        }
    }
}
