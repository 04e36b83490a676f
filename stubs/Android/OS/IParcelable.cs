// Stand-in for Android.OS.IParcelable (Mono.Android): an object that can travel in an intent or bundle (here kept as is).
using Android.Runtime;

namespace Android.OS
{
	public interface IParcelable : IJavaObject
	{
	}
}
