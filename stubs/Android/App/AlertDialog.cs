// Stand-in for Android.App.AlertDialog and its Builder: title, message, a custom view and up to three buttons (ids android:button1/2/3) as a real view tree.
using System;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.App {
	public partial class AlertDialog : Dialog {
		string message;
		View view;
		readonly Button[] buttons = new Button[3];
		readonly string[] buttonTexts = new string[3];
		readonly EventHandler<DialogClickEventArgs>[] handlers = new EventHandler<DialogClickEventArgs>[3];
		static readonly int[] buttonIds = { Android.Resource.Id.Button1, Android.Resource.Id.Button2, Android.Resource.Id.Button3 };
		static readonly DialogButtonType[] whiches = { DialogButtonType.Positive, DialogButtonType.Negative, DialogButtonType.Neutral };

		protected AlertDialog(Context context) : base(context) {
		}

		/// <summary>
		/// The message is read only when the window is first built, so calling this on a dialog
		/// already built leaves its text unchanged; Android updates the shown message in place.
		/// </summary>
		public void SetMessage(string text) {
			message = text;
		}

		public void SetView(View view) {
			this.view = view;
		}

		public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler) {
			int i = Array.IndexOf(whiches, (DialogButtonType)whichButton);
			buttonTexts[i] = text;
			handlers[i] = handler;
		}

		public Button GetButton(int whichButton) {
			int i = Array.IndexOf(whiches, (DialogButtonType)whichButton);
			return i < 0 ? null : buttons[i];
		}

		internal override void BuildContent(ViewGroup window) {
			if (message != null)
				window.AddView(new TextView(Context) { Text = message });
			if (view != null)
				window.AddView(view);
			for (int i = 0; i < 3; i++) {
				if (buttonTexts[i] == null)
					continue;
				var button = new Button(Context) { Text = buttonTexts[i], Id = buttonIds[i] };
				int which = i;
				// the button's own listener, which the app may replace (SetOnClickListener) to keep the dialog open
				button.SetOnClickListener(new ButtonHandler(() => {
					handlers[which]?.Invoke(this, new DialogClickEventArgs((int)whiches[which]));
					Dismiss();
				}));
				buttons[i] = button;
				window.AddView(button);
			}
		}

		sealed class ButtonHandler : Java.Lang.Object, View.IOnClickListener {
			readonly Action click;

			public ButtonHandler(Action click) {
				this.click = click;
			}

			public void OnClick(View v) {
				click();
			}
		}

		public partial class Builder : Java.Lang.Object {
			readonly Context context;
			string title;
			string message;
			View view;
			bool cancelable = true;
			readonly string[] texts = new string[3];
			readonly EventHandler<DialogClickEventArgs>[] handlers = new EventHandler<DialogClickEventArgs>[3];

			public Builder(Context context) {
				this.context = context;
			}

			public Context Context {
				get { return context; }
			}

			public Builder SetTitle(string title) {
				this.title = title;
				return this;
			}

			public Builder SetTitle(int titleId) {
				return SetTitle(context.GetString(titleId));
			}

			public Builder SetMessage(string message) {
				this.message = message;
				return this;
			}

			public Builder SetMessage(int messageId) {
				return SetMessage(context.GetString(messageId));
			}

			public Builder SetView(View view) {
				this.view = view;
				return this;
			}

			public Builder SetCancelable(bool cancelable) {
				this.cancelable = cancelable;
				return this;
			}

			Builder SetButton(int i, string text, EventHandler<DialogClickEventArgs> handler) {
				texts[i] = text;
				handlers[i] = handler;
				return this;
			}

			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) {
				return SetButton(0, text, handler);
			}

			public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) {
				return SetButton(0, context.GetString(textId), handler);
			}

			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) {
				return SetButton(1, text, handler);
			}

			public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) {
				return SetButton(1, context.GetString(textId), handler);
			}

			public AlertDialog Create() {
				var dialog = new AlertDialog(context);
				dialog.SetTitle(title);
				dialog.SetMessage(message);
				dialog.SetView(view);
				dialog.SetCancelable(cancelable);
				for (int i = 0; i < 3; i++)
					if (texts[i] != null)
						dialog.SetButton((int)whiches[i], texts[i], handlers[i]);
				return dialog;
			}

			public AlertDialog Show() {
				var dialog = Create();
				dialog.Show();
				return dialog;
			}
		}
	}
}
