/*
 * Base for a dialog that edits a saved job search alert. It keeps the search name and
 * configuration given to its constructor, and builds a cancelable AlertDialog titled with that
 * name. The dialog's OK and Cancel buttons are forwarded to public events, raised with the
 * fragment as sender. Subclasses supply the builder through GetDialogBuilder and may set Helper.
 * Helper is disposed and cleared both when a dialog is created and when it is dismissed.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using LanvoTo.API;

namespace com.lanvoto.app.Fragments
{
	public abstract class AlertConfigurationDialogFragmentBase<TAlertConfiguration, TLayoutHelper> : BaseDialogFragment
		where TAlertConfiguration : SavedJobSearchAlertConfiguration
		where TLayoutHelper : Resources.LayoutHelperBase
	{
		public event EventHandler<DialogClickEventArgs> Ok;
		public event EventHandler<DialogClickEventArgs> Cancel;

		public TAlertConfiguration Configuration { get; private set; }
		public string SearchName { get; private set; }

		protected TLayoutHelper Helper {get; set;}

		protected AlertConfigurationDialogFragmentBase (string searchName, TAlertConfiguration configuration)
		{
			SearchName = searchName;
			Configuration = configuration;
		}

		public override void OnDismiss (IDialogInterface dialog)
		{
			if (Helper != null) {
				Helper.Dispose();
				Helper = null;
			}
			base.OnDismiss (dialog);
		}

		protected virtual void OnOk (object sender, DialogClickEventArgs e)
		{
			if (Ok != null)
			{
				Ok(this, e);
			}
		}

		protected virtual void OnCancel (object sender, DialogClickEventArgs e)
		{
			var handler = Cancel;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		public override Dialog OnCreateDialog(Bundle savedInstanceState)
		{
			// Drops a helper left from an earlier call before GetDialogBuilder, which runs next,
			// can assign a new one.
			if (Helper != null) {
				Helper.Dispose();
				Helper = null;
			}
			var builder = this.GetDialogBuilder(savedInstanceState);
			builder.SetTitle(this.SearchName);
			builder.SetCancelable(true);
			builder.SetPositiveButton(Android.Resource.String.Ok, this.OnOk);
			builder.SetNegativeButton(Android.Resource.String.Cancel, this.OnCancel);
			return builder.Create();
		}

		protected abstract AlertDialog.Builder GetDialogBuilder(Bundle savedInstanceState);
	}

}
