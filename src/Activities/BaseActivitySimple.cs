/*
 * Provides an abstract Activity base that runs a fixed startup sequence, carries a TrackingInfo
 * value between screens and opens the Disconnected screen when a web request fails for lack of a
 * connection. OnCreate is sealed: it subscribes to the static
 * ConnectivityAwareMessageHandler.RequestFailed event, loads the tracking override from the saved
 * bundle or else the launching intent, then either calls the subclass's OnCreated or sends the
 * user back to Splash if core data has not finished loading. The event subscription is added again
 * in OnResume and dropped in OnPause and OnDestroy. The _subscribedToReqManager flag keeps that
 * from being added twice. The override is written to the bundle on save, read back on restore and
 * replaced by each new intent.
 */
using System;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Text.Method;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using LanvoTo.API;

namespace com.lanvoto.app.Activities
{
    /// <summary>
    /// Tells the Xamarin linker to keep every member, including those reached only by reflection or
    /// by Android callbacks.
    /// </summary>
    [Preserve(AllMembers = true)]
    public abstract class BaseActivitySimple : Activity
    {
        /// <summary>
        /// TrackingInfo carried between screens; null means none, and the Get methods both set it
        /// and clear it.
        /// </summary>
        private TrackingInfo _trackingInfoOverride;
        /// <summary>
        /// True while this instance's handler is attached to the static RequestFailed event; makes
        /// Ensure and Remove safe to call repeatedly.
        /// </summary>
        private bool _subscribedToReqManager;
        /// <summary>
        /// True from launching Disconnected until its result comes back, so a burst of failed
        /// requests opens that screen only once.
        /// </summary>
        private bool _calledDisconnectedActivity;

        #region BaseActivity members

        /// <summary>
        /// Will be overridden by all derived types and takes the place of OnCreate minus the call to base.OnCreate(bundle)
        /// </summary>
        /// <param name="bundle"></param>
        protected abstract void OnCreated(Bundle bundle);

        /// <summary>
        /// Shortcuts to shared static state; each read returns whatever the static currently holds,
        /// so nothing is cached per activity.
        /// </summary>
        protected IClientSettings ClientSettings
        {
            get { return APIClient.ClientSettings; }
        }

        protected IClient Client
        {
            get { return APIClient.Client; }
        }

        protected AppModel AppModel
        {
            get { return AppModel.Instance; }
        }

        /// <summary>
        /// Internal setter lets other classes in the assembly set the value that
        /// SetTrackingInfoOverrideToIntent and the save-state step write out.
        /// </summary>
        internal TrackingInfo TrackingInfoOverride
        {
            get { return _trackingInfoOverride; }
            set { _trackingInfoOverride = value; }
        }

        /// <summary>
        /// Return false in a subclass to stop OnCreate and OnResume from subscribing and to skip
        /// the flag reset in OnActivityResult.
        /// </summary>
        protected virtual bool AutoHandleNotConnected
        {
            get { return true; } // default on
        }

        /// <summary>
        /// Because the event is static, it keeps a reference to this activity for as long as the
        /// handler stays attached.
        /// </summary>
        protected void EnsureRequestManagerErrorHandler()
        {
            if (!_subscribedToReqManager)
            {
                ConnectivityAwareMessageHandler.RequestFailed += ConnectivityAwareMessageHandler_RequestFailed;
                _subscribedToReqManager = true;
            }
        }

        /// <summary>
        /// Detaching releases the static event's hold on this activity; the flag makes a second
        /// call, such as OnDestroy after OnPause, do nothing.
        /// </summary>
        protected void RemoveRequestManagerErrorHandler()
        {
            if (_subscribedToReqManager)
            {
                ConnectivityAwareMessageHandler.RequestFailed -= ConnectivityAwareMessageHandler_RequestFailed;
                _subscribedToReqManager = false;
            }
        }

        /// <summary>
        /// Runs for every failed request reported while this activity is subscribed, which OnPause
        /// limits to the resumed activity.
        /// </summary>
        private void ConnectivityAwareMessageHandler_RequestFailed(HttpRequestMessage request, Exception exception)
        {
            // The subclass hook runs first, for every exception type, on the thread that raised
            // the event and before any UI-thread switch.
            OnConnectivityAwareMessageHandler_RequestFailed(request, exception);

            if (exception is NotConnectedException)
            {
                // Starting an activity is done on the UI thread; this posts there if the event
                // arrived elsewhere and otherwise runs the block inline.
                RunOnUiThreadIfRequired(() =>
                {
                    // are we still waiting on this activity?
                    if (!_calledDisconnectedActivity && !Disconnected.IsRunning)
                    {
                        // Set before starting the activity so a second NotConnectedException
                        // handled before the result returns is ignored.
                        _calledDisconnectedActivity = true;
                        LogVerbose("Showing DisconnectedActivity as web request manager threw NotConnectedException");
                        Intent showDisconnected = new Intent(this, typeof (Disconnected));
                        // Launched for a result so that OnActivityResult gets
                        // REQUEST_CODE_DISCONNECTED back and can clear the guard flag.
                        StartActivityForResult(showDisconnected, ActivityCommon.REQUEST_CODE_DISCONNECTED);
                    }
                });
            }
        }

        /// <summary>
        /// Empty hook for subclasses that want to react to any failed request; no default
        /// behaviour.
        /// </summary>
        protected virtual void OnConnectivityAwareMessageHandler_RequestFailed(HttpRequestMessage request, Exception exception)
        {
        }

        /// <summary>
        /// Empty hooks; TrackResumed runs before base.OnResume and TrackPaused before base.OnPause.
        /// </summary>
        protected virtual void TrackPaused()
        {
        }

        protected virtual void TrackResumed()
        {
        }

        /// <summary>
        /// SHOULD be overridden to control return from DisconnectedActivity
        /// </summary>
        /// <param name="requestCode"></param>
        /// <param name="resultCode"></param>
        /// <param name="data"></param>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Clearing the flag here re-arms the handler; if a subclass override skips the base
            // call, Disconnected can never be shown again by this instance.
            if (AutoHandleNotConnected && requestCode == ActivityCommon.REQUEST_CODE_DISCONNECTED)
            {
                // return from DisconnectedActivity
                LogVerbose("Returning from DisconnectedActivity");
                _calledDisconnectedActivity = false;
            }
        }

        /// <summary>
        /// Replaces this screen with Splash as the root of a fresh task and finishes this activity,
        /// keeping the current tracking override on the new intent.
        /// </summary>
        protected void ReLaunchToSplash()
        {
            Logger.LogVerbose("Re-launching splash screen");
            var splash = new Intent(this, typeof (Splash));
            splash.AddFlags(ActivityFlags.FromBackground | ActivityFlags.NewTask | ActivityFlags.ClearTask | ActivityFlags.ClearTop); // since API 16 - FROM_BACKGROUND means no HISTORY (Android doc) - stops back button returning to here
            // Writes the current override, or removes the extra if it is null, so Splash gets the
            // same tracking context.
            SetTrackingInfoOverrideToIntent(splash);
            StartActivity(splash);
            Finish();
        }

        /// <summary>
        /// Only a core data task that finished successfully lets startup continue; Faulted,
        /// Canceled or still running all return false and lead to Splash.
        /// </summary>
        protected virtual bool ShouldContinueOnCreate()
        {
            Logger.LogVerbose("CoreDataTask status is {0}", AppModel.CoreDataTask.Status);
            return AppModel.CoreDataTask.Status == TaskStatus.RanToCompletion;
        }

        /// <summary>
        /// Reads the tracking info override from the intent
        /// </summary>
        /// <param name="intent"></param>
        protected void GetTrackingInfoOverrideFromIntent(Intent intent)
        {
            // A null intent leaves the existing override untouched, unlike an intent without the
            // extra, which clears it.
            if (intent == null)
            {
                LogVerbose("No intent from which to retrieve tracking info");
                return;
            }

            // The string written by SetTrackingInfoOverrideToIntent via ToString(false) is parsed
            // back here with FromString.
            var trackingInfo = intent.GetStringExtra("trackingInfo");
            if (trackingInfo != null)
            {
                _trackingInfoOverride = trackingInfo.FromString<TrackingInfo>();
                LogVerbose("Loaded tracking info {0} from intent", trackingInfo);
            }
            else
            {
                // An intent without the extra clears the override, so OnNewIntent with a bare
                // intent drops any earlier value.
                _trackingInfoOverride = null;
                LogVerbose("No tracking info in intent - setting it to null", trackingInfo);
            }
        }

        /// <summary>
        /// Reads the tracking info override from the bundle
        /// </summary>
        /// <param name="bundle"></param>
        protected void GetTrackingInfoOverrideFromBundle(Bundle bundle)
        {
            // A null bundle leaves the override unchanged; OnCreate relies on this for a first
            // launch and then falls back to the intent.
            if (bundle == null)
            {
                LogVerbose("No bundle from which to retrieve tracking info");
                return;
            }

            // Reads the same "trackingInfo" key that SetTrackingInfoOverrideToBundle writes during
            // save.
            var trackingInfo = bundle.GetString("trackingInfo");
            if (trackingInfo != null)
            {
                _trackingInfoOverride = trackingInfo.FromString<TrackingInfo>();
                LogVerbose("Loaded tracking info {0} from bundle", trackingInfo);
            }
            else
            {
                _trackingInfoOverride = null;
                LogVerbose("No tracking info in bundle - setting it to null", trackingInfo);
            }
        }

        /// <summary>
        /// Writes the supplied tracking info (or our override, if none supplied) to an intent
        /// </summary>
        protected internal void SetTrackingInfoOverrideToIntent(Intent intent, TrackingInfo adhocTrackingInfo = null)
        {
            // An ad hoc value takes priority over the stored override for this one intent without
            // changing the stored override.
            if (intent == null)
            {
                return;
            }

            // use adhoc tracking info instead if supplied
            var trackingInfo = adhocTrackingInfo ?? TrackingInfoOverride;

            // remove if no tracking info
            if (trackingInfo == null)
            {
                // With no value to send, any "trackingInfo" already on the intent is removed so a
                // reused intent carries nothing stale.
                RemoveTrackingInfoFromIntentInternal(intent);
                return; // nothing to do
            }
            // add it or replace it
            var trackingInfoStr = trackingInfo.ToString(false);
            LogVerbose("Setting tracking info {0} into intent", trackingInfoStr);
            // Overwrites any existing extra under the same key.
            intent.PutExtra("trackingInfo", trackingInfoStr);
        }

        /// <summary>
        /// Writes the supplied tracking info (or our override, if none supplied) to a bundle
        /// </summary>
        protected internal void SetTrackingInfoOverrideToBundle(Bundle bundle, TrackingInfo adhocTrackingInfo = null)
        {
            // Same precedence as the intent version: the ad hoc value wins, then the stored
            // override, else the key is removed.
            if (bundle == null)
            {
                return;
            }

            // use adhoc tracking info instead if supplied
            var trackingInfo = adhocTrackingInfo ?? TrackingInfoOverride;

            // remove if no tracking info
            if (trackingInfo == null)
            {
                RemoveTrackingInfoFromBundleInternal(bundle);
                return; // nothing to do
            }
            // add it or replace it
            var trackingInfoStr = trackingInfo.ToString(false);
            LogVerbose("Setting tracking info {0} into bundle", trackingInfoStr);
            // Stored as a string so GetTrackingInfoOverrideFromBundle can rebuild it after the
            // activity is recreated.
            bundle.PutString("trackingInfo", trackingInfoStr);
        }

        /// <summary>
        /// Removes the tracking info, without resorting to writing nulls into an intent
        /// </summary>
        protected internal void RemoveTrackingInfoFromIntent(Intent intent)
        {
            // Public entry points check for null; the Internal helpers below assume a non-null
            // argument.
            if (intent == null)
            {
                return;
            }

            // remove if it exists
            RemoveTrackingInfoFromIntentInternal(intent);
        }

        /// <summary>
        /// Removes the tracking info, without resorting to writing nulls into a bundle
        /// </summary>
        protected internal void RemoveTrackingInfoFromBundle(Bundle bundle)
        {
            if (bundle == null)
            {
                return;
            }

            // remove if it exists
            RemoveTrackingInfoFromBundleInternal(bundle);
        }

        /// <summary>
        /// Removing only when present avoids writing a null extra that a later reader would still
        /// find as a key.
        /// </summary>
        private void RemoveTrackingInfoFromIntentInternal(Intent intent)
        {
            // remove if it exists
            if (intent.HasExtra("trackingInfo"))
            {
                intent.RemoveExtra("trackingInfo");
            }
        }

        private void RemoveTrackingInfoFromBundleInternal(Bundle bundle)
        {
            // remove if it exists
            if (bundle.ContainsKey("trackingInfo"))
            {
                bundle.Remove("trackingInfo");
            }
        }

        #endregion
        #region Activity overrides

        /// <summary>
        /// Sealed so every subclass gets this sequence; subclasses put their setup in OnCreated,
        /// which runs only after base.OnCreate has been called.
        /// </summary>
        protected sealed override void OnCreate(Bundle bundle)
        {
            LogEventVerbose();
            // Subscribing before any subclass setup means requests started from OnCreated are
            // already covered.
            if (AutoHandleNotConnected)
            {
                EnsureRequestManagerErrorHandler();
            }

            // tracking info override
            GetTrackingInfoOverrideFromBundle(bundle);
            // Saved state takes priority; the launching intent is read only when the bundle gave
            // no value, for example on a first launch with a null bundle.
            if (TrackingInfoOverride == null) // no need if have it already
            {
                GetTrackingInfoOverrideFromIntent(Intent);
            }

            // Example: core data task status is Running, so this is false and the activity hands
            // off to Splash without calling OnCreated.
            if (ShouldContinueOnCreate())
            {
                base.OnCreate(bundle);
                OnCreated(bundle);
            }
            else
            {
                // Android requires the base OnCreate call even for an activity about to finish;
                // passing null discards the saved state.
                base.OnCreate(null);
                ReLaunchToSplash();
            }
        }

        protected override void OnNewIntent(Intent intent)
        {
            LogEventVerbose();
            base.OnNewIntent(intent);
            // The new intent replaces the override outright, clearing it when the intent has no
            // tracking extra.
            GetTrackingInfoOverrideFromIntent(intent);
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            LogEventVerbose();
            base.OnSaveInstanceState(outState);
            // Writes the override after the base has saved its own state; with no override, any
            // existing key is removed.
            if (outState == null)
            {
                return;
            }

            // save tracking info override into this state
            SetTrackingInfoOverrideToBundle(outState);
        }

        protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            LogEventVerbose();
            // Reads the key saved above; this replaces whatever OnCreate loaded with the saved
            // value, or clears it if the bundle lacks the key.
            base.OnRestoreInstanceState(savedInstanceState);
            if (savedInstanceState == null)
            {
                return;
            }

            // restore tracking info overrides from this state
            GetTrackingInfoOverrideFromBundle(savedInstanceState);
        }

        /// <summary>
        /// Re-subscribes here because OnPause detaches the handler, so only the resumed activity
        /// reacts to failed requests.
        /// </summary>
        protected override void OnResume()
        {
            LogEventVerbose();
            TrackResumed();

            var mgr = GetSystemService(NotificationService) as NotificationManager;
            // Cancels every notification this app has posted each time any such activity comes to
            // the foreground.
            mgr.CancelAll();

            if (AutoHandleNotConnected)
            {
                EnsureRequestManagerErrorHandler();
            }
            base.OnResume();
        }

        protected override void OnPause()
        {
            LogEventVerbose();

            TrackPaused();
            // Detached on pause so a background activity never launches Disconnected.
            RemoveRequestManagerErrorHandler();

            base.OnPause();
        }

        protected override void OnDestroy()
        {
            LogEventVerbose();

            // Detached again on destroy as well; the guard flag makes this a no-op if OnPause
            // already ran.
            RemoveRequestManagerErrorHandler();

            base.OnDestroy();
        }

        #endregion
        #region helper is-a-like tools, everything is Activity

        /// <summary>
        /// Creates a lazy load 'handle' to return a view of a specific type from a layout on request..
        /// </summary>
        /// <typeparam name="TView"></typeparam>
        /// <param name="resId"></param>
        /// <returns></returns>
        protected Lazy<TView> FetchViewLazy<TView>(int resId) where TView : View
        {
            // FindViewById runs only on the first read of Value, so the handle can be made before
            // SetContentView; that result, even null, is then cached.
            return new Lazy<TView>(() => { return FindViewById<TView>(resId); });
        }

        /// <summary>
        /// Provides a lazy 'handle' to return a view
        /// </summary>
        protected void FetchViewLazy<TView>(ref Lazy<TView> target, int resId) where TView : View
        {
            // Stores the lazy handle into a caller's field through ref, so it can be assigned in
            // one call.
            target = FetchViewLazy<TView>(resId);
        }

        protected void FetchView<TView>(ref TView view, int resId) where TView : View
        {
            // Looks the view up at once, so it must run after the layout is set; gives null if the
            // id is not in it.
            view = FindViewById<TView>(resId);
        }

        /// <summary>
        /// MainLooper differs from MyLooper only on a non-UI thread; then the action is posted,
        /// otherwise it runs synchronously before returning.
        /// </summary>
        protected internal void RunOnUiThreadIfRequired(Action action)
        {
            // need to make sure this is on the UI thread
            if (MainLooper != Looper.MyLooper())
            {
                RunOnUiThread(action);
            }
            else action();
        }

        protected void HideSoftKeyboard()
        {
            var inputMgr = InputMethodManager.FromContext(this);
            // The window token comes from the focused view, so nothing happens when no view has
            // focus.
            if (inputMgr != null && CurrentFocus != null)
            {
                inputMgr.HideSoftInputFromWindow(CurrentFocus.WindowToken, HideSoftInputFlags.None);
            }
        }

        #endregion
        #region Logging

        /// <summary>
        /// The compiler fills eventName with the caller's name; from OnResume in a subclass Foo it
        /// logs "Activity event for Foo: OnResume".
        /// </summary>
        protected void LogEventVerbose([CallerMemberName] string eventName = null)
        {
            var typeName = GetType().Name;
            LogVerbose("Activity event for {0}: {1}", typeName, eventName);
        }

        /// <summary>
        /// Thin wrappers that pass the format and arguments straight to the matching static Logger
        /// method.
        /// </summary>
        protected void LogVerbose(string format, params object[] formatArgs)
        {
            Logger.LogVerbose(format, formatArgs);
        }

        protected void LogDebug(string format, params object[] formatArgs)
        {
            Logger.LogDebug(format, formatArgs);
        }

        protected void LogInfo(string format, params object[] formatArgs)
        {
            Logger.LogInfo(format, formatArgs);
        }

        protected void LogAssert(string format, params object[] formatArgs)
        {
            Logger.LogAssert(format, formatArgs);
        }

        protected void LogWarning(string format, params object[] formatArgs)
        {
            Logger.LogWarning(format, formatArgs);
        }

        protected void LogError(string format, params object[] formatArgs)
        {
            Logger.LogError(format, formatArgs);
        }

        protected void LogException(Exception ex)
        {
            Logger.LogException(ex);
        }

        #endregion
    }
}
