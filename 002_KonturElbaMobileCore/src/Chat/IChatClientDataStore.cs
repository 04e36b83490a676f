using System;
using System.Collections.Generic;
using Kontur.Elba.Mobile.Core.Chat.ChatData;

namespace Kontur.Elba.Mobile.Core.Chat
{
    /// <summary>
    /// The chat as kept on the device: its messages and the state of the last chat.
    /// </summary>
    public interface IChatClientDataStore
    {
        ChatInfo LastChatInfo { get; set; }

        int UnreadMessagesCount { get; }

        /// <summary>
        /// Raised with the new count when it changes.
        /// </summary>
        event Action<int> UnreadMessagesCountChanged;

        bool HaveNoMessages { get; }

        /// <summary>
        /// Stores the message, or replaces the stored one with the same id. With a timestamp the
        /// message is stored as inserted at that time.
        /// </summary>
        void AddMessage(ChatMessageView message, long? insertTimestamp);

        void DeleteMessage(Guid id);

        void MarkAsRead(Guid? id);

        /// <summary>
        /// Up to count messages before the given one, oldest first; with no id, the newest ones.
        /// </summary>
        ChatMessageView[] GetMessagesAbove(int count, Guid? topMessageId);

        /// <summary>
        /// Up to count messages after the given one, oldest first.
        /// </summary>
        ChatMessageView[] GetMessagesBelow(int count, Guid lastMessageId);

        /// <summary>
        /// The user's messages whose sending failed.
        /// </summary>
        IEnumerable<ChatMessageView> GetAllNotSentMessages();
    }
}
