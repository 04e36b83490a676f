// Stand-in for Java.Net.URISyntaxException (Mono.Android): a string that can't be parsed as a URI.
namespace Java.Net
{
	public class URISyntaxException : Java.Lang.Exception
	{
		public URISyntaxException(string input, string reason) : base(reason + ": " + input)
		{
		}
	}
}
