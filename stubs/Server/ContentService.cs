// Stand-in for the content service the app reads its articles and videos from (MarketingContent/ContentApi.cs): the feed of a small data file (content.json) and a blank placeholder (the printing's blank page) for every picture it names.
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace StubServer
{
	public partial class ServerState
	{
		/// <summary>The content service's feed (news, help articles, videos) as it sends it.</summary>
		public string ContentFeed { get; set; } = Resource("content.json");

		internal static string Resource(string name)
		{
			using (var reader = new StreamReader(typeof(ServerState).Assembly.GetManifestResourceStream("StubServer." + name)))
				return reader.ReadToEnd();
		}
	}

	public sealed partial class BackendServer
	{
		private const string ContentFeedPath = "/mobile/content";
		private const string ContentImagesPrefix = "/mobile/images/";

		/// <summary>
		/// The outside services the stand-in also plays, before the mobile API: the chat service under /Chat/, and the
		/// content service (the runner's hosts file sends its host here) with its feed and pictures.
		/// </summary>
		private Task ServeOutsideServicesAsync(HttpContext context, RequestDelegate next)
		{
			var path = context.Request.Path.Value ?? "";
			if (path.StartsWith(ChatPrefix, StringComparison.OrdinalIgnoreCase))
				return ServeChatAsync(context);
			if (path == ContentFeedPath && context.Request.Method == "GET")
			{
				string feed;
				lock (State)
					feed = State.ContentFeed;
				return WriteAnswerAsync(context, 200, System.Text.Encoding.UTF8.GetBytes(feed), "content");
			}
			if (path.StartsWith(ContentImagesPrefix, StringComparison.Ordinal) && context.Request.Method == "GET")
				return WriteAnswerAsync(context, 200, Printing.BlankPng(), path);
			return next(context);
		}
	}
}
