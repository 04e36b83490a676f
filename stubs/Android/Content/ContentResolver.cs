// Stand-in for Android.Content.ContentResolver and ContentUris (Mono.Android): opens and describes the files behind file:// and content:// URIs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content.Res;
using Android.Database;
using Android.OS;

namespace Android.Content
{
	public class ContentResolver : Java.Lang.Object
	{
		internal static readonly ContentResolver Instance = new ContentResolver();

		static readonly Dictionary<string, string> contentFiles = new Dictionary<string, string>();

		internal static void Reset()
		{
			lock (contentFiles)
				contentFiles.Clear();
		}

		internal ContentResolver()
		{
		}

		/// <summary>Makes a content:// URI stand for a local file (file providers and a runner that hands the app a picked file use it).</summary>
		internal static void MapContent(Android.Net.Uri uri, string path)
		{
			lock (contentFiles)
				contentFiles[uri.ToString()] = path;
		}

		/// <summary>The local file behind a URI, or null when none is known.</summary>
		internal static string LocalPath(Android.Net.Uri uri)
		{
			if (uri == null)
				return null;
			if (uri.Scheme == "file" || uri.Scheme == null)
				return uri.Path;
			lock (contentFiles)
			{
				string path;
				return contentFiles.TryGetValue(uri.ToString(), out path) ? path : null;
			}
		}

		public Stream OpenInputStream(Android.Net.Uri uri)
		{
			var path = LocalPath(uri);
			if (path == null || !File.Exists(path))
				throw new Java.IO.FileNotFoundException("No content provider: " + uri);
			return File.OpenRead(path);
		}

		public string GetType(Android.Net.Uri uri)
		{
			var path = LocalPath(uri);
			return path == null ? null : MimeTypes.Of(path);
		}

		public string[] GetStreamTypes(Android.Net.Uri uri, string mimeTypeFilter)
		{
			var type = GetType(uri);
			if (type == null)
				return null;
			return Matches(type, mimeTypeFilter) ? new[] { type } : null;
		}

		public AssetFileDescriptor OpenTypedAssetFileDescriptor(Android.Net.Uri uri, string mimeType, Bundle opts)
		{
			var path = LocalPath(uri);
			if (path == null || !File.Exists(path))
				throw new Java.IO.FileNotFoundException("No content provider: " + uri);
			return new AssetFileDescriptor(path);
		}

		static bool Matches(string type, string filter)
		{
			if (string.IsNullOrEmpty(filter) || filter == "*/*")
				return true;
			if (filter.EndsWith("/*", StringComparison.Ordinal))
				return type.StartsWith(filter.Substring(0, filter.Length - 1), StringComparison.Ordinal);
			return type == filter;
		}

		/// <summary>
		/// Rows for a URI: a file behind it gives one row with the openable/document columns (_display_name, _size, mime_type, flags, _id);
		/// a media collection gives no rows (the device has no pictures); any other URI gives null.
		/// </summary>
		public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
		{
			if (uri == null)
				return null;
			var path = LocalPath(uri);
			var columns = projection ?? new[] { "_display_name", "_size", "mime_type", "flags", "_id" };
			var rows = new List<object[]>();
			if (path != null && File.Exists(path))
			{
				var info = new FileInfo(path);
				var row = columns.Select(column =>
				{
					switch (column)
					{
						case "_display_name": return (object)info.Name;
						case "_size": return info.Length;
						case "mime_type": return MimeTypes.Of(path);
						// flags and _id are fixed at 0 for every file in this stub.
						case "flags": return 0;
						case "_id": return 0L;
						case "date_modified": return new DateTimeOffset(info.LastWriteTimeUtc).ToUnixTimeSeconds();
						default: return null;
					}
				}).ToArray();
				rows.Add(row);
				return new RowsCursor(columns, rows);
			}
			if (uri.Scheme == "content" && uri.Authority == "media")
				return new RowsCursor(columns, rows);
			return null;
		}
	}

	public static class ContentUris
	{
		public static Android.Net.Uri WithAppendedId(Android.Net.Uri contentUri, long id)
		{
			var text = contentUri.ToString();
			return Android.Net.Uri.Parse(text + (text.EndsWith("/", StringComparison.Ordinal) ? "" : "/") + id);
		}
	}

	internal static class MimeTypes
	{
		public static string Of(string path)
		{
			switch (Path.GetExtension(path).ToLowerInvariant())
			{
				case ".jpg":
				case ".jpeg": return "image/jpeg";
				case ".png": return "image/png";
				case ".gif": return "image/gif";
				case ".bmp": return "image/bmp";
				case ".webp": return "image/webp";
				case ".pdf": return "application/pdf";
				case ".txt": return "text/plain";
				case ".html":
				case ".htm": return "text/html";
				case ".xml": return "text/xml";
				case ".doc": return "application/msword";
				case ".docx": return "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
				case ".xls": return "application/vnd.ms-excel";
				case ".xlsx": return "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
				case ".zip": return "application/zip";
				default: return "application/octet-stream";
			}
		}
	}
}
