/*
 * Exposes the four views of a layout whose root is a FrameLayout: a ProgressBar, a TextView and
 * two Buttons, each resolved by resource id through the inherited RetrieveAndMap. The getters
 * resolve lazily and cache in a field, while RetrieveAndMapAll resolves all four at once.
 */
namespace com.lanvoto.app.Resources {
    public class DisconnectedLayout : LayoutHelperBase {
        private DisconnectedLayout() {
        }
        
        public DisconnectedLayout(Android.Views.View root) : base(root) {
        }
        
        /// <summary>
        /// A root of any type other than FrameLayout makes this cast throw InvalidCastException,
        /// while a null Root passes through as null.
        /// </summary>
        public Android.Widget.FrameLayout LayoutRoot {
            get {
                return (Android.Widget.FrameLayout)Root;
            }
        }
        
        Android.Widget.ProgressBar _progressbar;
        
        public Android.Widget.ProgressBar progressbar {
            get {
                if ((_progressbar == null)) {
                    RetrieveAndMap(ref _progressbar, Resource.Id.progressbar);
                }
                return _progressbar;
            }
        }
        
        Android.Widget.TextView _splash_txtStatus;
        
        public Android.Widget.TextView splash_txtStatus {
            get {
                if ((_splash_txtStatus == null)) {
                    RetrieveAndMap(ref _splash_txtStatus, Resource.Id.splash_txtStatus);
                }
                return _splash_txtStatus;
            }
        }
        
        /// <summary>
        /// btnRetry and btnSettings each have their own field and id, so reading one Button leaves
        /// the other unresolved until its own getter or the eager pass runs.
        /// </summary>
        Android.Widget.Button _btnRetry;
        
        public Android.Widget.Button btnRetry {
            get {
                if ((_btnRetry == null)) {
                    RetrieveAndMap(ref _btnRetry, Resource.Id.btnRetry);
                }
                return _btnRetry;
            }
        }
        
        Android.Widget.Button _btnSettings;
        
        public Android.Widget.Button btnSettings {
            get {
                if ((_btnSettings == null)) {
                    RetrieveAndMap(ref _btnSettings, Resource.Id.btnSettings);
                }
                return _btnSettings;
            }
        }
        
        /// <summary>
        /// Shared instance with no root view, one for the whole type.
        /// </summary>
        public static readonly DisconnectedLayout Invalid = new DisconnectedLayout();
        
        protected override void RetrieveAndMapAll() {
            RetrieveAndMap(ref _progressbar, Resource.Id.progressbar);
            RetrieveAndMap(ref _splash_txtStatus, Resource.Id.splash_txtStatus);
            RetrieveAndMap(ref _btnRetry, Resource.Id.btnRetry);
            RetrieveAndMap(ref _btnSettings, Resource.Id.btnSettings);
        }
    }
}
