/*
 * Holds typed references to the seven views of a ScrollView-rooted dialog: four TextViews, a
 * Spinner, an EditText and a ProgressBar. Each property checks its backing field and calls the
 * inherited RetrieveAndMap, passing the field by ref with the view's resource id, only when the
 * field is null. It then returns the field, so once a view has been found it is not searched for
 * again. RetrieveAndMapAll runs all seven lookups together, in the order the fields are declared.
 */
namespace com.lanvoto.app.Resources {
    public class Dialog_SaveSearchLayout : LayoutHelperBase {
        /// <summary>
        /// Private, so only this class can make an instance without a root; its one use here is
        /// Invalid.
        /// </summary>
        private Dialog_SaveSearchLayout() {
        }
        
        public Dialog_SaveSearchLayout(Android.Views.View root) : base(root) {
        }
        
        /// <summary>
        /// Root is cast rather than stored, so every read repeats the cast; a root of any type
        /// other than ScrollView makes it throw InvalidCastException.
        /// </summary>
        public Android.Widget.ScrollView LayoutRoot {
            get {
                return (Android.Widget.ScrollView)Root;
            }
        }
        
        Android.Widget.TextView _saveSearch_lblExisting;
        
        public Android.Widget.TextView saveSearch_lblExisting {
            get {
                if ((_saveSearch_lblExisting == null)) {
                    RetrieveAndMap(ref _saveSearch_lblExisting, Resource.Id.saveSearch_lblExisting);
                }
                return _saveSearch_lblExisting;
            }
        }
        
        Android.Widget.Spinner _saveSearch_spnExisting;
        
        /// <summary>
        /// The Spinner is cached the same way as the TextViews; reading saveSearch_spnExisting
        /// before any other property performs only this one lookup.
        /// </summary>
        public Android.Widget.Spinner saveSearch_spnExisting {
            get {
                if ((_saveSearch_spnExisting == null)) {
                    RetrieveAndMap(ref _saveSearch_spnExisting, Resource.Id.saveSearch_spnExisting);
                }
                return _saveSearch_spnExisting;
            }
        }
        
        Android.Widget.TextView _saveSearch_lblNewName;
        
        public Android.Widget.TextView saveSearch_lblNewName {
            get {
                if ((_saveSearch_lblNewName == null)) {
                    RetrieveAndMap(ref _saveSearch_lblNewName, Resource.Id.saveSearch_lblNewName);
                }
                return _saveSearch_lblNewName;
            }
        }
        
        Android.Widget.EditText _saveSearch_txtNewName;
        
        public Android.Widget.EditText saveSearch_txtNewName {
            get {
                if ((_saveSearch_txtNewName == null)) {
                    RetrieveAndMap(ref _saveSearch_txtNewName, Resource.Id.saveSearch_txtNewName);
                }
                return _saveSearch_txtNewName;
            }
        }
        
        Android.Widget.TextView _saveSearch_lblNewNameError;
        
        public Android.Widget.TextView saveSearch_lblNewNameError {
            get {
                if ((_saveSearch_lblNewNameError == null)) {
                    RetrieveAndMap(ref _saveSearch_lblNewNameError, Resource.Id.saveSearch_lblNewNameError);
                }
                return _saveSearch_lblNewNameError;
            }
        }
        
        /// <summary>
        /// Backing field for the ProgressBar; it stays null until its getter or RetrieveAndMapAll
        /// stores the view that was found.
        /// </summary>
        Android.Widget.ProgressBar _saveSearch_prgSaving;
        
        public Android.Widget.ProgressBar saveSearch_prgSaving {
            get {
                if ((_saveSearch_prgSaving == null)) {
                    RetrieveAndMap(ref _saveSearch_prgSaving, Resource.Id.saveSearch_prgSaving);
                }
                return _saveSearch_prgSaving;
            }
        }
        
        Android.Widget.TextView _saveSearch_lblInProgress;
        
        public Android.Widget.TextView saveSearch_lblInProgress {
            get {
                if ((_saveSearch_lblInProgress == null)) {
                    RetrieveAndMap(ref _saveSearch_lblInProgress, Resource.Id.saveSearch_lblInProgress);
                }
                return _saveSearch_lblInProgress;
            }
        }
        
        public static readonly Dialog_SaveSearchLayout Invalid = new Dialog_SaveSearchLayout();
        
        /// <summary>
        /// Unlike the getters, this does not test the fields first, so calling it after some
        /// getters have run repeats their lookups.
        /// </summary>
        protected override void RetrieveAndMapAll() {
            RetrieveAndMap(ref _saveSearch_lblExisting, Resource.Id.saveSearch_lblExisting);
            RetrieveAndMap(ref _saveSearch_spnExisting, Resource.Id.saveSearch_spnExisting);
            RetrieveAndMap(ref _saveSearch_lblNewName, Resource.Id.saveSearch_lblNewName);
            RetrieveAndMap(ref _saveSearch_txtNewName, Resource.Id.saveSearch_txtNewName);
            RetrieveAndMap(ref _saveSearch_lblNewNameError, Resource.Id.saveSearch_lblNewNameError);
            RetrieveAndMap(ref _saveSearch_prgSaving, Resource.Id.saveSearch_prgSaving);
            RetrieveAndMap(ref _saveSearch_lblInProgress, Resource.Id.saveSearch_lblInProgress);
        }
    }
}
