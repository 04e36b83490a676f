/*
 * Runs the two actions attached to the new chat message notification on a background service:
 * opening the chat and sending an inline reply. The static helpers build the pending intents that
 * route those taps back here, each with its own action string and request code, and OnHandleIntent
 * dispatches on the action. Both paths get the dependency container through GetContainer, which
 * rebuilds it when it is missing. They then either navigate to a screen or call ChatClient.
 */
using System;
using Android.App;
using Android.Content;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure;
using Kontur.Elba.Mobile.AndroidElba.Keepers;
using Kontur.Elba.Mobile.AndroidElba.PushNotifications;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Business;
using Kontur.Elba.Mobile.Core.Chat;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Infrastructure;
using Kontur.Elba.Mobile.Core.Shared;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.AndroidElba.Chat
{
	[Service(Exported = false)]
	public class ChatBackgroundIntentsHandler : IntentService
	{
		public const int NEW_MESSAGE_NOTIFICATION_ID = 5678;

		private const int OPEN_CHAT = 0b1110001;
		private const int DIRECT_REPLY = 0b1110010;

		private const string OPEN_CHAT_ACTION = "com.kontur_elba.chat.open_chat";
		private const string DIRECT_REPLY_ACTION = "com.kontur_elba.chat.direct_reply";
		public const string DIRECT_REPLY_RESULT = "direct_reply_answer";

		private const string LAST_RECEIVED_MESSAGE_ID_KEY = "last_received_message";

		public static PendingIntent GetDirectReplyPendingIntent(Context context, Guid lastMessageId)
		{
			var intent = new Intent(context, typeof(ChatBackgroundIntentsHandler))
				.SetAction(DIRECT_REPLY_ACTION)
				.PutExtra(LAST_RECEIVED_MESSAGE_ID_KEY, lastMessageId.ToString());

			// UpdateCurrent keeps one pending intent for replies and overwrites its extra, so a
			// reply marks the newest message id as read.
			return PendingIntent.GetService(context, DIRECT_REPLY, intent, PendingIntentFlags.UpdateCurrent);
		}

		public static PendingIntent GetOpenChatPendingIntent(Context context)
		{
			var intent = new Intent(context, typeof(ChatBackgroundIntentsHandler))
				.SetAction(OPEN_CHAT_ACTION);

			return PendingIntent.GetService(context, OPEN_CHAT, intent, PendingIntentFlags.UpdateCurrent);
		}

		public static void CancelNotification(Context context)
		{
			StandardNotificationBuilder.CancelNotification(context, NEW_MESSAGE_NOTIFICATION_ID);
		}

		protected override void OnHandleIntent(Intent intent)
		{
			string action = intent?.Action;

			//при запуске сервиса в состоянии Kill получался краш, сделал как сказали в мс
			ContextKeeper.Instance.Save(this, ContextSave.Service);

			// Any other action, including a null intent, does nothing.
			switch (action)
			{
				case OPEN_CHAT_ACTION:
					OpenChat();
					return;

				case DIRECT_REPLY_ACTION:
					HandleDirectMessage(intent);
					return;
			}
		}

		private void HandleDirectMessage(Intent intent)
		{
			// The notification is cancelled first, so it disappears even when the reply is empty
			// or no client is available.
			CancelNotification(this);

			var answer = RemoteInput.GetResultsFromIntent(intent)?.GetCharSequence(DIRECT_REPLY_RESULT);
			if (answer.IsNotFilled())
				return;

			var client = GetContainer(this)?.Get<ChatClient>();
			if (client == null)
				return;

			client.SendMessage(answer);

			// Read status is sent only after the message, and only when the stored extra parses as
			// a Guid.
			if (Guid.TryParse(intent.GetStringExtra(LAST_RECEIVED_MESSAGE_ID_KEY), out var lastMessageId))
				client.NotifyMessageRead(lastMessageId);
		}

		private void OpenChat()
		{
			var container = GetContainer(this);
			// Signed-in users go straight to the chat screen in separate history; others are sent
			// to the prelogin screen with a reset.
			if (PersistentAuthenticationContext.IsAuthenticated(container))
			{
				var action = new GoToFullscreenActionResult(typeof(ChatViewModel), ScreenHistory.Separate);
				container?.Get<GoToActionExecutor>()?.Execute(action);
			}
			else
			{
				var goToAndReset = container?.Get<PreloginScreenHelper>();
				if (goToAndReset != null)
				{
					container?.Get<GoToActionExecutor>()?.Execute(goToAndReset.GoToAndReset());
				}
			}
		}

		private static SimpleContainer.IContainer GetContainer(Context context)
		{
			//При запуске из нотификации, если апп убит некорректно, то DI контейнер остается в старом состоянии, и в нем не оказывается контекста
			if (ElbaApplication.Container == null)
			{
				ContainerBuilder.Build(context, true);
			}

			return ElbaApplication.Container;
		}
	}
}
