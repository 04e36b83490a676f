// Stand-in for Android.Content.Res.AssetManager (Mono.Android): opens the app's assets (Assets/ embedded in the app assembly).
using System.IO;
using Android.Runtime;

namespace Android.Content.Res
{
	public sealed class AssetManager : Java.Lang.Object
	{
		internal AssetManager()
		{
		}

		public Stream Open(string fileName)
		{
			var stream = ResourceReader.OpenAsset(fileName);
			if (stream == null)
				throw new Java.IO.FileNotFoundException(fileName);
			return stream;
		}
	}
}
