// Stand-in for Android.OS.Environment (Mono.Android): the names of the standard shared folders.
namespace Android.OS
{
	public static class Environment
	{
		public static string DirectoryPictures
		{
			get { return "Pictures"; }
		}
	}
}
