// Stand-in for Android.Runtime.JniHandleOwnership: how a Java handle is taken over (no meaning here).
namespace Android.Runtime {
	public enum JniHandleOwnership {
		DoNotTransfer = 0,
		TransferLocalRef = 1,
		TransferGlobalRef = 2
	}
}
