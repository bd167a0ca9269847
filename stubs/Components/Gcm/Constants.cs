// Stand-in for the Gcm.Client component's Constants: the GCM permission, intent actions and extras.
namespace Gcm.Client {
	public static class Constants {
		public const string PERMISSION_GCM_INTENTS = "com.google.android.c2dm.permission.SEND";
		public const string INTENT_FROM_GCM_REGISTRATION_CALLBACK = "com.google.android.c2dm.intent.REGISTRATION";
		public const string INTENT_FROM_GCM_MESSAGE = "com.google.android.c2dm.intent.RECEIVE";
		public const string EXTRA_REGISTRATION_ID = "registration_id";
	}
}
