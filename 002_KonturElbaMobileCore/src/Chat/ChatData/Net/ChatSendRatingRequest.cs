/*
 * JSON body that sends an integer value as a rating for one technician in an issue.
 */
using System;
using Newtonsoft.Json;

namespace Kontur.Elba.Mobile.Core.Chat.ChatData.Net
{
	public class ChatSendRatingRequest
	{
		[JsonProperty("issueId")]
		public Guid IssueId { get; set; }

		[JsonProperty("technicianId")]
		public Guid TechnicianId { get; set; }

		[JsonProperty("value")]
		public int Value { get; set; }
	}
}
