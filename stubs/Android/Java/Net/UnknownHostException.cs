// Stand-in for Java.Net.UnknownHostException (Mono.Android): a host name that does not resolve.
namespace Java.Net
{
	public class UnknownHostException : Java.IO.IOException
	{
		public UnknownHostException()
		{
		}
	}
}
