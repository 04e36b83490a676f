// Stand-in for Android.Runtime.IJavaObject (Mono.Android): the mark of an object with a Java-side peer.
using System;

namespace Android.Runtime
{
	public interface IJavaObject : IDisposable
	{
	}
}
