/*
 * JSON request body listing the issue ids whose messages are wanted.
 */
using System;
using Newtonsoft.Json;

namespace Kontur.Elba.Mobile.Core.Chat.ChatData.Net
{
	public class ChatGetManyIssuesMessagesRequest
	{
		[JsonProperty("issuesIds")]
		public Guid[] IssuesIds { get; set; }
	}
}
