/*
 * Constants shared by the activities: request codes in the 32000 range for starting and matching
 * activity results, plus string keys and values used for launch actions and tracking info passed
 * in bundles.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Log = Android.Util.Log;

namespace com.lanvoto.app.Activities
{
    /// <summary>
    /// Common Activity Classes Constants
    /// </summary>
    public static class ActivityCommon
    {
        /// <summary>
        /// Request codes are compared on result, so each value has to be matched against the code
        /// that started the activity.
        /// </summary>
        public const int REQUEST_CODE_DISCONNECTED = 32000;
        public const int REQUEST_CODE_JOBDETAIL = 32001;
        public const int REQUEST_CODE_APPLY_FOR_JOB = 32001;
        public const int REQUEST_CODE_SIGNIN_AND_RETURN = 32002;

        /// <summary>
        /// The bundle key below carries one of the tracking source values that follow it.
        /// </summary>
        public const string LAUNCH_ACTION_MESSAGES = "Messages";
        public const string BUNDLEARG_TRACKINGINFO = "trackingInfo";
        public const string TRACKING_SOURCE_SAVEDSEARCH = "SavedSearch";
        public const string TRACKING_SOURCE_NOTIFICATION = "Notification";
        public const string TRACKING_SOURCE_PUSHNOTIFICATION = "PushNotification";
    }
}
