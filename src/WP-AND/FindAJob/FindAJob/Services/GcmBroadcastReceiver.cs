/*
 * Declares the broadcast receiver for GCM registration, retry and receive intents, accepted only
 * from senders that hold the GCM intents permission, and pairs it with GcmService through its
 * generic base.
 */
using System;
using Android.Content;
using Android.App;
using Gcm.Client;

namespace com.lanvoto.app.Services
{
	[IntentFilter(new String[] { "com.google.android.c2dm.intent.REGISTRATION" }, Categories = new String[]{"@PACKAGE_NAME@"})]
	[IntentFilter(new String[] { "com.google.android.gcm.intent.RETRY" }, Categories = new String[]{"@PACKAGE_NAME@"})]
	[IntentFilter(new String[] { "com.google.android.c2dm.intent.RECEIVE" }, Categories = new String[]{"@PACKAGE_NAME@"})]
	[BroadcastReceiver(Permission = Gcm.Client.Constants.PERMISSION_GCM_INTENTS)]
	public class GcmBroadcastReceiver : GcmBroadcastReceiverBase<GcmService>
	{
		// Same array object as GcmConstants.SenderIDs; GcmService passes it to its base
		// constructor.
		public static string[] SENDER_IDS = GcmConstants.SenderIDs;

		public GcmBroadcastReceiver()
		{
		}
	}

	public static class GcmConstants {
		/// <summary>The google API Console "Project Number", formally our "Sender ID"</summary>
		public static string[] SenderIDs = new string[] { "YOUR_GCM_SENDER_ID" };
	}
}
