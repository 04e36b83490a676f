// Stand-in for Android.Support.V4.Content.FileProvider (Xamarin.Android.Support.Compat): shares app files as content:// URIs.
using Android.Content;

namespace Android.Support.V4.Content
{
	public class FileProvider : Java.Lang.Object
	{
		/// <summary>A content://authority/files/... URI for the file; the platform's content resolver opens it as that file.</summary>
		public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
		{
			var path = file.AbsolutePath;
			var uri = Android.Net.Uri.Parse("content://" + authority + "/files" + string.Join("/", System.Linq.Enumerable.Select(path.Split('/'), System.Uri.EscapeDataString)));
			ContentResolver.MapContent(uri, path);
			return uri;
		}
	}
}
