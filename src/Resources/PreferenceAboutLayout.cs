/*
 * Wraps a root LinearLayout and exposes four TextViews by lazily mapping each from its Resource.Id
 * on first read, or all at once when the base class calls RetrieveAndMapAll. The static Invalid
 * instance is built without a root view.
 */
namespace com.lanvoto.app.Resources {
    
    
    public class PreferenceAboutLayout : LayoutHelperBase {
        
        private Android.Widget.TextView _textView1;
        
        private Android.Widget.TextView _textView2;
        
        private Android.Widget.TextView _textView3;
        
        private Android.Widget.TextView _textView4;
        
        /// <summary>
        /// Private, so Invalid is the only instance built without a root.
        /// </summary>
        private PreferenceAboutLayout() {
        }
        
        public PreferenceAboutLayout(Android.Views.View root) : 
                base(root) {
        }
        
        /// <summary>
        /// The cast throws InvalidCastException if Root is not a LinearLayout, and returns null if
        /// Root is null.
        /// </summary>
        public Android.Widget.LinearLayout LayoutRoot {
            get {
                return ((Android.Widget.LinearLayout)(this.Root));
            }
        }
        
        /// <summary>
        /// RetrieveAndMap runs only while the field is null. A lookup that leaves the field null is
        /// retried on the next read.
        /// </summary>
        public Android.Widget.TextView textView1 {
            get {
                if ((this._textView1 == null)) {
                    this.RetrieveAndMap<Android.Widget.TextView>(ref this._textView1, global::com.lanvoto.app.Resource.Id.textView1);
                }
                return this._textView1;
            }
        }
        
        public Android.Widget.TextView textView2 {
            get {
                if ((this._textView2 == null)) {
                    this.RetrieveAndMap<Android.Widget.TextView>(ref this._textView2, global::com.lanvoto.app.Resource.Id.textView2);
                }
                return this._textView2;
            }
        }
        
        public Android.Widget.TextView textView3 {
            get {
                if ((this._textView3 == null)) {
                    this.RetrieveAndMap<Android.Widget.TextView>(ref this._textView3, global::com.lanvoto.app.Resource.Id.textView3);
                }
                return this._textView3;
            }
        }
        
        public Android.Widget.TextView textView4 {
            get {
                if ((this._textView4 == null)) {
                    this.RetrieveAndMap<Android.Widget.TextView>(ref this._textView4, global::com.lanvoto.app.Resource.Id.textView4);
                }
                return this._textView4;
            }
        }
        
        /// <summary>
        /// Runs without null checks, so fields already mapped by a property are mapped again.
        /// </summary>
        protected override void RetrieveAndMapAll() {
            this.RetrieveAndMap<Android.Widget.TextView>(ref this._textView1, global::com.lanvoto.app.Resource.Id.textView1);
            this.RetrieveAndMap<Android.Widget.TextView>(ref this._textView2, global::com.lanvoto.app.Resource.Id.textView2);
            this.RetrieveAndMap<Android.Widget.TextView>(ref this._textView3, global::com.lanvoto.app.Resource.Id.textView3);
            this.RetrieveAndMap<Android.Widget.TextView>(ref this._textView4, global::com.lanvoto.app.Resource.Id.textView4);
        }
        
        /// <summary>
        /// A single shared instance with no root view.
        /// </summary>
        public static readonly PreferenceAboutLayout Invalid = new PreferenceAboutLayout();
    }
}
