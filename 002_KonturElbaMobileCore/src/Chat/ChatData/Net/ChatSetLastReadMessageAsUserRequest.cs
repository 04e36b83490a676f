/*
 * JSON body with an issue id and a last read message id, sent under the lastReceivedMessageId key.
 */
using System;
using Newtonsoft.Json;

namespace Kontur.Elba.Mobile.Core.Chat.ChatData.Net
{
	public class ChatSetLastReadMessageAsUserRequest
	{
		[JsonProperty("issueId")]
		public Guid IssueId { get; set; }

		[JsonProperty("lastReceivedMessageId")]
		public Guid LastReadMessageId { get; set; }
	}
}
