/*
 * Gives typed, cached access to the views of a job detail screen whose root is a ScrollView, built
 * on a root view handed to LayoutHelperBase. Each view has a private backing field and a public
 * property. A property calls the base class's RetrieveAndMap only while its field is null, passing
 * the field by ref and the view's Resource.Id constant, and then returns the field. The overridden
 * RetrieveAndMapAll runs the same lookup for every field at once, with no null checks, whenever
 * the base class invokes it. The static Invalid instance is built through the private constructor
 * and is given no root view.
 */
namespace com.lanvoto.app.Resources {
    
    
    /// <summary>
    /// Every property and every line of RetrieveAndMapAll names a Resource.Id constant generated
    /// from the layout resources. A view renamed or removed in the layout therefore shows up here
    /// as a changed or missing constant, and both places that use that constant must be updated
    /// together.
    /// </summary>
    public class JobDetailItemLayout : LayoutHelperBase {
        
        /// <summary>
        /// Backing fields start null and are filled only by RetrieveAndMap, either from the
        /// matching property on first read or from RetrieveAndMapAll. A null field is the sole
        /// signal a property uses to attempt the lookup again.
        /// </summary>
        private Android.Widget.TextView _job_txtExpiredJob;
        
        private Android.Widget.LinearLayout _job_lytLoading;
        
        private Android.Widget.RelativeLayout _job_fullDetail;
        
        private Android.Widget.TextView _job_txtPosition;
        
        private Android.Widget.CheckBox _job_chkInBasket;
        
        private Android.Widget.TextView _job_txtPostedDate;
        
        private Android.Widget.TextView _job_txtJobType;
        
        private Android.Widget.TextView _job_txtLocation;
        
        private Android.Widget.TextView _job_txtSalary;
        
        private Android.Widget.TextView _job_txtLastViewed;
        
        private Android.Widget.TextView _job_txtApplied;
        
        /// <summary>
        /// The divider fields are typed as plain View, so callers get only the members common to
        /// all views, such as visibility, without a cast.
        /// </summary>
        private Android.Views.View _job_divider1;
        
        /// <summary>
        /// Held as WebView rather than TextView, so the description view offers the WebView members
        /// to callers instead of text-setting members.
        /// </summary>
        private Android.Webkit.WebView _job_htmlDescription;
        
        private Android.Views.View _job_divider2;
        
        private Android.Views.View _job_bottom_divider;
        
        /// <summary>
        /// From here on, label and value views come in pairs, and each view has its own field and
        /// id. Mapping or reading one member of a pair never fills the other.
        /// </summary>
        private Android.Widget.TextView _job_label_industries;
        
        private Android.Widget.TextView _job_industries;
        
        private Android.Widget.TextView _job_label_startdate;
        
        private Android.Widget.TextView _job_startdate;
        
        private Android.Widget.TextView _job_label_duration;
        
        private Android.Widget.TextView _job_duration;
        
        private Android.Widget.TextView _job_label_advertisedby;
        
        private Android.Widget.TextView _job_advertisedby;
        
        private Android.Widget.TextView _job_label_advertisedfor;
        
        private Android.Widget.TextView _job_advertisedfor;
        
        private Android.Widget.TextView _job_label_reference;
        
        private Android.Widget.TextView _job_reference;
        
        private Android.Widget.TextView _job_label_contact;
        
        private Android.Widget.TextView _job_contact;
        
        private Android.Widget.TextView _job_label_tel;
        
        private Android.Widget.TextView _job_tel;
        
        private Android.Widget.TextView _job_label_email;
        
        private Android.Widget.TextView _job_email;
        
        private Android.Widget.Button _job_btnApply;
        
        /// <summary>
        /// Reachable only inside the class, where it builds Invalid. No root is passed, so the base
        /// is constructed through its parameterless constructor.
        /// </summary>
        private JobDetailItemLayout() {
        }
        
        /// <summary>
        /// Hands the root view to LayoutHelperBase. Every lookup below is made against the base,
        /// and LayoutRoot reads the root back through the base's Root member.
        /// </summary>
        public JobDetailItemLayout(Android.Views.View root) : 
                base(root) {
        }
        
        /// <summary>
        /// This is an explicit cast. If Root is any other view type, the getter throws
        /// InvalidCastException, and a null Root is returned as null.
        /// </summary>
        public Android.Widget.ScrollView LayoutRoot {
            get {
                return ((Android.Widget.ScrollView)(this.Root));
            }
        }
        
        /// <summary>
        /// The first read with a null field calls RetrieveAndMap with the job_txtExpiredJob id, and
        /// later reads return the cached field without another call. If the lookup leaves the field
        /// null, each read repeats the call and the property returns null.
        /// </summary>
        public Android.Widget.TextView job_txtExpiredJob {
            get {
                if ((this._job_txtExpiredJob == null)) {
                    this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_txtExpiredJob, global::com.lanvoto.app.Resource.Id.job_txtExpiredJob);
                }
                return this._job_txtExpiredJob;
            }
        }
        
        /// <summary>
        /// The field type, the property type and the type argument all say LinearLayout. Changing
        /// the view's class in the layout means changing all three here, plus the matching type
        /// argument in RetrieveAndMapAll.
        /// </summary>
        public Android.Widget.LinearLayout job_lytLoading {
            get {
                if ((this._job_lytLoading == null)) {
                    this.RetrieveAndMap<Android.Widget.LinearLayout>(ref this._job_lytLoading, global::com.lanvoto.app.Resource.Id.job_lytLoading);
                }
                return this._job_lytLoading;
            }
        }
        
        /// <summary>
        /// Typed as RelativeLayout, following the same rule: the field, the property and both
        /// RetrieveAndMap type arguments must name the same class.
        /// </summary>
        public Android.Widget.RelativeLayout job_fullDetail {
            get {
                if ((this._job_fullDetail == null)) {
                    this.RetrieveAndMap<Android.Widget.RelativeLayout>(ref this._job_fullDetail, global::com.lanvoto.app.Resource.Id.job_fullDetail);
                }
                return this._job_fullDetail;
            }
        }
        
        public Android.Widget.TextView job_txtPosition {
            get {
                if ((this._job_txtPosition == null)) {
                    this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_txtPosition, global::com.lanvoto.app.Resource.Id.job_txtPosition);
                }
                return this._job_txtPosition;
            }
        }
        
        /// <summary>
        /// Returned as CheckBox, so callers can use its checked state and check-change members
        /// directly.
        /// </summary>
        public Android.Widget.CheckBox job_chkInBasket {
            get {
                if ((this._job_chkInBasket == null)) {
                    this.RetrieveAndMap<Android.Widget.CheckBox>(ref this._job_chkInBasket, global::com.lanvoto.app.Resource.Id.job_chkInBasket);
                }
                return this._job_chkInBasket;
            }
        }
        
        public Android.Widget.TextView job_txtPostedDate {
            get {
                if ((this._job_txtPostedDate == null)) {
                    this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_txtPostedDate, global::com.lanvoto.app.Resource.Id.job_txtPostedDate);
                }
                return this._job_txtPostedDate;
            }
        }
        
        public Android.Widget.TextView job_txtJobType {
            get {
                if ((this._job_txtJobType == null)) {
                    this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_txtJobType, global::com.lanvoto.app.Resource.Id.job_txtJobType);
                }
                return this._job_txtJobType;
            }
        }
        
        public Android.Widget.TextView job_txtLocation {
            get {
                if ((this._job_txtLocation == null)) {
                    this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_txtLocation, global::com.lanvoto.app.Resource.Id.job_txtLocation);
                }
                return this._job_txtLocation;
            }
        }
        
        public Android.Widget.TextView job_txtSalary {
            get {
                if ((this._job_txtSalary == null)) {
                    this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_txtSalary, global::com.lanvoto.app.Resource.Id.job_txtSalary);
                }
                return this._job_txtSalary;
            }
        }
        
        public Android.Widget.TextView job_txtLastViewed {
            get {
                if ((this._job_txtLastViewed == null)) {
                    this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_txtLastViewed, global::com.lanvoto.app.Resource.Id.job_txtLastViewed);
                }
                return this._job_txtLastViewed;
            }
        }
        
        /// <summary>
        /// Each of these header TextViews is looked up only by its own id. A read of one never
        /// triggers the mapping of any other field.
        /// </summary>
        public Android.Widget.TextView job_txtApplied {
            get {
                if ((this._job_txtApplied == null)) {
                    this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_txtApplied, global::com.lanvoto.app.Resource.Id.job_txtApplied);
                }
                return this._job_txtApplied;
            }
        }
        
        /// <summary>
        /// Returned as plain View, like the other dividers, because only the generic View members
        /// are exposed for them.
        /// </summary>
        public Android.Views.View job_divider1 {
            get {
                if ((this._job_divider1 == null)) {
                    this.RetrieveAndMap<Android.Views.View>(ref this._job_divider1, global::com.lanvoto.app.Resource.Id.job_divider1);
                }
                return this._job_divider1;
            }
        }
        
        /// <summary>
        /// Lazily mapped like the rest. Nothing in this class loads or changes the WebView's
        /// content; it only locates the view.
        /// </summary>
        public Android.Webkit.WebView job_htmlDescription {
            get {
                if ((this._job_htmlDescription == null)) {
                    this.RetrieveAndMap<Android.Webkit.WebView>(ref this._job_htmlDescription, global::com.lanvoto.app.Resource.Id.job_htmlDescription);
                }
                return this._job_htmlDescription;
            }
        }
        
        public Android.Views.View job_divider2 {
            get {
                if ((this._job_divider2 == null)) {
                    this.RetrieveAndMap<Android.Views.View>(ref this._job_divider2, global::com.lanvoto.app.Resource.Id.job_divider2);
                }
                return this._job_divider2;
            }
        }
        
        public Android.Views.View job_bottom_divider {
            get {
                if ((this._job_bottom_divider == null)) {
                    this.RetrieveAndMap<Android.Views.View>(ref this._job_bottom_divider, global::com.lanvoto.app.Resource.Id.job_bottom_divider);
                }
                return this._job_bottom_divider;
            }
        }
        
        /// <summary>
        /// Reading job_label_industries maps only the label. The value view under job_industries
        /// stays null until its own property or RetrieveAndMapAll maps it.
        /// </summary>
        public Android.Widget.TextView job_label_industries {
            get {
                if ((this._job_label_industries == null)) {
                    this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_label_industries, global::com.lanvoto.app.Resource.Id.job_label_industries);
                }
                return this._job_label_industries;
            }
        }
        
        public Android.Widget.TextView job_industries {
            get {
                if ((this._job_industries == null)) {
                    this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_industries, global::com.lanvoto.app.Resource.Id.job_industries);
                }
                return this._job_industries;
            }
        }
        
        public Android.Widget.TextView job_label_startdate {
            get {
                if ((this._job_label_startdate == null)) {
                    this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_label_startdate, global::com.lanvoto.app.Resource.Id.job_label_startdate);
                }
                return this._job_label_startdate;
            }
        }
        
        public Android.Widget.TextView job_startdate {
            get {
                if ((this._job_startdate == null)) {
                    this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_startdate, global::com.lanvoto.app.Resource.Id.job_startdate);
                }
                return this._job_startdate;
            }
        }
        
        public Android.Widget.TextView job_label_duration {
            get {
                if ((this._job_label_duration == null)) {
                    this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_label_duration, global::com.lanvoto.app.Resource.Id.job_label_duration);
                }
                return this._job_label_duration;
            }
        }
        
        public Android.Widget.TextView job_duration {
            get {
                if ((this._job_duration == null)) {
                    this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_duration, global::com.lanvoto.app.Resource.Id.job_duration);
                }
                return this._job_duration;
            }
        }
        
        public Android.Widget.TextView job_label_advertisedby {
            get {
                if ((this._job_label_advertisedby == null)) {
                    this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_label_advertisedby, global::com.lanvoto.app.Resource.Id.job_label_advertisedby);
                }
                return this._job_label_advertisedby;
            }
        }
        
        public Android.Widget.TextView job_advertisedby {
            get {
                if ((this._job_advertisedby == null)) {
                    this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_advertisedby, global::com.lanvoto.app.Resource.Id.job_advertisedby);
                }
                return this._job_advertisedby;
            }
        }
        
        public Android.Widget.TextView job_label_advertisedfor {
            get {
                if ((this._job_label_advertisedfor == null)) {
                    this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_label_advertisedfor, global::com.lanvoto.app.Resource.Id.job_label_advertisedfor);
                }
                return this._job_label_advertisedfor;
            }
        }
        
        public Android.Widget.TextView job_advertisedfor {
            get {
                if ((this._job_advertisedfor == null)) {
                    this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_advertisedfor, global::com.lanvoto.app.Resource.Id.job_advertisedfor);
                }
                return this._job_advertisedfor;
            }
        }
        
        public Android.Widget.TextView job_label_reference {
            get {
                if ((this._job_label_reference == null)) {
                    this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_label_reference, global::com.lanvoto.app.Resource.Id.job_label_reference);
                }
                return this._job_label_reference;
            }
        }
        
        public Android.Widget.TextView job_reference {
            get {
                if ((this._job_reference == null)) {
                    this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_reference, global::com.lanvoto.app.Resource.Id.job_reference);
                }
                return this._job_reference;
            }
        }
        
        public Android.Widget.TextView job_label_contact {
            get {
                if ((this._job_label_contact == null)) {
                    this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_label_contact, global::com.lanvoto.app.Resource.Id.job_label_contact);
                }
                return this._job_label_contact;
            }
        }
        
        public Android.Widget.TextView job_contact {
            get {
                if ((this._job_contact == null)) {
                    this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_contact, global::com.lanvoto.app.Resource.Id.job_contact);
                }
                return this._job_contact;
            }
        }
        
        public Android.Widget.TextView job_label_tel {
            get {
                if ((this._job_label_tel == null)) {
                    this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_label_tel, global::com.lanvoto.app.Resource.Id.job_label_tel);
                }
                return this._job_label_tel;
            }
        }
        
        public Android.Widget.TextView job_tel {
            get {
                if ((this._job_tel == null)) {
                    this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_tel, global::com.lanvoto.app.Resource.Id.job_tel);
                }
                return this._job_tel;
            }
        }
        
        public Android.Widget.TextView job_label_email {
            get {
                if ((this._job_label_email == null)) {
                    this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_label_email, global::com.lanvoto.app.Resource.Id.job_label_email);
                }
                return this._job_label_email;
            }
        }
        
        public Android.Widget.TextView job_email {
            get {
                if ((this._job_email == null)) {
                    this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_email, global::com.lanvoto.app.Resource.Id.job_email);
                }
                return this._job_email;
            }
        }
        
        /// <summary>
        /// Returned as Button, so callers can attach click handling without casting from View.
        /// </summary>
        public Android.Widget.Button job_btnApply {
            get {
                if ((this._job_btnApply == null)) {
                    this.RetrieveAndMap<Android.Widget.Button>(ref this._job_btnApply, global::com.lanvoto.app.Resource.Id.job_btnApply);
                }
                return this._job_btnApply;
            }
        }
        
        /// <summary>
        /// Maps every field in declaration order and, unlike the properties, skips the null check,
        /// so fields already filled by a property read are passed to RetrieveAndMap again. Adding a
        /// view means adding a field, a property and a line here, all using the same id and type.
        /// </summary>
        protected override void RetrieveAndMapAll() {
            this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_txtExpiredJob, global::com.lanvoto.app.Resource.Id.job_txtExpiredJob);
            this.RetrieveAndMap<Android.Widget.LinearLayout>(ref this._job_lytLoading, global::com.lanvoto.app.Resource.Id.job_lytLoading);
            this.RetrieveAndMap<Android.Widget.RelativeLayout>(ref this._job_fullDetail, global::com.lanvoto.app.Resource.Id.job_fullDetail);
            this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_txtPosition, global::com.lanvoto.app.Resource.Id.job_txtPosition);
            this.RetrieveAndMap<Android.Widget.CheckBox>(ref this._job_chkInBasket, global::com.lanvoto.app.Resource.Id.job_chkInBasket);
            this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_txtPostedDate, global::com.lanvoto.app.Resource.Id.job_txtPostedDate);
            this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_txtJobType, global::com.lanvoto.app.Resource.Id.job_txtJobType);
            this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_txtLocation, global::com.lanvoto.app.Resource.Id.job_txtLocation);
            this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_txtSalary, global::com.lanvoto.app.Resource.Id.job_txtSalary);
            this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_txtLastViewed, global::com.lanvoto.app.Resource.Id.job_txtLastViewed);
            this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_txtApplied, global::com.lanvoto.app.Resource.Id.job_txtApplied);
            this.RetrieveAndMap<Android.Views.View>(ref this._job_divider1, global::com.lanvoto.app.Resource.Id.job_divider1);
            // The WebView is mapped here by id only, in the same way as the TextViews around it.
            this.RetrieveAndMap<Android.Webkit.WebView>(ref this._job_htmlDescription, global::com.lanvoto.app.Resource.Id.job_htmlDescription);
            this.RetrieveAndMap<Android.Views.View>(ref this._job_divider2, global::com.lanvoto.app.Resource.Id.job_divider2);
            this.RetrieveAndMap<Android.Views.View>(ref this._job_bottom_divider, global::com.lanvoto.app.Resource.Id.job_bottom_divider);
            this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_label_industries, global::com.lanvoto.app.Resource.Id.job_label_industries);
            this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_industries, global::com.lanvoto.app.Resource.Id.job_industries);
            this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_label_startdate, global::com.lanvoto.app.Resource.Id.job_label_startdate);
            this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_startdate, global::com.lanvoto.app.Resource.Id.job_startdate);
            this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_label_duration, global::com.lanvoto.app.Resource.Id.job_label_duration);
            this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_duration, global::com.lanvoto.app.Resource.Id.job_duration);
            this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_label_advertisedby, global::com.lanvoto.app.Resource.Id.job_label_advertisedby);
            this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_advertisedby, global::com.lanvoto.app.Resource.Id.job_advertisedby);
            this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_label_advertisedfor, global::com.lanvoto.app.Resource.Id.job_label_advertisedfor);
            this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_advertisedfor, global::com.lanvoto.app.Resource.Id.job_advertisedfor);
            this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_label_reference, global::com.lanvoto.app.Resource.Id.job_label_reference);
            this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_reference, global::com.lanvoto.app.Resource.Id.job_reference);
            this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_label_contact, global::com.lanvoto.app.Resource.Id.job_label_contact);
            this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_contact, global::com.lanvoto.app.Resource.Id.job_contact);
            this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_label_tel, global::com.lanvoto.app.Resource.Id.job_label_tel);
            this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_tel, global::com.lanvoto.app.Resource.Id.job_tel);
            this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_label_email, global::com.lanvoto.app.Resource.Id.job_label_email);
            this.RetrieveAndMap<Android.Widget.TextView>(ref this._job_email, global::com.lanvoto.app.Resource.Id.job_email);
            // The Button is the last field mapped. After this call, every field has been through
            // RetrieveAndMap once in this pass.
            this.RetrieveAndMap<Android.Widget.Button>(ref this._job_btnApply, global::com.lanvoto.app.Resource.Id.job_btnApply);
        }
        
        /// <summary>
        /// This is one shared, static, read-only instance, so every use of
        /// JobDetailItemLayout.Invalid refers to the same object. It is created through the private
        /// constructor and holds no root view.
        /// </summary>
        public static readonly JobDetailItemLayout Invalid = new JobDetailItemLayout();
    }
}
