/*
 * JSON value carrying the id of an edited message and its new content.
 */
using System;
using Newtonsoft.Json;

namespace Kontur.Elba.Mobile.Core.Chat.ChatData.MessageContent
{
	public struct TechnicianEditedMessage
	{
		[JsonProperty("EditMessageId")]
		public Guid EditMessageId { get; set; }

		[JsonProperty("NewContent")]
		public string NewContent { get; set; }
	}
}
