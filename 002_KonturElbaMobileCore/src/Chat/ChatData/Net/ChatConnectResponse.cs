/*
 * JSON reply to a connect call, carrying the issue id and the drive user id.
 */
using System;
using Newtonsoft.Json;

namespace Kontur.Elba.Mobile.Core.Chat.ChatData.Net
{
	public class ChatConnectResponse
	{
		[JsonProperty("issueId")]
		public Guid IssueId { get; set; }

		[JsonProperty("driveUserId")]
		public Guid DriveUserId { get; set; }
	}
}
