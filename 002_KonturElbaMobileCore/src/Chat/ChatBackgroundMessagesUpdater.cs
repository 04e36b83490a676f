/*
 * Polls the chat client for the latest messages, optionally raises a push notification for them,
 * and tells the caller how soon to poll again. Cancellation is checked between steps by throwing
 * TaskCanceledException. The only state kept between calls is the time messages last arrived,
 * which decides between Frequent and Rarely polling.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Infrastructure;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Chat.ChatData;

namespace Kontur.Elba.Mobile.Core.Chat
{
    public class ChatBackgroundMessagesUpdater
    {
        private readonly IPinCodeService pinCodeService;
        private readonly ChatClient chatClient;
        private readonly PersistentAuthenticationContext authenticationContext;
        private readonly IChatMessagePushSender chatMessagePushSender;

        public ChatBackgroundMessagesUpdater(IPinCodeService pinCodeService, ChatClient chatClient,
            PersistentAuthenticationContext authenticationContext, IChatMessagePushSender chatMessagePushSender)
        {
            this.pinCodeService = pinCodeService;
            this.chatClient = chatClient;
            this.authenticationContext = authenticationContext;
            this.chatMessagePushSender = chatMessagePushSender;
        }

        /// <summary>
        /// The token comes from a local source that nothing cancels, so the cancellation checks
        /// never throw on this path.
        /// </summary>
        public Task<NextScheduleType> UpdateMessagesAsync(bool notifyNewMessages = true)
        {
            var tokenSource = new CancellationTokenSource();
            return UpdateMessagesAsync(tokenSource.Token, notifyNewMessages);
        }

        public async Task<NextScheduleType> UpdateMessagesAsync(CancellationToken token, bool notifyNewMessages = true)
        {
            var messages = await chatClient.GetLastMessagesIfCan(token);
            EnsureTokenNotCancelled(token);

            var isAuthenticated = authenticationContext.IsAuthenticated();
            // The timestamp moves only when messages arrive for an authenticated user; empty polls
            // leave it unchanged, so the quiet period keeps growing.
            if(!messages.IsEmpty() && isAuthenticated)
            {
                EnsureTokenNotCancelled(token);
                lastMessageTimeStamp = DateTime.UtcNow;
                if (notifyNewMessages)
                {
                    SendNewMessagesNotification(messages.ExtractTexts().ToArray(), messages.Last().Id);
                }
            }

            EnsureTokenNotCancelled(token);
            // With no issue, a closed chat or a signed-out user, polling stops whatever the
            // message timing.
            if (chatClient.ChatInfo?.IssueId == null || chatClient.ChatInfo.Closed || !isAuthenticated)
            {
                return NextScheduleType.Never;
            }
            return IsTimeExpired() ? NextScheduleType.Rarely : NextScheduleType.Frequent;
        }

        private static void EnsureTokenNotCancelled(CancellationToken token)
        {
            if (token.IsCancellationRequested)
            {
                throw new TaskCanceledException();
            }
        }

        private void SendNewMessagesNotification(string[] messagesTexts, Guid lastMessageId)
        {
            if (pinCodeService.IsWaitingPinCode)
                return;

            // When a pin code must be shown and the app is not in the foreground, the texts are
            // replaced by a fixed generic line; otherwise they are joined one per line, and an
            // empty body sends nothing.
            var isForeground = pinCodeService.NeedToShow() && !pinCodeService.IsForeground();
            var body = isForeground
                ? "Новое сообщение в чате"
                : messagesTexts.EmptyIfNull().JoinStrings(Environment.NewLine);
            if (body.IsNotFilled())
                return;
            chatMessagePushSender.Send("Чат с поддержкой", body, isForeground, lastMessageId);
        }

        private bool IsTimeExpired()
        {
            var now = DateTime.UtcNow;
            // Before any message has been seen this returns false, so polling stays Frequent; a
            // message 11 minutes ago gives true and Rarely.
            if (!lastMessageTimeStamp.HasValue)
            {
                return false;
            }
            return (now - lastMessageTimeStamp.Value).TotalMinutes > 10;
        }

        private DateTime? lastMessageTimeStamp = null;

        /// <summary>
        /// Aliases share values: None equals Never, Fast equals Frequent, and SlowTime equals
        /// Rarely.
        /// </summary>
        public enum NextScheduleType
        {
            Never,
            None = Never,
            Frequent,
            Fast = Frequent,
            Rarely,
            SlowTime = Rarely
        }
    }
}
