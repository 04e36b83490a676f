// Stand-in for Android.Provider.MediaStore, DocumentsContract and OpenableColumns (Mono.Android): the names of the media and document columns and actions.
using Android.Content;
using Android.Graphics;

namespace Android.Provider
{
	public static class MediaStore
	{
		public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
		public const string ExtraOutput = "output";

		public static class MediaColumns
		{
			public const string Id = "_id";
		}

		public static class Images
		{
			public static class ImageColumns
			{
				public const string Id = "_id";
			}

			public static class Media
			{
				public static Android.Net.Uri ExternalContentUri
				{
					get { return Android.Net.Uri.Parse("content://media/external/images/media"); }
				}

				public static Bitmap GetBitmap(ContentResolver cr, Android.Net.Uri url)
				{
					using (var stream = cr.OpenInputStream(url))
						return BitmapFactory.DecodeStream(stream);
				}

				public static class InterfaceConsts
				{
					public const string DisplayName = "_display_name";
					public const string MimeType = "mime_type";
					public const string DateModified = "date_modified";
				}
			}
		}
	}

	public static class DocumentsContract
	{
		/// <summary>True for a URI of a documents provider (content://…documents/document/…).</summary>
		public static bool IsDocumentUri(Context context, Android.Net.Uri uri)
		{
			// The context is ignored and only the path is checked; the real method also asks the
			// system whether the authority belongs to a documents provider.
			return uri != null && uri.Scheme == "content" && uri.Path != null && uri.Path.Contains("/document/");
		}

		public static class Document
		{
			public const string ColumnFlags = "flags";
			public const string ColumnMimeType = "mime_type";
		}
	}

	public static class OpenableColumns
	{
		public const string DisplayName = "_display_name";
		public const string Size = "_size";
	}
}
