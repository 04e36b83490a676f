/*
 * JSON request for an issue's messages, with an optional last received message id.
 */
using System;
using Newtonsoft.Json;

namespace Kontur.Elba.Mobile.Core.Chat.ChatData.Net
{
	public class ChatGetMessagesRequest
	{
		[JsonProperty("issueId")]
		public Guid IssueId { get; set; }

		[JsonProperty("lastReceivedMessageId")]
		public Guid? LastReceivedMessageId { get; set; }
	}
}
