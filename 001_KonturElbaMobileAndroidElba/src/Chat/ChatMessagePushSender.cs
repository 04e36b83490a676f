/*
 * Shows the new chat message notification, whose tap opens the chat through
 * ChatBackgroundIntentsHandler. An inline reply action is offered only when hasPinCode is false.
 */
using System;
using Kontur.Elba.Mobile.AndroidElba.Keepers;
using Kontur.Elba.Mobile.AndroidElba.PushNotifications;
using Kontur.Elba.Mobile.Core.Chat;

namespace Kontur.Elba.Mobile.AndroidElba.Chat
{
	public class ChatMessagePushSender : IChatMessagePushSender
	{
		public void Send(string title, string text, bool hasPinCode, Guid lastMessageId)
		{
			var context = ContextKeeper.Instance.SafetyGet(ContextGet.StartService);
			// Without a stored context, nothing is shown.
			if (context == null) return;

			// The reply key and reply intent are both null together, so no half-configured reply
			// action is built.
			var directReplyPendingIntent = hasPinCode
				? null
				: ChatBackgroundIntentsHandler.GetDirectReplyPendingIntent(context, lastMessageId);

			StandardNotificationBuilder.Notification(new StandardNotificationBuilder.Data
			{
				Title = title,
				Text = text,
				PendingIntent = ChatBackgroundIntentsHandler.GetOpenChatPendingIntent(context),
				Sound = true,
				Vibrate = true,
				Context = context,
				Id = ChatBackgroundIntentsHandler.NEW_MESSAGE_NOTIFICATION_ID,
				DirectReplyKey = hasPinCode ? null : ChatBackgroundIntentsHandler.DIRECT_REPLY_RESULT,
				DirectReplyPendingIntent = directReplyPendingIntent
			});
		}
	}
}
