/*
 * File message sent by the user. It starts as read, records how it was sent, and its UserFile type
 * sticks together with user text messages.
 */
using System;
using Kontur.Elba.Mobile.Core.Chat.ChatData.MessageContent;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.Helpers;
using Newtonsoft.Json;

namespace Kontur.Elba.Mobile.Core.Chat.ChatData
{
	public class ChatUserFileMessageView : ChatFileView
	{
		public override ChatMessageViewType Type => ChatMessageViewType.UserFile;

		public ChatUserFileMessageView(ChatFile chatFile) : base(chatFile)
		{
			MessageIsRead = true;
		}

		public MessageSendType MessageSendType { get; set; }
	}
}
