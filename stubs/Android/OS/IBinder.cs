// Stand-in for Android.OS.IBinder and Android.OS.Binder (Mono.Android): an opaque token (window tokens, service binders).
using Android.Runtime;

namespace Android.OS
{
	public interface IBinder : IJavaObject
	{
	}

	public class Binder : Java.Lang.Object, IBinder
	{
	}
}
