/*
 * JSON body for a typing query: an issue id plus an askingAbout user type.
 */
using System;
using Newtonsoft.Json;

namespace Kontur.Elba.Mobile.Core.Chat.ChatData.Net
{
	public class ChatIsUserTypingMessagesRequest
	{
		[JsonProperty("issueId")]
		public Guid IssueId { get; set; }

		[JsonProperty("askingAbout")]
		public AskingAboutUserType AskingAbout { get; set; }
	}
}
