// Stand-in for Android.Content.IDialogInterface and its listeners: what a dialog's buttons and callbacks see.
using System;

namespace Android.Content {
	public enum DialogButtonType {
		Negative = -2,
		Neutral = -3,
		Positive = -1
	}

	public partial interface IDialogInterface {
		void Cancel();
		void Dismiss();
	}

	public partial interface IDialogInterfaceOnCancelListener {
		void OnCancel(IDialogInterface dialog);
	}

	public partial interface IDialogInterfaceOnDismissListener {
		void OnDismiss(IDialogInterface dialog);
	}

	public partial class DialogClickEventArgs : EventArgs {
		public DialogClickEventArgs(int which) {
			Which = which;
		}

		public int Which { get; private set; }
	}
}
