// Stand-in for Android.Runtime.IJavaObject (Mono.Android): an object with a (here only nominal) Java handle.
using System;

namespace Android.Runtime
{
	public interface IJavaObject : IDisposable
	{
		IntPtr Handle { get; }
	}
}
