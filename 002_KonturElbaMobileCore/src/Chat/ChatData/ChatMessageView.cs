/*
 * Abstract base of every chat message: an id, a read flag and a date serialized as ISO text, plus
 * display-only flags such as StickingType that are excluded from JSON.
 */
using System;
using Kontur.Elba.Mobile.Core.Chat.ChatData.MessageContent;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.Helpers;
using Newtonsoft.Json;

namespace Kontur.Elba.Mobile.Core.Chat.ChatData
{
	public abstract class ChatMessageView
	{
		public abstract ChatMessageViewType Type { get; }

		protected ChatMessageView()
		{
			// A new message defaults to the current UTC time until a caller or deserialization
			// sets Date.
			Date = DateTime.UtcNow;
		}

		public Guid Id { get; set; }

		public bool MessageIsRead { get; set; }

		[JsonConverter(typeof(Newtonsoft.Json.Converters.IsoDateTimeConverter))]
		public DateTime Date { get; set; }

		[JsonIgnore]
		public bool LastWroteMessage { get; set; }

		[JsonIgnore]
		public bool ShowTopDateInMessage { get; set; }

		[JsonIgnore]
		public ChatMessageStickingType StickingType { get; set; }

		public override string ToString()
		{
			return $"{Id} {Date:t} {Type} LastWroteMessage: {LastWroteMessage} ShowTopDateInMessage: {ShowTopDateInMessage}";
		}
	}
}
