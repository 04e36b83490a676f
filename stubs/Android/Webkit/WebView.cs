// Stand-in for Android.Webkit (Mono.Android): a web view that keeps its address and settings and runs its client's page callbacks on the UI thread; pages are neither fetched nor shown. Also MimeTypeMap and URLUtil.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Android.Webkit
{
	public interface IWebResourceRequest : IJavaObject
	{
		Android.Net.Uri Url { get; }
	}

	public class WebSettings : Java.Lang.Object
	{
		internal WebSettings()
		{
		}

		public bool JavaScriptEnabled { get; set; }

		public bool BuiltInZoomControls { get; set; }

		public bool DisplayZoomControls { get; set; } = true;

		public bool LoadWithOverviewMode { get; set; }

		public bool UseWideViewPort { get; set; }

		public bool SupportZoom { get; private set; } = true;

		public void SetSupportZoom(bool support)
		{
			SupportZoom = support;
		}
	}

	public class WebViewClient : Java.Lang.Object
	{
		public WebViewClient()
		{
		}

		public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
		{
			return false;
		}

		public virtual void OnPageStarted(WebView view, string url, Bitmap favicon)
		{
		}

		public virtual void OnPageCommitVisible(WebView view, string url)
		{
		}
	}

	public class WebView : AbsoluteLayout
	{
		WebViewClient client = new WebViewClient();
		readonly List<string> history = new List<string>();

		public WebView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Settings = new WebSettings();
		}

		public WebSettings Settings { get; }

		public string Url { get; private set; }

		public string OriginalUrl { get; private set; }

		public byte[] PostData { get; private set; }

		public void SetWebViewClient(WebViewClient client)
		{
			this.client = client ?? new WebViewClient();
		}

		public void LoadUrl(string url)
		{
			Load(url, null);
		}

		/// <summary>The pages before the current one are forgotten.</summary>
		public void ClearHistory()
		{
			history.RemoveRange(0, Math.Max(0, history.Count - 1));
		}

		public void PostUrl(string url, byte[] postData)
		{
			Load(url, postData);
		}

		/// <summary>The page goes to the link (a redirect or a tap in it): the client may take it over, else it loads.</summary>
		internal void FollowLink(string url)
		{
			if (!client.ShouldOverrideUrlLoading(this, new WebResourceRequest(Android.Net.Uri.Parse(url))))
				Load(url, null);
		}

		sealed class WebResourceRequest : Java.Lang.Object, IWebResourceRequest
		{
			public WebResourceRequest(Android.Net.Uri url)
			{
				Url = url;
			}

			public Android.Net.Uri Url { get; }
		}

		// The page starts and becomes visible on the UI thread's next turns, as a loaded page would.
		void Load(string url, byte[] postData)
		{
			Url = url;
			// The first address ever loaded stays as OriginalUrl here; the platform reports the
			// original address of the current page.
			if (OriginalUrl == null)
				OriginalUrl = url;
			PostData = postData;
			history.Add(url);
			var handler = new Handler(Looper.MainLooper);
			handler.Post(() =>
			{
				if (Url != url)
					return;
				client.OnPageStarted(this, url, null);
				handler.Post(() =>
				{
					if (Url != url)
						return;
					client.OnPageCommitVisible(this, url);
				});
			});
		}

	}

	public class MimeTypeMap : Java.Lang.Object
	{
		/// <summary>
		/// Only these extensions are known here, while the platform table holds many more; any
		/// other extension gives null.
		/// </summary>
		static readonly Dictionary<string, string> byExtension = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
		{
			{ "pdf", "application/pdf" },
			{ "jpg", "image/jpeg" },
			{ "jpeg", "image/jpeg" },
			{ "png", "image/png" },
			{ "gif", "image/gif" },
			{ "bmp", "image/bmp" },
			{ "webp", "image/webp" },
			{ "txt", "text/plain" },
			{ "html", "text/html" },
			{ "htm", "text/html" },
			{ "xml", "text/xml" },
			{ "csv", "text/comma-separated-values" },
			{ "doc", "application/msword" },
			{ "docx", "application/vnd.openxmlformats-officedocument.wordprocessingml.document" },
			{ "xls", "application/vnd.ms-excel" },
			{ "xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet" },
			{ "ppt", "application/vnd.ms-powerpoint" },
			{ "pptx", "application/vnd.openxmlformats-officedocument.presentationml.presentation" },
			{ "rtf", "application/rtf" },
			{ "zip", "application/zip" },
			{ "odt", "application/vnd.oasis.opendocument.text" },
			{ "ods", "application/vnd.oasis.opendocument.spreadsheet" },
		};

		MimeTypeMap()
		{
		}

		public static MimeTypeMap Singleton { get; } = new MimeTypeMap();

		public string GetMimeTypeFromExtension(string extension)
		{
			string mime;
			return extension != null && byExtension.TryGetValue(extension.TrimStart('.'), out mime) ? mime : null;
		}

		public string GetExtensionFromMimeType(string mimeType)
		{
			if (mimeType == null)
				return null;
			foreach (var pair in byExtension)
				if (string.Equals(pair.Value, mimeType, StringComparison.OrdinalIgnoreCase))
					return pair.Key;
			return null;
		}
	}

	public static class URLUtil
	{
		public static bool IsNetworkUrl(string url)
		{
			return IsHttpUrl(url) || IsHttpsUrl(url);
		}

		public static bool IsHttpUrl(string url)
		{
			return url != null && url.Length > 6 && url.StartsWith("http://", StringComparison.OrdinalIgnoreCase);
		}

		public static bool IsHttpsUrl(string url)
		{
			return url != null && url.Length > 7 && url.StartsWith("https://", StringComparison.OrdinalIgnoreCase);
		}
	}
}
