/*
 * JSON body that sets the user's display name for an issue.
 */
using System;
using Newtonsoft.Json;

namespace Kontur.Elba.Mobile.Core.Chat.ChatData.Net
{
	public class ChatSetUserNameRequest
	{
		[JsonProperty("issueId")]
		public Guid IssueId { get; set; }

		[JsonProperty("name")]
		public string Name { get; set; }

	}
}
