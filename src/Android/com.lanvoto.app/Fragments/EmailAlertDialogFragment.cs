using Android.App;
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using JobServe.API;

namespace com.lanvoto.app.Fragments
{
    public partial class EmailAlertDialogFragment : AlertConfigurationDialogFragmentBase<SavedJobSearchEmailAlertConfiguration, Resources.Dialog_EmailAlertsLayout>
    {
        public EmailAlertDialogFragment(string searchName, SavedJobSearchEmailAlertConfiguration configuration)
            : base(searchName, configuration)
        {
        }

        private BindableDelegatingSpinnerAdapter<FrequencyModel[], FrequencyModel> _frequencyAdapter;
        private BindableDelegatingSpinnerAdapter<MaxJobCountModel[], MaxJobCountModel> _jobCountAdapter;

        public override void OnStart()
        {
            base.OnStart();
            EnableDisableOkButton();
        }

        private void txtEmail_TextChanged(object sender, TextChangedEventArgs e)
        {
            EnableDisableOkButton();
        }

        private class MaxJobCountModel
        {
            public MaxJobCountModel(string description, int value)
            {
                this.Description = description;
                this.Value = value;
            }

            public string Description { get; private set; }

            public int Value { get; private set; }
        }
    }
}
