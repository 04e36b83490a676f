/*
 * JSON request for an issue's unread count, with UserType sent under the askingAbout key.
 */
using System;
using Newtonsoft.Json;

namespace Kontur.Elba.Mobile.Core.Chat.ChatData.Net
{
	public class ChatGetUnreadMessagesCountRequest
	{
		[JsonProperty("issueId")]
		public Guid IssueId { get; set; }

		[JsonProperty("askingAbout")]
		public AskingAboutUserType UserType { get; set; }
	}
}
