/*
 * JSON body for sending text to an issue under a new message id set by the caller.
 */
using System;
using Newtonsoft.Json;

namespace Kontur.Elba.Mobile.Core.Chat.ChatData.Net
{
	public class ChatSendMessageRequest
	{
		[JsonProperty("newMessageId")]
		public Guid Id { get; set; }

		[JsonProperty("issueId")]
		public Guid IssueId { get; set; }

		[JsonProperty("newMessage")]
		public string NewMessage { get; set; }
	}
}
