/*
 * Builds an alert dialog that shows the bundled "ChangeLog" asset as HTML in a WebView.
 * CreateDialog is static, so callers can use it without this fragment. It returns null for missing
 * arguments, an empty or unreadable asset, or a layout with no txtChanges WebView. In each of
 * those cases OnCreateDialog falls back to the base dialog.
 */
using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Webkit;

namespace com.lanvoto.app.Fragments
{
    public partial class ChangeLogDialogFragment : Android.Support.V4.App.DialogFragment
    {
        /// <summary>
        /// Any null argument makes this return null at once, with nothing inflated.
        /// </summary>
        public static Dialog CreateDialog(Activity activity, Android.Content.Res.Resources resources, Android.Content.Res.AssetManager assets, Bundle savedInstanceState = null)
        {
            if (activity == null || resources == null || assets == null)
            {
                return null;
            }

            var html = GetChangeLogHtml(resources, assets);
            if (html == null)
            {
                return null;
            }

            View changeLogContentView = activity.LayoutInflater.Inflate(
                Resource.Layout.Dialog_ChangeLog,
                null);

            WebView webView = null;
            // The out-parameter FindViewById reports whether the view was found; no dialog is
            // built without it.
            if (changeLogContentView.FindViewById<WebView>(out webView, Resource.Id.txtChanges))
            {
                AlertDialog.Builder alert = new AlertDialog.Builder(activity);
                alert.SetTitle(Resource.String.chgLog_title);
                alert.SetCancelable(true);
                // The OK button's handler is empty, so pressing it only closes the dialog.
                alert.SetPositiveButton(
                    global::Android.Resource.String.Ok,
                    (o, e) =>
                        {
                        });
                alert.SetView(changeLogContentView);

                webView.Settings.DefaultTextEncodingName = "utf-8";
                // The change log is loaded from the string as UTF-8 HTML, with no base URL and no
                // history URL.
                webView.LoadDataWithBaseURL(null, html, "text/html", "utf-8", null);
                webView.Dispose();

                return alert.Create();
            }

            return null;
        }

        /// <summary>
        /// When the fragment is detached, this falls back to the application context's assets.
        /// </summary>
        private Android.Content.Res.AssetManager Assets
        {
            get
            {
                if (Activity == null)
                {
                    return Android.App.Application.Context.Assets;
                }
                else
                {
                    return Activity.Assets;
                }
            }
        }

        /// <summary>
        /// Any exception, such as a missing asset, turns into an empty string. Trimming makes a
        /// file that holds only whitespace count as empty too.
        /// </summary>
        private static string OpenAndReadAsset(string name, Android.Content.Res.AssetManager assets)
        {
            try
            {
                using (var s = assets.Open(name))
                using (var sr = new StreamReader(s))
                {
                    return sr.ReadToEnd().Trim();
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Turns the empty string from OpenAndReadAsset into null, which is the value CreateDialog
        /// checks for.
        /// </summary>
        private static string GetChangeLogHtml(Android.Content.Res.Resources resources, Android.Content.Res.AssetManager assets)
        {
            var changeLog = OpenAndReadAsset("ChangeLog", assets);
            return string.IsNullOrEmpty(changeLog) ? null : changeLog;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            return CreateDialog(Activity, Resources, Assets, savedInstanceState) ??
                   base.OnCreateDialog(savedInstanceState);
        }
    }
}
