/*
 * Wraps a LinearLayout-rooted layout and caches its TextView and ImageView, each looked up by
 * resource id on first read or together in RetrieveAndMapAll.
 */
namespace com.lanvoto.app.Resources {
    public class Help_JobDetailLayout : LayoutHelperBase {
        private Help_JobDetailLayout() {
        }
        
        public Help_JobDetailLayout(Android.Views.View root) : base(root) {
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
        
        Android.Widget.ImageView _imageView1;
        
        /// <summary>
        /// The ImageView is fetched only when imageView1 is read while its field is null; once a
        /// view is stored, every read returns that cached reference.
        /// </summary>
        public Android.Widget.ImageView imageView1 {
            get {
                if ((_imageView1 == null)) {
                    RetrieveAndMap(ref _imageView1, Resource.Id.imageView1);
                }
                return _imageView1;
            }
        }
        
        /// <summary>
        /// Shared instance with no root, made with the private constructor.
        /// </summary>
        public static readonly Help_JobDetailLayout Invalid = new Help_JobDetailLayout();
        
        protected override void RetrieveAndMapAll() {
            RetrieveAndMap(ref _textView1, Resource.Id.textView1);
            RetrieveAndMap(ref _imageView1, Resource.Id.imageView1);
        }
    }
}
