/*
 * Shows the open source licences in a cancellable alert dialog. The licence HTML is read whole
 * from the app's assets and loaded into a web view inside an inflated layout, with an OK button
 * that only closes the dialog. CreateDialog is static, so any activity can use it. The fragment's
 * OnCreateDialog passes its own activity, resources and assets, and falls back to the base dialog
 * whenever CreateDialog returns null.
 */
using System;
using System.IO;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using Android.OS;
using Android.Views;
using Android.Webkit;

using Android.Support.V4.App;
using Android.Support.V4.View;

using com.lanvoto.app;

namespace com.lanvoto.app.Fragments
{
  // -----------------------------------
  public class OpenSourceDialogFragment : Android.Support.V4.App.DialogFragment
  {
    // -----------------------------------
    public static Android.App.Dialog CreateDialog(Android.App.Activity activity, Android.Content.Res.Resources resources, AssetManager assets, Bundle savedInstanceState = null)
    {
      // A missing input, absent licence text or a layout without the web view each yield null
      // rather than a dialog, so callers must check the result.
      if (activity == null || resources == null || assets == null)
      {
        return null;
      }

      // Get the open source licences
      var licensesHtml = GetOpenSourceLicensesHtml(resources, assets);

      // Need to have the licences to display
      if (licensesHtml == null)
      {
        return null;
      }

      // Create the view
      var view = activity.LayoutInflater.Inflate(Resource.Layout.dialog_open_sources, null);

      WebView webView;

      // Load up the webview
      if (view.FindViewById<WebView>(out webView, Resource.Id.contact_preferences_change_log_webview))
      {
        // Create the builder
        var builder = new AlertDialog.Builder(activity);
        builder.SetTitle(Resource.String.pref_open_source_titles);
        builder.SetCancelable(true);
        builder.SetPositiveButton(Android.Resource.String.Ok, (o, e) =>
        {
          // Done
        });
        builder.SetView(view);

        // Set the content and load
        webView.Settings.DefaultTextEncodingName = "utf-8";
        // The text is loaded as HTML in UTF-8, the same encoding set as the default just above;
        // with a null base URL there is no base for relative links.
        webView.LoadDataWithBaseURL(null, licensesHtml, "text/html", "utf-8", null);

        webView.Dispose();

        return builder.Create();
      }

      return null;
    }

    // -----------------------------------
    private AssetManager Assets
    {
      get
      {
        // Before the fragment is attached, Activity is null, so the application context's assets
        // are used instead.
        return Activity == null ? Android.App.Application.Context.Assets : Activity.Assets;
      }
    }

    // -----------------------------------
    private static string GetOpenSourceLicensesHtml(Android.Content.Res.Resources resources, AssetManager assets)
    {
      if (resources == null || assets == null)
      {
        return null;
      }

      string contents = null;

      // Get the contents of the HTML file
      using (var stream = assets.Open("OpenSourceLicenses.html"))
      {
        using (var file = new StreamReader(stream))
        {
          contents = file.ReadToEnd();
        }
      }

      return contents;
    }


    // -----------------------------------
    public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
    {
      return CreateDialog(Activity, Resources, Assets, savedInstanceState) ?? base.OnCreateDialog(savedInstanceState);
    }
  }
}
