// Stand-in for Android.Runtime.JniHandleOwnership (Mono.Android): how a managed peer takes a Java handle.
namespace Android.Runtime
{
	public enum JniHandleOwnership
	{
		DoNotTransfer = 0,
		TransferLocalRef = 1,
		TransferGlobalRef = 2,
		DoNotRegister = 16,
	}
}
