// Stand-in for Android.Content.Res.AssetFileDescriptor (Mono.Android): an open readable file of a content provider.
using System.IO;

namespace Android.Content.Res
{
	public class AssetFileDescriptor : Java.Lang.Object
	{
		readonly string path;

		internal AssetFileDescriptor(string path)
		{
			this.path = path;
		}

		public Stream CreateInputStream()
		{
			return File.OpenRead(path);
		}
	}
}
