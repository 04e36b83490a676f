/*
 * One message as read from the server's JSON: its id, creation time, type and content.
 */
using System;
using Newtonsoft.Json;

namespace Kontur.Elba.Mobile.Core.Chat.ChatData.Net
{
	public class ChatMessageResponse
	{
		[JsonProperty("id")]
		public Guid Id { get; set; }

		[JsonProperty("creationTime")]
		public DateTime CreationTime { get; set; }

		[JsonProperty("messageType")]
		public string TextMessageType
		{
			// Keeps the raw type string and also parses it into the enum, ignoring case, with None
			// for unknown values. Because the property is write-only, the raw string is read back
			// through RealTextMessageType.
			set
			{
				RealTextMessageType = value;
				MessageType = Enum.TryParse(value, true, out ChatMessageType msgType) ? msgType : ChatMessageType.None;
			}
		}
	
		public string RealTextMessageType { get; private set; }
		
		public ChatMessageType MessageType { get; private set; }

		[JsonProperty("content")]
		public string Content { get; set; }

		public override string ToString()
		{
			return $"{nameof(MessageType)}: {MessageType}, {nameof(Content)}: {Content}, {nameof(Id)}: {Id}, {nameof(CreationTime)}: {CreationTime}";
		}
	}
}
