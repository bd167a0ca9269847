/*
 * Gives cached, typed access to a ScrollView-rooted preference dialog with two TextViews and two
 * TimePickers. The pickers timeFrom and timeTo are each looked up by their own id on first read,
 * or together in RetrieveAndMapAll, and stay cached in their fields afterwards.
 */
namespace com.lanvoto.app.Resources {
    public class Dialog_QuietHoursPreferenceLayout : LayoutHelperBase {
        private Dialog_QuietHoursPreferenceLayout() {
        }
        
        public Dialog_QuietHoursPreferenceLayout(Android.Views.View root) : base(root) {
        }
        
        /// <summary>
        /// The explicit cast is repeated on every read and throws InvalidCastException when Root is
        /// not a ScrollView.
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
        
        Android.Widget.TimePicker _timeFrom;
        
        /// <summary>
        /// Returns the cached TimePicker once it is found; because of the null check, the search
        /// runs again on each read only while nothing has been stored.
        /// </summary>
        public Android.Widget.TimePicker timeFrom {
            get {
                if ((_timeFrom == null)) {
                    RetrieveAndMap(ref _timeFrom, Resource.Id.timeFrom);
                }
                return _timeFrom;
            }
        }
        
        Android.Widget.TextView _textView2;
        
        public Android.Widget.TextView textView2 {
            get {
                if ((_textView2 == null)) {
                    RetrieveAndMap(ref _textView2, Resource.Id.textView2);
                }
                return _textView2;
            }
        }
        
        Android.Widget.TimePicker _timeTo;
        
        public Android.Widget.TimePicker timeTo {
            get {
                if ((_timeTo == null)) {
                    RetrieveAndMap(ref _timeTo, Resource.Id.timeTo);
                }
                return _timeTo;
            }
        }
        
        public static readonly Dialog_QuietHoursPreferenceLayout Invalid = new Dialog_QuietHoursPreferenceLayout();
        
        /// <summary>
        /// Requests the labels and pickers in declaration order; adding a view to this layout means
        /// adding a line here as well as a field and a getter.
        /// </summary>
        protected override void RetrieveAndMapAll() {
            RetrieveAndMap(ref _textView1, Resource.Id.textView1);
            RetrieveAndMap(ref _timeFrom, Resource.Id.timeFrom);
            RetrieveAndMap(ref _textView2, Resource.Id.textView2);
            RetrieveAndMap(ref _timeTo, Resource.Id.timeTo);
        }
    }
}
