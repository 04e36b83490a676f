// Stand-in for Java.Lang.JavaSystem (java.lang.System in Mono.Android): the wall clock.
using System;

namespace Java.Lang
{
	public static class JavaSystem
	{
		public static long CurrentTimeMillis()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		}
	}
}
