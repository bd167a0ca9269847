// Stand-in for the support library's NotificationCompat.Builder: builds an Android.App.Notification.
using Android.App;
using Android.Content;

namespace Android.Support.V4.App {
	public partial class NotificationCompat {
		public partial class Builder : Java.Lang.Object {
			readonly Notification n = new Notification();

			public Builder(Context context) {
			}

			public Builder SetContentTitle(string title) {
				n.Title = title;
				return this;
			}

			public Builder SetContentText(string text) {
				n.Text = text;
				return this;
			}

			public Builder SetSmallIcon(int icon) {
				n.Icon = icon;
				return this;
			}

			public Builder SetAutoCancel(bool autoCancel) {
				n.Flags = autoCancel ? n.Flags | NotificationFlags.AutoCancel : n.Flags & ~NotificationFlags.AutoCancel;
				return this;
			}

			public Builder SetContentIntent(PendingIntent intent) {
				n.ContentIntent = intent;
				return this;
			}

			public Builder SetSound(Android.Net.Uri sound) {
				n.Sound = sound;
				return this;
			}

			public Builder AddAction(int icon, string title, PendingIntent intent) {
				n.Actions.Add(new Notification.Action(icon, title, intent));
				return this;
			}

			/// <summary>
			/// Returns the same Notification on every call, so later setter calls change it too;
			/// the support library's build makes a new notification each time.
			/// </summary>
			public Notification Build() {
				return n;
			}
		}
	}
}
