/*
 * Shows a cancellable dialog whose whole content is a layout resource chosen by the caller. The
 * constructor stores that resource ID in the fragment arguments, and OnCreateDialog reads it back
 * through LayoutResource and inflates it.
 */
using Android.Content;
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Support.V4.App;

namespace com.lanvoto.app.Fragments
{
	// -----------------------------------
	/// <summary>
	/// Implements a simple popup help dialog fragment
	/// </summary>
	public class PopupHelpDialogFragment : Android.Support.V4.App.DialogFragment
	{
		// -----------------------------------
		public PopupHelpDialogFragment()
		{
		}

		// -----------------------------------
		public PopupHelpDialogFragment(int layoutResource)
		{
			// Keeping the ID in Arguments rather than in a field lets it survive when the fragment
			// is recreated through the parameterless constructor.
			Arguments = new Bundle();
			Arguments.PutInt(BundleArg_LayoutResource, layoutResource);
		}

		// -----------------------------------
		public override Dialog OnCreateDialog(Bundle savedInstanceState)
		{
			AlertDialog.Builder builder = new AlertDialog.Builder(Activity);

			builder.SetCancelable(true);
			var view = Activity.LayoutInflater.Inflate(LayoutResource, null);

			builder.SetView(view);

			return builder.Create();
		}

		// -----------------------------------
		private const string BundleArg_LayoutResource = "layoutResource";

		private int LayoutResource { get { return Arguments.GetInt(BundleArg_LayoutResource); } }
	}
}
