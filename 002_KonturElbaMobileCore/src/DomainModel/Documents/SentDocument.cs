/*
 * Holds only a DocumentId beyond the OrganizationEntity fields. Define adds one composite index on
 * OrganizationId and DocumentId for looking up a document within an organization.
 */
using System;
using Kontur.Elba.Mobile.Core.Storage;
using static Kontur.Elba.Mobile.Core.Storage.IndexFactory;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.Core.DomainModel.Documents
{
    [Table("SentDocument")]
    public class SentDocument : OrganizationEntity, IDefineIndexes<SentDocument>
    {
        public Guid DocumentId { get; set; }

        public void Define(IndexBuilder<SentDocument> builder)
        {
            builder.Index(x => x.OrganizationId, x => x.DocumentId);
        }
    }
}
