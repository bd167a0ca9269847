#pragma warning disable 1591

namespace com.lanvoto.app.Resources {
    public class HomeMainLayout : LayoutHelperBase {
        private Android.Widget.TextView _lblLoginStatus;
        private Android.Widget.EditText _txtEmail;
        private Android.Widget.EditText _txtPassword;
        private Android.Widget.Button _btnRegister;
        private Android.Widget.Button _btnLogin;
        private Android.Widget.Button _btnLogout;
        private Android.Widget.TextView _lblLoginStatusSecond;
    
        private HomeMainLayout() {
        }
    
        public HomeMainLayout(Android.Views.View root) 
                    : base (root) {
        }
    
        public static readonly HomeMainLayout Invalid = new HomeMainLayout();
    
        public Android.Widget.ScrollView LayoutRoot { 
            get { return ((Android.Widget.ScrollView)(Root)); }
        }
        
        public Android.Widget.TextView lblLoginStatus {
            get {
                if ((_lblLoginStatus == null)) {
                    RetrieveAndMap(ref _lblLoginStatus, global::com.lanvoto.app.Resource.Id.lblLoginStatus);
                }
                return _lblLoginStatus;
            }
        }
        
        public Android.Widget.EditText txtEmail {
            get {
                if ((_txtEmail == null)) {
                    RetrieveAndMap(ref _txtEmail, global::com.lanvoto.app.Resource.Id.txtEmail);
                }
                return _txtEmail;
            }
        }
        
        public Android.Widget.EditText txtPassword {
            get {
                if ((_txtPassword == null)) {
                    RetrieveAndMap(ref _txtPassword, global::com.lanvoto.app.Resource.Id.txtPassword);
                }
                return _txtPassword;
            }
        }
        
        public Android.Widget.Button btnRegister {
            get {
                if ((_btnRegister == null)) {
                    RetrieveAndMap(ref _btnRegister, global::com.lanvoto.app.Resource.Id.btnRegister);
                }
                return _btnRegister;
            }
        }
        
        public Android.Widget.Button btnLogin {
            get {
                if ((_btnLogin == null)) {
                    RetrieveAndMap(ref _btnLogin, global::com.lanvoto.app.Resource.Id.btnLogin);
                }
                return _btnLogin;
            }
        }
        
        public Android.Widget.Button btnLogout {
            get {
                if ((_btnLogout == null)) {
                    RetrieveAndMap(ref _btnLogout, global::com.lanvoto.app.Resource.Id.btnLogout);
                }
                return _btnLogout;
            }
        }
        
        public Android.Widget.TextView lblLoginStatusSecond {
            get {
                if ((_lblLoginStatusSecond == null)) {
                    RetrieveAndMap(ref _lblLoginStatusSecond, global::com.lanvoto.app.Resource.Id.lblLoginStatusSecond);
                }
                return _lblLoginStatusSecond;
            }
        }
    
        protected override void RetrieveAndMapAll() {
            RetrieveAndMap(ref _lblLoginStatus, global::com.lanvoto.app.Resource.Id.lblLoginStatus);
            RetrieveAndMap(ref _txtEmail, global::com.lanvoto.app.Resource.Id.txtEmail);
            RetrieveAndMap(ref _txtPassword, global::com.lanvoto.app.Resource.Id.txtPassword);
            RetrieveAndMap(ref _btnRegister, global::com.lanvoto.app.Resource.Id.btnRegister);
            RetrieveAndMap(ref _btnLogin, global::com.lanvoto.app.Resource.Id.btnLogin);
            RetrieveAndMap(ref _btnLogout, global::com.lanvoto.app.Resource.Id.btnLogout);
            RetrieveAndMap(ref _lblLoginStatusSecond, global::com.lanvoto.app.Resource.Id.lblLoginStatusSecond);
        }
    }
    
    public class IndustrySelectionLayout : LayoutHelperBase {
        private Android.Widget.CheckBox _search_chkIndustrySelection;
    
        private IndustrySelectionLayout() {
        }
    
        public IndustrySelectionLayout(Android.Views.View root) 
                    : base (root) {
        }
    
        public static readonly IndustrySelectionLayout Invalid = new IndustrySelectionLayout();
    
        public Android.Widget.LinearLayout LayoutRoot { 
            get { return ((Android.Widget.LinearLayout)(Root)); }
        }
        
        public Android.Widget.CheckBox search_chkIndustrySelection {
            get {
                if ((_search_chkIndustrySelection == null)) {
                    RetrieveAndMap(ref _search_chkIndustrySelection, global::com.lanvoto.app.Resource.Id.search_chkIndustrySelection);
                }
                return _search_chkIndustrySelection;
            }
        }
    
        protected override void RetrieveAndMapAll() {
            RetrieveAndMap(ref _search_chkIndustrySelection, global::com.lanvoto.app.Resource.Id.search_chkIndustrySelection);
        }
    }
    
    public class Item_FilePickerItemLayout : LayoutHelperBase {
        private Android.Widget.ImageView _file_picker_image;
        private Android.Widget.TextView _file_picker_text;
        private Android.Widget.CheckBox _file_picker_check;
    
        private Item_FilePickerItemLayout() {
        }
    
        public Item_FilePickerItemLayout(Android.Views.View root) 
                    : base (root) {
        }
    
        public static readonly Item_FilePickerItemLayout Invalid = new Item_FilePickerItemLayout();
    
        public com.lanvoto.app.Views.FilePickerItemLayout LayoutRoot { 
            get { return ((com.lanvoto.app.Views.FilePickerItemLayout)(Root)); }
        }
        
        public Android.Widget.ImageView file_picker_image {
            get {
                if ((_file_picker_image == null)) {
                    RetrieveAndMap(ref _file_picker_image, global::com.lanvoto.app.Resource.Id.file_picker_image);
                }
                return _file_picker_image;
            }
        }
        
        public Android.Widget.TextView file_picker_text {
            get {
                if ((_file_picker_text == null)) {
                    RetrieveAndMap(ref _file_picker_text, global::com.lanvoto.app.Resource.Id.file_picker_text);
                }
                return _file_picker_text;
            }
        }
        
        public Android.Widget.CheckBox file_picker_check {
            get {
                if ((_file_picker_check == null)) {
                    RetrieveAndMap(ref _file_picker_check, global::com.lanvoto.app.Resource.Id.file_picker_check);
                }
                return _file_picker_check;
            }
        }
    
        protected override void RetrieveAndMapAll() {
            RetrieveAndMap(ref _file_picker_image, global::com.lanvoto.app.Resource.Id.file_picker_image);
            RetrieveAndMap(ref _file_picker_text, global::com.lanvoto.app.Resource.Id.file_picker_text);
            RetrieveAndMap(ref _file_picker_check, global::com.lanvoto.app.Resource.Id.file_picker_check);
        }
    }
    
    public class item_JobBasketJobLayout : LayoutHelperBase {
        private Android.Widget.TextView _job_txtTypeLocationSalary;
    
        private item_JobBasketJobLayout() {
        }
    
        public item_JobBasketJobLayout(Android.Views.View root) 
                    : base (root) {
        }
    
        public static readonly item_JobBasketJobLayout Invalid = new item_JobBasketJobLayout();
    
        public com.lanvoto.app.Views.JobBasketItemLayout LayoutRoot { 
            get { return ((com.lanvoto.app.Views.JobBasketItemLayout)(Root)); }
        }
        
        public Android.Widget.TextView job_txtTypeLocationSalary {
            get {
                if ((_job_txtTypeLocationSalary == null)) {
                    RetrieveAndMap(ref _job_txtTypeLocationSalary, global::com.lanvoto.app.Resource.Id.job_txtTypeLocationSalary);
                }
                return _job_txtTypeLocationSalary;
            }
        }
    
        protected override void RetrieveAndMapAll() {
            RetrieveAndMap(ref _job_txtTypeLocationSalary, global::com.lanvoto.app.Resource.Id.job_txtTypeLocationSalary);
        }
    }
    
    public class item_JobSearchEmptyViewLayout : LayoutHelperBase {
        private Android.Widget.TextView _textView1;
    
        private item_JobSearchEmptyViewLayout() {
        }
    
        public item_JobSearchEmptyViewLayout(Android.Views.View root) 
                    : base (root) {
        }
    
        public static readonly item_JobSearchEmptyViewLayout Invalid = new item_JobSearchEmptyViewLayout();
    
        public Android.Widget.LinearLayout LayoutRoot { 
            get { return ((Android.Widget.LinearLayout)(Root)); }
        }
        
        public Android.Widget.TextView textView1 {
            get {
                if ((_textView1 == null)) {
                    RetrieveAndMap(ref _textView1, global::com.lanvoto.app.Resource.Id.textView1);
                }
                return _textView1;
            }
        }
    
        protected override void RetrieveAndMapAll() {
            RetrieveAndMap(ref _textView1, global::com.lanvoto.app.Resource.Id.textView1);
        }
    }
    
    public class item_JobSearchFooterLayout : LayoutHelperBase {
        private Android.Widget.TextView _txtJobSearchFooter;
        private Android.Widget.ProgressBar _prgNextPage;
        private Android.Widget.Button _btnRetry;
    
        private item_JobSearchFooterLayout() {
        }
    
        public item_JobSearchFooterLayout(Android.Views.View root) 
                    : base (root) {
        }
    
        public static readonly item_JobSearchFooterLayout Invalid = new item_JobSearchFooterLayout();
    
        public Android.Widget.LinearLayout LayoutRoot { 
            get { return ((Android.Widget.LinearLayout)(Root)); }
        }
        
        public Android.Widget.TextView txtJobSearchFooter {
            get {
                if ((_txtJobSearchFooter == null)) {
                    RetrieveAndMap(ref _txtJobSearchFooter, global::com.lanvoto.app.Resource.Id.txtJobSearchFooter);
                }
                return _txtJobSearchFooter;
            }
        }
        
        public Android.Widget.ProgressBar prgNextPage {
            get {
                if ((_prgNextPage == null)) {
                    RetrieveAndMap(ref _prgNextPage, global::com.lanvoto.app.Resource.Id.prgNextPage);
                }
                return _prgNextPage;
            }
        }
        
        public Android.Widget.Button btnRetry {
            get {
                if ((_btnRetry == null)) {
                    RetrieveAndMap(ref _btnRetry, global::com.lanvoto.app.Resource.Id.btnRetry);
                }
                return _btnRetry;
            }
        }
    
        protected override void RetrieveAndMapAll() {
            RetrieveAndMap(ref _txtJobSearchFooter, global::com.lanvoto.app.Resource.Id.txtJobSearchFooter);
            RetrieveAndMap(ref _prgNextPage, global::com.lanvoto.app.Resource.Id.prgNextPage);
            RetrieveAndMap(ref _btnRetry, global::com.lanvoto.app.Resource.Id.btnRetry);
        }
    }
    
    public class item_JobSearchResultLayout : LayoutHelperBase {
        private Android.Widget.TextView _job_txtPosition;
        private Android.Widget.TextView _job_txtPostedDate;
        private Android.Widget.TextView _job_txtTypeLocationSalary;
        private Android.Widget.TextView _job_txtSummary;
    
        private item_JobSearchResultLayout() {
        }
    
        public item_JobSearchResultLayout(Android.Views.View root) 
                    : base (root) {
        }
    
        public static readonly item_JobSearchResultLayout Invalid = new item_JobSearchResultLayout();
    
        public Android.Widget.RelativeLayout LayoutRoot { 
            get { return ((Android.Widget.RelativeLayout)(Root)); }
        }
        
        public Android.Widget.TextView job_txtPosition {
            get {
                if ((_job_txtPosition == null)) {
                    RetrieveAndMap(ref _job_txtPosition, global::com.lanvoto.app.Resource.Id.job_txtPosition);
                }
                return _job_txtPosition;
            }
        }
        
        public Android.Widget.TextView job_txtPostedDate {
            get {
                if ((_job_txtPostedDate == null)) {
                    RetrieveAndMap(ref _job_txtPostedDate, global::com.lanvoto.app.Resource.Id.job_txtPostedDate);
                }
                return _job_txtPostedDate;
            }
        }
        
        public Android.Widget.TextView job_txtTypeLocationSalary {
            get {
                if ((_job_txtTypeLocationSalary == null)) {
                    RetrieveAndMap(ref _job_txtTypeLocationSalary, global::com.lanvoto.app.Resource.Id.job_txtTypeLocationSalary);
                }
                return _job_txtTypeLocationSalary;
            }
        }
        
        public Android.Widget.TextView job_txtSummary {
            get {
                if ((_job_txtSummary == null)) {
                    RetrieveAndMap(ref _job_txtSummary, global::com.lanvoto.app.Resource.Id.job_txtSummary);
                }
                return _job_txtSummary;
            }
        }
    
        protected override void RetrieveAndMapAll() {
            RetrieveAndMap(ref _job_txtPosition, global::com.lanvoto.app.Resource.Id.job_txtPosition);
            RetrieveAndMap(ref _job_txtPostedDate, global::com.lanvoto.app.Resource.Id.job_txtPostedDate);
            RetrieveAndMap(ref _job_txtTypeLocationSalary, global::com.lanvoto.app.Resource.Id.job_txtTypeLocationSalary);
            RetrieveAndMap(ref _job_txtSummary, global::com.lanvoto.app.Resource.Id.job_txtSummary);
        }
    }
    
    public class item_MessageLayout : LayoutHelperBase {
        private Android.Widget.ImageButton _btnDelete;
        private Android.Widget.TextView _android_text1;
        private Android.Widget.TextView _textView2;
        private Android.Views.View _horizontalSplitter;
        private Android.Widget.TextView _textView3;
        private Android.Widget.TextView _textView4;
    
        private item_MessageLayout() {
        }
    
        public item_MessageLayout(Android.Views.View root) 
                    : base (root) {
        }
    
        public static readonly item_MessageLayout Invalid = new item_MessageLayout();
    
        public Android.Widget.RelativeLayout LayoutRoot { 
            get { return ((Android.Widget.RelativeLayout)(Root)); }
        }
        
        public Android.Widget.ImageButton btnDelete {
            get {
                if ((_btnDelete == null)) {
                    RetrieveAndMap(ref _btnDelete, global::com.lanvoto.app.Resource.Id.btnDelete);
                }
                return _btnDelete;
            }
        }
        
        public Android.Widget.TextView android_text1 {
            get {
                if ((_android_text1 == null)) {
                    RetrieveAndMap(ref _android_text1, global::Android.Resource.Id.Text1);
                }
                return _android_text1;
            }
        }
        
        public Android.Widget.TextView textView2 {
            get {
                if ((_textView2 == null)) {
                    RetrieveAndMap(ref _textView2, global::com.lanvoto.app.Resource.Id.textView2);
                }
                return _textView2;
            }
        }
        
        public Android.Views.View horizontalSplitter {
            get {
                if ((_horizontalSplitter == null)) {
                    RetrieveAndMap(ref _horizontalSplitter, global::com.lanvoto.app.Resource.Id.horizontalSplitter);
                }
                return _horizontalSplitter;
            }
        }
        
        public Android.Widget.TextView textView3 {
            get {
                if ((_textView3 == null)) {
                    RetrieveAndMap(ref _textView3, global::com.lanvoto.app.Resource.Id.textView3);
                }
                return _textView3;
            }
        }
        
        public Android.Widget.TextView textView4 {
            get {
                if ((_textView4 == null)) {
                    RetrieveAndMap(ref _textView4, global::com.lanvoto.app.Resource.Id.textView4);
                }
                return _textView4;
            }
        }
    
        protected override void RetrieveAndMapAll() {
            RetrieveAndMap(ref _btnDelete, global::com.lanvoto.app.Resource.Id.btnDelete);
            RetrieveAndMap(ref _android_text1, global::Android.Resource.Id.Text1);
            RetrieveAndMap(ref _textView2, global::com.lanvoto.app.Resource.Id.textView2);
            RetrieveAndMap(ref _horizontalSplitter, global::com.lanvoto.app.Resource.Id.horizontalSplitter);
            RetrieveAndMap(ref _textView3, global::com.lanvoto.app.Resource.Id.textView3);
            RetrieveAndMap(ref _textView4, global::com.lanvoto.app.Resource.Id.textView4);
        }
    }
    
    public class item_SavedJobSearchLayout : LayoutHelperBase {
        private Android.Widget.TextView _item_lblSavedJobSearchName;
        private Android.Widget.ImageButton _btnDelete;
        private Android.Widget.ProgressBar _prgSaving;
        private Android.Widget.TextView _lblAlertCount;
        private Android.Widget.ImageButton _btnAlerts;
    
        private item_SavedJobSearchLayout() {
        }
    
        public item_SavedJobSearchLayout(Android.Views.View root) 
                    : base (root) {
        }
    
        public static readonly item_SavedJobSearchLayout Invalid = new item_SavedJobSearchLayout();
    
        public Android.Widget.RelativeLayout LayoutRoot { 
            get { return ((Android.Widget.RelativeLayout)(Root)); }
        }
        
        public Android.Widget.TextView item_lblSavedJobSearchName {
            get {
                if ((_item_lblSavedJobSearchName == null)) {
                    RetrieveAndMap(ref _item_lblSavedJobSearchName, global::com.lanvoto.app.Resource.Id.item_lblSavedJobSearchName);
                }
                return _item_lblSavedJobSearchName;
            }
        }
        
        public Android.Widget.ImageButton btnDelete {
            get {
                if ((_btnDelete == null)) {
                    RetrieveAndMap(ref _btnDelete, global::com.lanvoto.app.Resource.Id.btnDelete);
                }
                return _btnDelete;
            }
        }
        
        public Android.Widget.ProgressBar prgSaving {
            get {
                if ((_prgSaving == null)) {
                    RetrieveAndMap(ref _prgSaving, global::com.lanvoto.app.Resource.Id.prgSaving);
                }
                return _prgSaving;
            }
        }
        
        public Android.Widget.TextView lblAlertCount {
            get {
                if ((_lblAlertCount == null)) {
                    RetrieveAndMap(ref _lblAlertCount, global::com.lanvoto.app.Resource.Id.lblAlertCount);
                }
                return _lblAlertCount;
            }
        }
        
        public Android.Widget.ImageButton btnAlerts {
            get {
                if ((_btnAlerts == null)) {
                    RetrieveAndMap(ref _btnAlerts, global::com.lanvoto.app.Resource.Id.btnAlerts);
                }
                return _btnAlerts;
            }
        }
    
        protected override void RetrieveAndMapAll() {
            RetrieveAndMap(ref _item_lblSavedJobSearchName, global::com.lanvoto.app.Resource.Id.item_lblSavedJobSearchName);
            RetrieveAndMap(ref _btnDelete, global::com.lanvoto.app.Resource.Id.btnDelete);
            RetrieveAndMap(ref _prgSaving, global::com.lanvoto.app.Resource.Id.prgSaving);
            RetrieveAndMap(ref _lblAlertCount, global::com.lanvoto.app.Resource.Id.lblAlertCount);
            RetrieveAndMap(ref _btnAlerts, global::com.lanvoto.app.Resource.Id.btnAlerts);
        }
    }
    
    public class JobBasketLayout : LayoutHelperBase {
        private LegacyBar.Library.Bar.LegacyBar _actionbar;
        private Android.Widget.ListView _android_list;
        private Android.Widget.TextView _android_empty;
        private LegacyBar.Library.Bar.LegacyBar _bottomactionbar;
    
        private JobBasketLayout() {
        }
    
        public JobBasketLayout(Android.Views.View root) 
                    : base (root) {
        }
    
        public static readonly JobBasketLayout Invalid = new JobBasketLayout();
    
        public Android.Widget.LinearLayout LayoutRoot { 
            get { return ((Android.Widget.LinearLayout)(Root)); }
        }
        
        public LegacyBar.Library.Bar.LegacyBar actionbar {
            get {
                if ((_actionbar == null)) {
                    RetrieveAndMap(ref _actionbar, global::com.lanvoto.app.Resource.Id.actionbar);
                }
                return _actionbar;
            }
        }
        
        public Android.Widget.ListView android_list {
            get {
                if ((_android_list == null)) {
                    RetrieveAndMap(ref _android_list, global::Android.Resource.Id.List);
                }
                return _android_list;
            }
        }
        
        public Android.Widget.TextView android_empty {
            get {
                if ((_android_empty == null)) {
                    RetrieveAndMap(ref _android_empty, global::Android.Resource.Id.Empty);
                }
                return _android_empty;
            }
        }
        
        public LegacyBar.Library.Bar.LegacyBar bottomactionbar {
            get {
                if ((_bottomactionbar == null)) {
                    RetrieveAndMap(ref _bottomactionbar, global::com.lanvoto.app.Resource.Id.bottomactionbar);
                }
                return _bottomactionbar;
            }
        }
    
        protected override void RetrieveAndMapAll() {
            RetrieveAndMap(ref _actionbar, global::com.lanvoto.app.Resource.Id.actionbar);
            RetrieveAndMap(ref _android_list, global::Android.Resource.Id.List);
            RetrieveAndMap(ref _android_empty, global::Android.Resource.Id.Empty);
            RetrieveAndMap(ref _bottomactionbar, global::com.lanvoto.app.Resource.Id.bottomactionbar);
        }
    }
    
    public class JobDetailLayout : LayoutHelperBase {
        private LegacyBar.Library.Bar.LegacyBar _actionbar;
        private Android.Support.V4.View.ViewPager _pager;
        private LegacyBar.Library.Bar.LegacyBar _bottomactionbar;
    
        private JobDetailLayout() {
        }
    
        public JobDetailLayout(Android.Views.View root) 
                    : base (root) {
        }
    
        public static readonly JobDetailLayout Invalid = new JobDetailLayout();
    
        public Android.Widget.LinearLayout LayoutRoot { 
            get { return ((Android.Widget.LinearLayout)(Root)); }
        }
        
        public LegacyBar.Library.Bar.LegacyBar actionbar {
            get {
                if ((_actionbar == null)) {
                    RetrieveAndMap(ref _actionbar, global::com.lanvoto.app.Resource.Id.actionbar);
                }
                return _actionbar;
            }
        }
        
        public Android.Support.V4.View.ViewPager pager {
            get {
                if ((_pager == null)) {
                    RetrieveAndMap(ref _pager, global::com.lanvoto.app.Resource.Id.pager);
                }
                return _pager;
            }
        }
        
        public LegacyBar.Library.Bar.LegacyBar bottomactionbar {
            get {
                if ((_bottomactionbar == null)) {
                    RetrieveAndMap(ref _bottomactionbar, global::com.lanvoto.app.Resource.Id.bottomactionbar);
                }
                return _bottomactionbar;
            }
        }
    
        protected override void RetrieveAndMapAll() {
            RetrieveAndMap(ref _actionbar, global::com.lanvoto.app.Resource.Id.actionbar);
            RetrieveAndMap(ref _pager, global::com.lanvoto.app.Resource.Id.pager);
            RetrieveAndMap(ref _bottomactionbar, global::com.lanvoto.app.Resource.Id.bottomactionbar);
        }
    }
}

#pragma warning restore 1591
