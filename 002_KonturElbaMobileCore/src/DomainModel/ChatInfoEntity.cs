/*
 * Storage table row, derived from OrganizationEntity, that holds a single chat info string.
 */
using Kontur.Elba.Mobile.Core.Storage;

namespace Kontur.Elba.Mobile.Core.DomainModel
{
    [Storage.Table(nameof(ChatInfoEntity))]
    public class ChatInfoEntity : OrganizationEntity
    {
        public ChatInfoEntity(){}

        public ChatInfoEntity(string chatInfo) => ChatInfo = chatInfo;

        public string ChatInfo { get; set; }
    }
}
