/*
 * Keeps a status record for one document, linked by DocumentId, with a caption and an optional
 * sent date. Define indexes it both by OrganizationId with DocumentId and by DocumentId alone.
 */
using System;
using Kontur.Elba.Mobile.Core.Storage;
using static Kontur.Elba.Mobile.Core.Storage.IndexFactory;

namespace Kontur.Elba.Mobile.Core.DomainModel.Documents
{
    [Table("DocumentDiadocStatus")]
    public class DocumentDiadocStatus : OrganizationEntity, IDefineIndexes<DocumentDiadocStatus>
    {
        public Guid DocumentId { get; set; }
        public string StatusCaption { get; set; }
        public DateTime? SentDate { get; set; }

        public void Define(IndexBuilder<DocumentDiadocStatus> builder)
        {
            builder.Index(x => x.OrganizationId, x => x.DocumentId);
            builder.Index(x => x.DocumentId);
        }
    }
}
