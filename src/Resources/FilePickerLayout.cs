/*
 * Caches the four child views of a LinearLayout-rooted layout: a TextView, two plain Views and a
 * Button. Each is fetched by resource id the first time its property is read, or all are fetched
 * together in RetrieveAndMapAll.
 */
namespace com.lanvoto.app.Resources {
    public class FilePickerLayout : LayoutHelperBase {
        private FilePickerLayout() {
        }
        
        public FilePickerLayout(Android.Views.View root) : base(root) {
        }
        
        public Android.Widget.LinearLayout LayoutRoot {
            get {
                return (Android.Widget.LinearLayout)Root;
            }
        }
        
        Android.Widget.TextView _filePicker_txtCurrentDirectory;
        
        public Android.Widget.TextView filePicker_txtCurrentDirectory {
            get {
                if ((_filePicker_txtCurrentDirectory == null)) {
                    RetrieveAndMap(ref _filePicker_txtCurrentDirectory, Resource.Id.filePicker_txtCurrentDirectory);
                }
                return _filePicker_txtCurrentDirectory;
            }
        }
        
        /// <summary>
        /// Typed as plain Android.Views.View, so callers get only View members from divider1 and
        /// divider2 unless they cast.
        /// </summary>
        Android.Views.View _divider1;
        
        public Android.Views.View divider1 {
            get {
                if ((_divider1 == null)) {
                    RetrieveAndMap(ref _divider1, Resource.Id.divider1);
                }
                return _divider1;
            }
        }
        
        Android.Views.View _divider2;
        
        public Android.Views.View divider2 {
            get {
                if ((_divider2 == null)) {
                    RetrieveAndMap(ref _divider2, Resource.Id.divider2);
                }
                return _divider2;
            }
        }
        
        Android.Widget.Button _filePicker_btnSelectFile;
        
        /// <summary>
        /// Same lazy lookup as the other getters: the id is searched for only while the field is
        /// still null, and the field is returned either way.
        /// </summary>
        public Android.Widget.Button filePicker_btnSelectFile {
            get {
                if ((_filePicker_btnSelectFile == null)) {
                    RetrieveAndMap(ref _filePicker_btnSelectFile, Resource.Id.filePicker_btnSelectFile);
                }
                return _filePicker_btnSelectFile;
            }
        }
        
        public static readonly FilePickerLayout Invalid = new FilePickerLayout();
        
        /// <summary>
        /// Looks up all four views in field order; after that, the getters' null checks find the
        /// fields already set wherever a lookup stored a view.
        /// </summary>
        protected override void RetrieveAndMapAll() {
            RetrieveAndMap(ref _filePicker_txtCurrentDirectory, Resource.Id.filePicker_txtCurrentDirectory);
            RetrieveAndMap(ref _divider1, Resource.Id.divider1);
            RetrieveAndMap(ref _divider2, Resource.Id.divider2);
            RetrieveAndMap(ref _filePicker_btnSelectFile, Resource.Id.filePicker_btnSelectFile);
        }
    }
}
