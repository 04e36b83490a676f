/*
 * Helpers for chat state and for the message list a chat screen shows. They decide whether a chat
 * is closed or waiting for a technician, build labels for file sizes, dates and send status, and
 * rework lists of message views: collapsing repeated system messages, setting sticking types and
 * marking the newest user message. SetStickingType and SetLastMessage put cloned copies back into
 * the list rather than editing the existing ones, so list slots may hold new objects afterwards.
 * BindBottomText depends on the LastWroteMessage flag that SetLastMessage sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
 using Kontur.Elba.Mobile.Core.Chat.ChatData;
 using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.Core.Chat
{
    public static class ChatHelpers
    {
        /// <summary>
        /// A null chat counts as expired, so callers need no separate null check.
        /// </summary>
        public static bool IsExpired(this ChatInfo chatInfo)
        {
            if (chatInfo == null || chatInfo.Closed)
                return true;
            return false;
        }

        /// <summary>
        /// True only for a non-null chat that is neither closed nor paused and has no connected
        /// technician. A null chat gives false here, while IsExpired gives true for it.
        /// </summary>
        public static bool IsInTechnicianSearching(this ChatInfo chatInfo)
        {
            var technicianInfo = chatInfo?.TechnicianInfo;
            if (chatInfo != null && !chatInfo.Closed && !chatInfo.Paused && (technicianInfo == null || !technicianInfo.Connected))
                return true;
            return false;
        }

        /// <summary>
        /// Evaluated lazily through yield, so nothing runs until enumeration. Technician text
        /// messages yield their text, technician file messages yield a fixed label, and every other
        /// message type is skipped.
        /// </summary>
        public static IEnumerable<string> ExtractTexts(this ChatMessageView[] messages)
        {
            foreach (var message in messages)
            {
                switch (message)
                {
                    case ChatTechnicianMessageView technicianMessage:
                        yield return technicianMessage.Text;
                        break;
                    case ChatTechnicianFileMessageView _:
                        yield return "📁 Файл";
                        break;
                }
            }
        }

        /// <summary>
        /// Walks backwards so RemoveAt only shifts items already visited. Each system message whose
        /// text equals the system message just before it is dropped, so a run collapses to its
        /// first item. For example, three system messages all reading "a" with startIndex 0: i=2 is
        /// removed, then i=1 is removed, leaving one. The item at startIndex is never removed; it
        /// is only compared against.
        /// </summary>
        public static void RemoveDuplicateSystemMessage(List<ChatMessageView> messages, int startIndex = 0)
        {            
            if (messages.Count < 2)
                return;

            if (startIndex < 0) 
                startIndex = 1;

            for (int i = messages.Count - 1; i > startIndex; i--)
            {
                var messageCur = messages[i] as ChatSystemMessageView;
                if (messageCur == null)
                    continue;

                var messagePrev = messages[i - 1] as ChatSystemMessageView;
                if (messagePrev == null)
                    continue;
                
                if (messageCur.Text == messagePrev.Text)
                    messages.RemoveAt(i);                
            }
        }

        /// <summary>
        /// Check hide avatar and tail in message column
        /// </summary>
        public static bool HasAvatarAndTail(this ChatMessageView message)
        {
            return message.StickingType == ChatMessageStickingType.Bottom ||
                   message.StickingType == ChatMessageStickingType.None;
        }

        /// <summary>
        /// Divides by 1024 at each step. 500 gives "500 B", 1536 gives "1.5 KB" and 2097152 gives
        /// "2.0 MB". F1 uses the current culture, so the decimal separator may be a comma. Anything
        /// from 1024 KB upward stays in MB.
        /// </summary>
        public static string FormatFileSize(double bytes)
        {
            if (bytes < 1024)
                return $"{bytes} B";

            double kiloBytes = bytes / 1024.0;
            if (kiloBytes < 1024)
                return $"{kiloBytes:F1} KB";

            double megaBytes = kiloBytes / 1024.0;
            return $"{megaBytes:F1} MB";
        }

        /// <summary>
        /// Binder for footer message column
        /// </summary>
        public static BindBottomTextResult BindBottomText(ChatMessageView message)
        {
            var lastWroteMessage = message.LastWroteMessage;
            // Error is checked first, so a failed message shows only the error marker and no text.
            if (IsError(message))
            {
                return new BindBottomTextResult
                {
                    ShowUnderMessage = false,
                    ShowError = true,
                };
            }

            var result = new BindBottomTextResult
            {
                ShowUnderMessage = true,
                ShowError = false,
            };

            // A message that is still sending shows the sending label whether or not it is the
            // last one.
            if (IsSending(message))
            {
                result.UnderMessageText = "Отправка…";
                return result;
            }

            // A timestamp appears only under the user message that SetLastMessage flagged as the
            // newest.
            if (!lastWroteMessage || !IsUserMessage(message.Type))
            {
                result.ShowUnderMessage = false;
                return result;
            }
            result.UnderMessageText = FormatDateTime(message.Date);

            return result;
        }
        
        
        public static string GetChatRatingMessageText(this ChatRatingMessageView chatRatingMessage)
        {
            return $"Пожалуйста, оцените ответ консультанта {chatRatingMessage.Name}";
        }
        
        
        /// <summary>
        /// An endIndex of 0 means the end of the list, and a value past the end is clamped to it.
        /// So with 5 messages, startIndex -2 and endIndex 0 recalculate indexes 0 to 4.
        /// </summary>
        public static void SetStickingType(List<ChatMessageView> messages, int startIndex = 0, int endIndex = 0)
        {
            if (startIndex < 0)
                startIndex = 0;

            if (endIndex == 0)
                endIndex = messages.Count - 1;

            if (endIndex >= messages.Count)
                endIndex = messages.Count - 1;

            for (var i = startIndex; i <= endIndex; i++)
            {
                var stickingType = ChatMessageStickingTypeCalculator.GetStickingType(i, messages);
                var item = messages[i];
                // Items whose sticking type is unchanged keep their original object.
                if (stickingType == item.StickingType)
                    continue;

                // The clone replaces the item in the list, so the original object is left
                // unchanged.
                var newItem = (ChatMessageView) SimpleObjectCopier.Clone(item, item.GetType());
                newItem.StickingType = stickingType;
                messages[i] = newItem;
            }
        }

        /// <summary>
        /// Finds the last User or UserFile message and sets its flag directly. Every other flagged
        /// item is replaced by a clone with the flag cleared. If there is no user message, no flags
        /// change at all.
        /// </summary>
        public static void SetLastMessage(List<ChatMessageView> messages)
        {
            var item = messages.LastOrDefault(x => x.Type == ChatMessageViewType.User || x.Type == ChatMessageViewType.UserFile);
            if (item == null)
                return;

            item.LastWroteMessage = true;

            for (var i = 0; i < messages.Count; i++)
            {
                var itemLoop = messages[i];
                if (itemLoop.LastWroteMessage && itemLoop.Id != item.Id)
                {
                    var newItemLoop = (ChatMessageView) SimpleObjectCopier.Clone(itemLoop, itemLoop.GetType());
                    newItemLoop.LastWroteMessage = false;
                    messages[i] = newItemLoop;
                }                
            }
        }

        /// <summary>
        /// Index 0 is skipped because it has no previous message. From there on,
        /// ShowTopDateInMessage is set when a message's calendar day differs from the previous
        /// one's. This compares the Date values as stored, without the local-time conversion the
        /// formatters use.
        /// </summary>
        public static void SetShowTopDateInMessage(List<ChatMessageView> messages, int fromWhatItemSearch)
        {
            for (int i = fromWhatItemSearch; i < messages.Count; i++)
            {
                if (i < 1)
                    continue;

                var currentMessage = messages[i];
                var previousMessage = messages[i - 1];
                if (currentMessage == null || previousMessage == null)
                {
                    messages[i].ShowTopDateInMessage = false;
                    return;
                }
                
                messages[i].ShowTopDateInMessage = currentMessage.Date.Date != previousMessage.Date.Date;
            }
        }

        /// <summary>
        /// Only user text and user file messages have a send state, so every other type reports
        /// false here and in IsSending.
        /// </summary>
        public static bool IsError(this ChatMessageView message)
        {
            if (message is ChatUserFileMessageView userFileMessageView)
                return userFileMessageView.MessageSendType == MessageSendType.Error;
            if (message is ChatUserMessageView userMessageView)
                return userMessageView.MessageSendType == MessageSendType.Error;
            return false;
        }

        /// <summary>
        /// Changes the message in place, unlike the list helpers that clone.
        /// </summary>
        public static void SetError(this ChatMessageView message)
        {
            if (message is ChatUserFileMessageView userFileMessageView)
                userFileMessageView.MessageSendType = MessageSendType.Error;
            if (message is ChatUserMessageView userMessageView)
                userMessageView.MessageSendType = MessageSendType.Error;
        }

        public static bool IsSending(this ChatMessageView message)
        {
            if (message is ChatUserFileMessageView userFileMessageView)
                return userFileMessageView.MessageSendType == MessageSendType.Sending;
            if (message is ChatUserMessageView userMessageView)
                return userMessageView.MessageSendType == MessageSendType.Sending;
            return false;
        }

        public static bool IsUserMessage(ChatMessageViewType messageType)
        {
            return messageType == ChatMessageViewType.User ||
                   messageType == ChatMessageViewType.UserFile;
        }

        /// <summary>
        /// Converts to local time and picks a format by how recent the message is. A message from
        /// today gives "14:05". One from earlier this year gives day, short month name and time.
        /// Older ones also include the year.
        /// </summary>
        public static string FormatDateTime(DateTime messageTimeUtc)
        {
            var now = DateTime.Now;
            var messageTimeLocal = messageTimeUtc.ToLocalTime();
            var time = messageTimeLocal.ToString("HH:mm");
            if (now.Date == messageTimeLocal.Date)
                return time;

            var monthName = DateTimeHelpers.GetMonthNameGenetiveShort(messageTimeLocal);
            if (now.Year == messageTimeLocal.Year)
                return $"{messageTimeLocal.Day} {monthName}, {time}";
            return $"{messageTimeLocal.Day} {monthName} {messageTimeLocal.Year}, {time}";
        }

        /// <summary>
        /// Uses the same recency rules as FormatDateTime but with the full month name and no time.
        /// Today's date gets a fixed prefix.
        /// </summary>
        public static string FormatDate(DateTime messageTimeUtc)
        {
            var now = DateTime.Now;
            var messageTimeLocal = messageTimeUtc.ToLocalTime();
            var monthName = DateTimeHelpers.GetMonthNameGenetive(messageTimeLocal);
            if (now.Date == messageTimeLocal.Date)
                return $"Сегодня, {messageTimeLocal.Day} {monthName}";
            if (now.Year == messageTimeLocal.Year)
                return $"{messageTimeLocal.Day} {monthName}";
            return $"{messageTimeLocal.Day} {monthName} {messageTimeLocal.Year}";
        }
        
        public static string GetFullFilePath(this ChatFileView chatFileView)
        {
            return GetFullFilePath(chatFileView.Id, chatFileView.ChatFile.OriginalFileName);
        }

        /// <summary>
        /// Builds "chat/{id}/{name}" with the file name first passed through ClearFileName.
        /// </summary>
        public static string GetFullFilePath(this Guid id, string fileName)
        {
            return $"chat/{id}/{Files.FileHelpers.ClearFileName(fileName)}";
        }
    }

    /// <summary>
    /// Result of BindBottomText. ShowError and ShowUnderMessage are never both true.
    /// UnderMessageText is set only when ShowUnderMessage is true.
    /// </summary>
    public class BindBottomTextResult
    {
        public bool ShowUnderMessage { get; set; }

        public bool ShowError { get; set; }

        public string UnderMessageText { get; set; }
    }
}
