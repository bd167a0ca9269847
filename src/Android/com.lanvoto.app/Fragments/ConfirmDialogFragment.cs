/*
 * A yes/no confirmation dialog with an optional "don't remind me" checkbox. Callers pass resource
 * IDs to the constructor, subscribe to Ok and Cancel, and show the dialog. In their handler they
 * read chkDontRemindChecked, which a button press sets to the checkbox state, or to null when no
 * checkbox resource was given. The negative button raises Cancel, and so does OnCancel when the
 * dialog is dismissed without a button. In that second case chkDontRemindChecked is still null.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Widget;

namespace com.lanvoto.app.Fragments
{
    public class ConfirmDialogFragment : Android.Support.V4.App.DialogFragment
    {
        public event EventHandler<DialogClickEventArgs> Ok;

        public event EventHandler<DialogClickEventArgs> Cancel;

        private readonly int OKResource;

        private readonly int CancelResource;

        private readonly int TitleResource;

        private readonly int MessageResource;

        private readonly int DontRemindResource;

        private readonly bool? InitialDontRemindChecked;

        private readonly bool IsHtmlMessage;

        private readonly bool IsResourcedMessage;

        /// <summary>
        /// Reset to null each time the dialog is built. Button handlers set it before raising their
        /// event, so subscribers read the value from that press.
        /// </summary>
        private bool? _chkDontRemindChecked;

        public bool? chkDontRemindChecked
        {
            get { return _chkDontRemindChecked; }
            private set { _chkDontRemindChecked = value; }
        }

        /// <summary>
        /// A dontRemindResource of 0 hides the checkbox, and a cancelResource of 0 leaves out the
        /// negative button.
        /// </summary>
        public ConfirmDialogFragment(
            int titleResource,
            int messageResource,
            int okResource,
            int cancelResource,
            int dontRemindResource = 0,
            bool? initialDontRemindChecked = null,
            bool isHtmlMessage = false,
            bool isResourcedMessage = false)
        {
            this.OKResource = okResource;
            this.CancelResource = cancelResource;
            this.TitleResource = titleResource;
            this.MessageResource = messageResource;
            this.DontRemindResource = dontRemindResource;
            this.InitialDontRemindChecked = initialDontRemindChecked;
            this.IsHtmlMessage = isHtmlMessage;
            this.IsResourcedMessage = isResourcedMessage;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // Keeps the fragment instance, and with it the Ok and Cancel subscriptions, across
            // configuration changes.
            RetainInstance = true;

            this.chkDontRemindChecked = null;

            var alert = new AlertDialog.Builder(Activity);
            alert.SetTitle(this.TitleResource);
            alert.SetCancelable(true);

            View v = Activity.LayoutInflater.Inflate(Resource.Layout.Dialog_Confirmation, null);

            TextView txtMessage = null;
            CheckBox chkDontRemind = null;

            v.FindViewById<TextView>(out txtMessage, Resource.Id.txtMessage);
            v.FindViewById<CheckBox>(out chkDontRemind, Resource.Id.chkDontRemind);
            
            if (this.IsHtmlMessage)
            {
                // LinkMovementMethod makes links in the message clickable; this flag doesn't
                // itself parse HTML.
                txtMessage.MovementMethod = LinkMovementMethod.Instance;
            }

            if (this.IsResourcedMessage)
            {
                // Only the resourced path parses HTML: the string's resource lookups are expanded
                // and then passed through Html.FromHtml. The other path sets the string resource
                // as it is.
                txtMessage.SetText(Html.FromHtml(Resources.GetStringAndExpandResourceLookups(this.MessageResource)), TextView.BufferType.Normal);
            }
            else
            {
                txtMessage.SetText(this.MessageResource);
            }

            if (this.DontRemindResource != 0)
            {
                chkDontRemind.Visibility = ViewStates.Visible;
                chkDontRemind.SetText(this.DontRemindResource);
                // Comparing with true turns a null initial state into unchecked.
                chkDontRemind.Checked = this.InitialDontRemindChecked == true;
            }
            else
            {
                chkDontRemind.Visibility = ViewStates.Gone;
            }

            alert.SetView(v);

            alert.SetPositiveButton(
                this.OKResource,
                (o, e) =>
                {
                    // The checkbox state is read before the views are disposed below, because the
                    // handlers that run afterwards can't ask the view.
                    if (this.DontRemindResource != 0)
                    {
                        this.chkDontRemindChecked = chkDontRemind.Checked;
                    }
                    else
                    {
                        this.chkDontRemindChecked = null;
                    }

                    txtMessage.Dispose();
                    chkDontRemind.Dispose();

                    var handler = Ok;
                    if (handler != null)
                    {
                        handler(o, e);
                    }
                });

            // With no cancel resource, Cancel can only come from OnCancel.
            if (this.CancelResource != 0)
            {
                alert.SetNegativeButton(
                    this.CancelResource,
                    (o, e) =>
                        {
                            if (this.DontRemindResource != 0)
                            {
                                this.chkDontRemindChecked = chkDontRemind.Checked;
                            }
                            else
                            {
                                this.chkDontRemindChecked = null;
                            }

                            txtMessage.Dispose();
                            chkDontRemind.Dispose();

                            var handler = Cancel;
                            if (handler != null)
                            {
                                handler(o, e);
                            }
                        });
            }

            return alert.Create();
        }

        /// <summary>
        /// Subscribers receive this fragment as sender and null event args, so handlers must not
        /// dereference e. Exceptions thrown by handlers are swallowed here.
        /// </summary>
        public override void OnCancel(IDialogInterface dialog)
        {
            base.OnCancel(dialog);

            try
            {
                var handler = Cancel;
                if (handler != null)
                {
                    handler(this, null);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
