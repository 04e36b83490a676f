/*
 * JSON value pairing a replied-to message id with a content string.
 */
using System;
using Newtonsoft.Json;

namespace Kontur.Elba.Mobile.Core.Chat.ChatData.MessageContent
{
	public struct RepliedMessage
	{
		[JsonProperty("RepliedToId")]
		public Guid RepliedToId { get; set; }

		[JsonProperty("Content")]
		public string Content { get; set; }
	}
}
