/*
 * Gives typed access to the five views of a dialog layout whose root is a ScrollView: a TextView,
 * an EditText, two Spinners and a CheckedTextView. Each getter looks its view up by id on first
 * read and caches it in its field, and RetrieveAndMapAll performs all five lookups in one pass.
 */
namespace com.lanvoto.app.Resources {
    public class Dialog_EmailAlertsLayout : LayoutHelperBase {
        private Dialog_EmailAlertsLayout() {
        }
        
        public Dialog_EmailAlertsLayout(Android.Views.View root) : base(root) {
        }
        
        /// <summary>
        /// Casts Root to ScrollView rather than LinearLayout, so inflating any other root type here
        /// makes this property throw InvalidCastException on every read.
        /// </summary>
        public Android.Widget.ScrollView LayoutRoot {
            get {
                return (Android.Widget.ScrollView)Root;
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
        
        Android.Widget.EditText _txtEmail;
        
        public Android.Widget.EditText txtEmail {
            get {
                if ((_txtEmail == null)) {
                    RetrieveAndMap(ref _txtEmail, Resource.Id.txtEmail);
                }
                return _txtEmail;
            }
        }
        
        /// <summary>
        /// spinner1 and spinner2 have separate fields and separate ids, so each is cached on its
        /// own and reading one never triggers the other's lookup.
        /// </summary>
        Android.Widget.Spinner _spinner1;
        
        public Android.Widget.Spinner spinner1 {
            get {
                if ((_spinner1 == null)) {
                    RetrieveAndMap(ref _spinner1, Resource.Id.spinner1);
                }
                return _spinner1;
            }
        }
        
        Android.Widget.CheckedTextView _chkPlainText;
        
        public Android.Widget.CheckedTextView chkPlainText {
            get {
                if ((_chkPlainText == null)) {
                    RetrieveAndMap(ref _chkPlainText, Resource.Id.chkPlainText);
                }
                return _chkPlainText;
            }
        }
        
        Android.Widget.Spinner _spinner2;
        
        public Android.Widget.Spinner spinner2 {
            get {
                if ((_spinner2 == null)) {
                    RetrieveAndMap(ref _spinner2, Resource.Id.spinner2);
                }
                return _spinner2;
            }
        }
        
        public static readonly Dialog_EmailAlertsLayout Invalid = new Dialog_EmailAlertsLayout();
        
        /// <summary>
        /// Follows the order of the field declarations and requests every view, even for getters
        /// that were never read.
        /// </summary>
        protected override void RetrieveAndMapAll() {
            RetrieveAndMap(ref _textView1, Resource.Id.textView1);
            RetrieveAndMap(ref _txtEmail, Resource.Id.txtEmail);
            RetrieveAndMap(ref _spinner1, Resource.Id.spinner1);
            RetrieveAndMap(ref _chkPlainText, Resource.Id.chkPlainText);
            RetrieveAndMap(ref _spinner2, Resource.Id.spinner2);
        }
    }
}
