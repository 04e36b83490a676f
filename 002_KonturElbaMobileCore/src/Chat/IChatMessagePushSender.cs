using System;

namespace Kontur.Elba.Mobile.Core.Chat
{
    /// <summary>
    /// Shows a notification about new chat messages.
    /// </summary>
    public interface IChatMessagePushSender
    {
        void Send(string title, string text, bool hasPinCode, Guid lastMessageId);
    }
}
