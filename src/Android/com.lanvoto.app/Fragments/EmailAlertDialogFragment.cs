/*
 * Edits a saved job search's email alert settings: how often alerts are sent, the maximum number
 * of jobs, plain-text format and an optional alternate address. GetDialogBuilder builds two
 * spinner adapters by pairing label arrays with value arrays. It selects the entries that match
 * the current Configuration and wires up the email box. OnOk writes the chosen values back to
 * Configuration before the base class handles OK. The OK button is disabled whenever the trimmed
 * email is non-empty and CandidateMain.IsEmailAddress rejects it.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using LanvoTo.API;

namespace com.lanvoto.app.Fragments
{
    public partial class EmailAlertDialogFragment : AlertConfigurationDialogFragmentBase<SavedJobSearchEmailAlertConfiguration, Resources.Dialog_EmailAlertsLayout>
    {
        public EmailAlertDialogFragment(string searchName, SavedJobSearchEmailAlertConfiguration configuration)
            : base(searchName, configuration)
        {
        }

        /// <summary>
        /// Both adapters are indexed by the spinners' selected positions in OnOk, so they must be
        /// the same adapters set on the spinners.
        /// </summary>
        private BindableDelegatingSpinnerAdapter<FrequencyModel[], FrequencyModel> _frequencyAdapter;
        private BindableDelegatingSpinnerAdapter<MaxJobCountModel[], MaxJobCountModel> _jobCountAdapter;

        protected override AlertDialog.Builder GetDialogBuilder(Android.OS.Bundle savedInstanceState)
        {
            RetainInstance = true;
            var frequencyValues = Resources.GetIntArray(Resource.Array.EmailNotification_Frequency_Values);
            var jobCountValues = Resources.GetIntArray(Resource.Array.EmailNotification_MaxJobs_Values);
            // Zip pairs labels and values by position. If one array is longer, its extra items are
            // dropped.
            _frequencyAdapter = new BindableDelegatingSpinnerAdapter<FrequencyModel[], FrequencyModel>(Activity,
                Resources.GetStringArray(Resource.Array.EmailNotification_Frequency_Options).Zip(frequencyValues, (s, i) => new FrequencyModel(s, i)).ToArray(),
                f => f.Description);
            _jobCountAdapter = new BindableDelegatingSpinnerAdapter<MaxJobCountModel[], MaxJobCountModel>(Activity,
                Resources.GetStringArray(Resource.Array.EmailNotification_MaxJobs_Options).Zip(jobCountValues, (s, i) => new MaxJobCountModel(s, i)).ToArray(),
                m => m.Description);

            var builder = new AlertDialog.Builder(Activity);
            var view = Activity.LayoutInflater.Inflate(Resource.Layout.Dialog_EmailAlerts, null);

            Helper = new Resources.Dialog_EmailAlertsLayout(view);

            Helper.spinner1.Adapter = _frequencyAdapter;
            // A null Frequency falls back to the app default number of hours. The cast truncates,
            // so 1.5 hours becomes 1. A value not found in the array gives IndexOf -1, which
            // Math.Max turns into the first entry: with no 36 in the values, 36 hours selects
            // entry 0.
            var frequency = (int)Configuration.Frequency.GetValueOrDefault(TimeSpan.FromHours(AppModel.DefaultAlertEmailPushInterval)).TotalHours;
            Helper.spinner1.SetSelection(Math.Max(0, Array.IndexOf(frequencyValues, frequency)));

            Helper.spinner2.Adapter = _jobCountAdapter;
            // A MaxNoOfJobs not listed in jobCountValues also falls back to the first entry.
            Helper.spinner2.SetSelection(Math.Max(0, Array.IndexOf(jobCountValues, Configuration.MaxNoOfJobs)));

            Helper.chkPlainText.Checked = Configuration.PlainTextFormat;
            Helper.chkPlainText.Click += (o, e) => Helper.chkPlainText.Toggle();

            Helper.txtEmail.Text = Configuration.AlternateEmailAddress ?? "";
            Helper.txtEmail.TextChanged += txtEmail_TextChanged;

            builder.SetView(view);
            return builder;
        }

        protected override void OnOk(object sender, DialogClickEventArgs e)
        {
            var email = Helper.txtEmail.Text.Trim();
            Configuration.Frequency = TimeSpan.FromHours(_frequencyAdapter[Helper.spinner1.SelectedItemPosition].Hours);
            Configuration.MaxNoOfJobs = _jobCountAdapter[Helper.spinner2.SelectedItemPosition].Value;
            Configuration.PlainTextFormat = Helper.chkPlainText.Checked;
            // A blank or whitespace-only address is stored as null.
            Configuration.AlternateEmailAddress = email.Length == 0 ? null : email;
            base.OnOk(sender, e);
        }

        private void EnableDisableOkButton()
        {
            // Dialog is null until the dialog exists. OnStart calls this method so the button's
            // first state is set once the dialog is there.
            var dialog = Dialog as AlertDialog;
            if (dialog == null || Helper == null)
            {
                return;
            }

            var email = Helper.txtEmail.Text.Trim();
            // An empty address is allowed; any other text must pass IsEmailAddress.
            dialog.GetButton((int)DialogButtonType.Positive).Enabled = email.Length == 0 || CandidateMain.IsEmailAddress(email);
        }

        public override void OnStart()
        {
            base.OnStart();
            EnableDisableOkButton();
        }

        private void txtEmail_TextChanged(object sender, TextChangedEventArgs e)
        {
            EnableDisableOkButton();
        }

        /// <summary>
        /// Pairs a spinner label with the job count that OnOk stores in MaxNoOfJobs.
        /// </summary>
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
