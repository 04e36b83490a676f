using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.DomainModel.ReconciliationAct;
using Kontur.Elba.Mobile.Core.Storage;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    /// <summary>
    /// Preview pages of documents and reconciliation acts, and a document's attached images, served
    /// from the local cache or downloaded into it.
    /// </summary>
    public interface IDocumentPreviewCacheManager
    {
        Task<ServerFileStream[]> GetOrDownloadAndCacheDocumentAttachedImages(Document document, CancellationToken cancelation);

        Task<Stream[]> GetOrDownloadAndCacheDocumentImage(Document document, CancellationToken cancelation);

        Task<Stream[]> GetOrDownloadAndCacheDocumentImage(ReconciliationAct act, CancellationToken cancelation);

        bool IsCacheDocumentImageAvailable(ReconciliationAct act);

        bool IsCacheDocumentImageAvailable(Document document);

        bool HaveActualCache(Document document);

        bool HaveActualCache(ReconciliationAct act);

        Task<ServerFileResult> GetFileResult(Guid fileId, CancellationToken cancellationToken);
    }
}
