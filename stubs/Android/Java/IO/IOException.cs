// Stand-in for Java.IO.IOException and FileNotFoundException (Mono.Android): Java I/O errors.
namespace Java.IO
{
	public class IOException : Java.Lang.Exception
	{
		public IOException()
		{
		}

		public IOException(string message) : base(message)
		{
		}
	}

	public class FileNotFoundException : IOException
	{
		public FileNotFoundException()
		{
		}

		public FileNotFoundException(string message) : base(message)
		{
		}
	}
}
