/*
 * Holds the user on a blocking screen until a retry reaches the web services. A retry runs only
 * when connectivity is reported, then requests the current version. On success it returns Ok and
 * finishes; on a fault or cancellation it restores the retry controls. The static IsRunning flag
 * makes a second freshly created instance finish at once, unless it is being restored from saved
 * state.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using LanvoTo.API;

namespace com.lanvoto.app.Activities
{
    [Activity(Label = "@string/ActivityLabel_Disconnected", Theme = "@style/ApplicationThemeSelector.Splash")]
    [Preserve(AllMembers = true)]
    public class Disconnected : BaseActivitySimple
    {
        public const string IntentDataHost = "Disconnected";

        internal static readonly ActivityTracker Tracker = new ActivityTracker();

        ProgressBar _progressBar;
        TextView _txtStatus;
        Button _btnRetry;

        protected override void TrackResumed()
        {
            Tracker.IsActive = true;
        }

        protected override void TrackPaused()
        {
            Tracker.IsActive = false;
        }

        /// <summary>
        /// Set during the first setup and cleared only after a successful retry, just before
        /// Finish.
        /// </summary>
        public static bool IsRunning { get; private set; }

        protected override bool AutoHandleNotConnected
        {
            get { return false; }
        }

        protected override void OnCreated(Bundle savedInstanceState)
        {
            // A new instance sets itself up only if none is running, or if it is being restored.
            // Otherwise it finishes immediately, leaving the existing one in place.
            if (!IsRunning || savedInstanceState != null)
            {
                IsRunning = true;

                SetContentView(Resource.Layout.ActivityDisconnected);

                FetchView(ref _btnRetry, Resource.Id.btnRetry);
                _btnRetry.Click += _btnRetry_Click;

                FetchView(ref _txtStatus, Resource.Id.txtStatus);

                FetchView(ref _progressBar, Resource.Id.progDa);
            }
            else
            {
                Finish();
            }
        }

        /// <summary>
        /// The empty body swallows Back, so this screen can only be left through a successful
        /// retry.
        /// </summary>
        public override void OnBackPressed()
        {
        }

        void _btnRetry_Click(object sender, EventArgs e)
        {
            // While not connected, a click does nothing and the button stays enabled.
            if (ConnectivityAwareMessageHandler.IsConnected)
            {
                _btnRetry.Enabled = false;
                _progressBar.Visibility = ViewStates.Visible;
                _txtStatus.SetText(Resource.String.WebServicesLoading);

                var getVersion = Client.GetCurrentVersion();

                // This continuation runs only when the task ran to completion. The one below runs
                // only on a fault or cancellation, so exactly one of them fires. Clearing
                // IsRunning before Finish lets a later instance set itself up.
                getVersion.ContinueWith(t =>
                    {
                        RunOnUiThreadIfRequired(() =>
                            {
                                SetResult(Result.Ok);

                                IsRunning = false;

                                Finish();
                            });

                    }, TaskContinuationOptions.NotOnCanceled | TaskContinuationOptions.NotOnFaulted);

                getVersion.ContinueWith(t =>
                    {
                        RunOnUiThreadIfRequired(() =>
                            {
                                _progressBar.Visibility = ViewStates.Invisible;
                                _txtStatus.SetText(Resource.String.WebServicesCouldNotConnect);
                                _btnRetry.Enabled = true;
                            });

                    }, TaskContinuationOptions.NotOnRanToCompletion);
            }
        }
    }
}
