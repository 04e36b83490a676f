/*
 * Storage table row, derived from OrganizationEntity, describing one chat message view: its insert
 * timestamp, view type, read flag and a data string.
 */
using Kontur.Elba.Mobile.Core.Chat;
using Kontur.Elba.Mobile.Core.Storage;

namespace Kontur.Elba.Mobile.Core.DomainModel
{
    [Storage.Table(nameof(ChatMessageViewEntity))]
    public class ChatMessageViewEntity : OrganizationEntity
    {
        public long InsertTimestamp { get; set; }

        public Chat.ChatData.ChatMessageViewType Type { get; set; }

        public bool MessageIsRead { get; set; }

        public string Data { get; set; }

        public ChatMessageViewEntity()
        {
        }
    }
}
