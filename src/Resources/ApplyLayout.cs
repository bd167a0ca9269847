/*
 * Gives typed, cached access to the fifteen child views of one inflated layout whose root is a
 * LinearLayout, each found by its resource id. Every view property looks its view up through the
 * inherited RetrieveAndMap on first read, keeps it in a backing field, and returns that field on
 * later reads. RetrieveAndMapAll does the same lookups for every field in one pass. A view added
 * to the layout needs a field, a getter and a matching line in RetrieveAndMapAll; without that
 * line, only its lazy getter will look it up.
 */
namespace com.lanvoto.app.Resources {
    public class ApplyLayout : LayoutHelperBase {
        /// <summary>
        /// Private and parameterless, so outside code cannot build an instance without a root view;
        /// inside this class its only use is creating Invalid, which therefore never receives a
        /// root.
        /// </summary>
        private ApplyLayout() {
        }
        
        /// <summary>
        /// Passes the inflated view to the base constructor and does no lookups, so a view is only
        /// searched for when its getter or RetrieveAndMapAll runs.
        /// </summary>
        public ApplyLayout(Android.Views.View root) : base(root) {
        }
        
        /// <summary>
        /// Root is cast again on every read, with nothing cached; the explicit cast throws
        /// InvalidCastException if Root is another view type, and yields null if Root is null.
        /// </summary>
        public Android.Widget.LinearLayout LayoutRoot {
            get {
                return (Android.Widget.LinearLayout)Root;
            }
        }
        
        /// <summary>
        /// Backing field for actionbar; it stays null until a lookup stores a view in it.
        /// </summary>
        LegacyBar.Library.Bar.LegacyBar _actionbar;
        
        public LegacyBar.Library.Bar.LegacyBar actionbar {
            get {
                // The null test makes the lookup a one-time cost: once RetrieveAndMap has written
                // a view into the field through ref, later reads go straight to the return. If the
                // lookup leaves the field null, every later read repeats it and the caller still
                // gets null.
                if ((_actionbar == null)) {
                    RetrieveAndMap(ref _actionbar, Resource.Id.actionbar);
                }
                return _actionbar;
            }
        }
        
        Android.Widget.ScrollView _apply_scrollView;
        
        public Android.Widget.ScrollView apply_scrollView {
            get {
                // Same lazy pattern as actionbar; each getter below differs only in its field, its
                // view type and its resource id.
                if ((_apply_scrollView == null)) {
                    RetrieveAndMap(ref _apply_scrollView, Resource.Id.apply_scrollView);
                }
                return _apply_scrollView;
            }
        }
        
        Android.Widget.LinearLayout _apply_inProgressPanel;
        
        public Android.Widget.LinearLayout apply_inProgressPanel {
            get {
                if ((_apply_inProgressPanel == null)) {
                    RetrieveAndMap(ref _apply_inProgressPanel, Resource.Id.apply_inProgressPanel);
                }
                return _apply_inProgressPanel;
            }
        }
        
        Android.Widget.TextView _apply_lblInProgress;
        
        public Android.Widget.TextView apply_lblInProgress {
            get {
                if ((_apply_lblInProgress == null)) {
                    RetrieveAndMap(ref _apply_lblInProgress, Resource.Id.apply_lblInProgress);
                }
                return _apply_lblInProgress;
            }
        }
        
        Android.Widget.ProgressBar _apply_prgProgress;
        
        public Android.Widget.ProgressBar apply_prgProgress {
            get {
                if ((_apply_prgProgress == null)) {
                    RetrieveAndMap(ref _apply_prgProgress, Resource.Id.apply_prgProgress);
                }
                return _apply_prgProgress;
            }
        }
        
        Android.Widget.TextView _apply_txtErrorFetchingForm;
        
        public Android.Widget.TextView apply_txtErrorFetchingForm {
            get {
                if ((_apply_txtErrorFetchingForm == null)) {
                    RetrieveAndMap(ref _apply_txtErrorFetchingForm, Resource.Id.apply_txtErrorFetchingForm);
                }
                return _apply_txtErrorFetchingForm;
            }
        }
        
        Android.Widget.LinearLayout _apply_questionsPanel;
        
        public Android.Widget.LinearLayout apply_questionsPanel {
            get {
                if ((_apply_questionsPanel == null)) {
                    RetrieveAndMap(ref _apply_questionsPanel, Resource.Id.apply_questionsPanel);
                }
                return _apply_questionsPanel;
            }
        }
        
        Android.Widget.TextView _apply_txtApplyingFor;
        
        public Android.Widget.TextView apply_txtApplyingFor {
            get {
                if ((_apply_txtApplyingFor == null)) {
                    RetrieveAndMap(ref _apply_txtApplyingFor, Resource.Id.apply_txtApplyingFor);
                }
                return _apply_txtApplyingFor;
            }
        }
        
        Android.Widget.TextView _apply_txtApplyingForExtra;
        
        public Android.Widget.TextView apply_txtApplyingForExtra {
            get {
                if ((_apply_txtApplyingForExtra == null)) {
                    RetrieveAndMap(ref _apply_txtApplyingForExtra, Resource.Id.apply_txtApplyingForExtra);
                }
                return _apply_txtApplyingForExtra;
            }
        }
        
        Android.Widget.TextView _apply_txtGeneralError;
        
        public Android.Widget.TextView apply_txtGeneralError {
            get {
                if ((_apply_txtGeneralError == null)) {
                    RetrieveAndMap(ref _apply_txtGeneralError, Resource.Id.apply_txtGeneralError);
                }
                return _apply_txtGeneralError;
            }
        }
        
        Android.Widget.LinearLayout _apply_mandatoryPanel;
        
        public Android.Widget.LinearLayout apply_mandatoryPanel {
            get {
                if ((_apply_mandatoryPanel == null)) {
                    RetrieveAndMap(ref _apply_mandatoryPanel, Resource.Id.apply_mandatoryPanel);
                }
                return _apply_mandatoryPanel;
            }
        }
        
        Android.Widget.LinearLayout _apply_mandatoryQuestions;
        
        public Android.Widget.LinearLayout apply_mandatoryQuestions {
            get {
                if ((_apply_mandatoryQuestions == null)) {
                    RetrieveAndMap(ref _apply_mandatoryQuestions, Resource.Id.apply_mandatoryQuestions);
                }
                return _apply_mandatoryQuestions;
            }
        }
        
        Android.Widget.LinearLayout _apply_optionalPanel;
        
        public Android.Widget.LinearLayout apply_optionalPanel {
            get {
                if ((_apply_optionalPanel == null)) {
                    RetrieveAndMap(ref _apply_optionalPanel, Resource.Id.apply_optionalPanel);
                }
                return _apply_optionalPanel;
            }
        }
        
        Android.Widget.LinearLayout _apply_optionalQuestions;
        
        public Android.Widget.LinearLayout apply_optionalQuestions {
            get {
                if ((_apply_optionalQuestions == null)) {
                    RetrieveAndMap(ref _apply_optionalQuestions, Resource.Id.apply_optionalQuestions);
                }
                return _apply_optionalQuestions;
            }
        }
        
        /// <summary>
        /// A second LegacyBar with its own field and id, so the two bars are looked up and cached
        /// independently of each other.
        /// </summary>
        LegacyBar.Library.Bar.LegacyBar _bottomactionbar;
        
        public LegacyBar.Library.Bar.LegacyBar bottomactionbar {
            get {
                if ((_bottomactionbar == null)) {
                    RetrieveAndMap(ref _bottomactionbar, Resource.Id.bottomactionbar);
                }
                return _bottomactionbar;
            }
        }
        
        /// <summary>
        /// Shared instance made with the private constructor, so it has no root view; being static
        /// readonly, it is created once for the type and the field cannot be reassigned.
        /// </summary>
        public static readonly ApplyLayout Invalid = new ApplyLayout();
        
        /// <summary>
        /// The eager counterpart to the getters. It requests all fifteen views in declaration order
        /// and does not test the fields first, so calling it after some getters have run repeats
        /// their lookups.
        /// </summary>
        protected override void RetrieveAndMapAll() {
            RetrieveAndMap(ref _actionbar, Resource.Id.actionbar);
            RetrieveAndMap(ref _apply_scrollView, Resource.Id.apply_scrollView);
            RetrieveAndMap(ref _apply_inProgressPanel, Resource.Id.apply_inProgressPanel);
            RetrieveAndMap(ref _apply_lblInProgress, Resource.Id.apply_lblInProgress);
            RetrieveAndMap(ref _apply_prgProgress, Resource.Id.apply_prgProgress);
            RetrieveAndMap(ref _apply_txtErrorFetchingForm, Resource.Id.apply_txtErrorFetchingForm);
            RetrieveAndMap(ref _apply_questionsPanel, Resource.Id.apply_questionsPanel);
            RetrieveAndMap(ref _apply_txtApplyingFor, Resource.Id.apply_txtApplyingFor);
            RetrieveAndMap(ref _apply_txtApplyingForExtra, Resource.Id.apply_txtApplyingForExtra);
            RetrieveAndMap(ref _apply_txtGeneralError, Resource.Id.apply_txtGeneralError);
            RetrieveAndMap(ref _apply_mandatoryPanel, Resource.Id.apply_mandatoryPanel);
            RetrieveAndMap(ref _apply_mandatoryQuestions, Resource.Id.apply_mandatoryQuestions);
            RetrieveAndMap(ref _apply_optionalPanel, Resource.Id.apply_optionalPanel);
            RetrieveAndMap(ref _apply_optionalQuestions, Resource.Id.apply_optionalQuestions);
            RetrieveAndMap(ref _bottomactionbar, Resource.Id.bottomactionbar);
        }
    }
}
