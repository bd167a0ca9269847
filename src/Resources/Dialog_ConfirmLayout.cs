/*
 * Wraps a LinearLayout-rooted dialog and caches its two children, a TextView and a CheckBox. Each
 * is found by resource id on the first read of its property, or both are found together through
 * RetrieveAndMapAll.
 */
namespace com.lanvoto.app.Resources {
    public class Dialog_ConfirmLayout : LayoutHelperBase {
        private Dialog_ConfirmLayout() {
        }
        
        public Dialog_ConfirmLayout(Android.Views.View root) : base(root) {
        }
        
        public Android.Widget.LinearLayout LayoutRoot {
            get {
                return (Android.Widget.LinearLayout)Root;
            }
        }
        
        Android.Widget.TextView _confirmDialog_txtMessage;
        
        public Android.Widget.TextView confirmDialog_txtMessage {
            get {
                // Testing the field before the lookup makes repeated reads cheap; a lookup that
                // stores nothing leaves the field null, so the next read tries again.
                if ((_confirmDialog_txtMessage == null)) {
                    RetrieveAndMap(ref _confirmDialog_txtMessage, Resource.Id.confirmDialog_txtMessage);
                }
                return _confirmDialog_txtMessage;
            }
        }
        
        Android.Widget.CheckBox _confirmDialog_chkDontRemind;
        
        public Android.Widget.CheckBox confirmDialog_chkDontRemind {
            get {
                if ((_confirmDialog_chkDontRemind == null)) {
                    RetrieveAndMap(ref _confirmDialog_chkDontRemind, Resource.Id.confirmDialog_chkDontRemind);
                }
                return _confirmDialog_chkDontRemind;
            }
        }
        
        /// <summary>
        /// Shared instance with no root, made through the private constructor; there is one for the
        /// type.
        /// </summary>
        public static readonly Dialog_ConfirmLayout Invalid = new Dialog_ConfirmLayout();
        
        protected override void RetrieveAndMapAll() {
            RetrieveAndMap(ref _confirmDialog_txtMessage, Resource.Id.confirmDialog_txtMessage);
            RetrieveAndMap(ref _confirmDialog_chkDontRemind, Resource.Id.confirmDialog_chkDontRemind);
        }
    }
}
