/*
 * JSON body for posting an uploaded file to an issue: the new message id, the file's link and its
 * original name.
 */
using System;
using Newtonsoft.Json;

namespace Kontur.Elba.Mobile.Core.Chat.ChatData.Net
{
	public class ChatSendFileAsUserRequest
	{
		[JsonProperty("issueId")]
		public Guid IssueId { get; set; }

		[JsonProperty("newMessageId")]
		public Guid Id { get; set; }

		[JsonProperty("fileLink")]
		public string FileLink { get; set; }

		[JsonProperty("originalFileName")]
		public string OriginalFileName { get; set; }
	}
}
