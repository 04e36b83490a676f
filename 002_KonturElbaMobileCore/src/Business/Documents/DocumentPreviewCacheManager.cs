/*
 * Serves preview images for documents and reconciliation acts through the FilePreviewCacheManager
 * base class, pairing each entity's id with a hash from DocumentPreviewCacheHasher so the base
 * cache can be looked up by id and checked against the current hash. Downloads go through the
 * printing API: GetPrintedResult requests a print of the entity and GetFileResult fetches a file
 * by id, both overriding base hooks. Document and act methods mirror each other; acts pass an
 * empty attached-image list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api.Printing;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.DomainModel.ReconciliationAct;
using Kontur.Elba.Mobile.Core.Files;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.Storage;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    public class DocumentPreviewCacheManager : FilePreviewCacheManager, IDocumentPreviewCacheManager
    {
        private readonly IDocumentPrintingApi printingApi;
        private readonly DocumentPreviewCacheHasher documentPreviewCacheHasher;

        public DocumentPreviewCacheManager(IDocumentPrintingApi printingApi, IOrganizationScope organizationScope, 
            DocumentPreviewCacheHasher documentPreviewCacheHasher, IFilesService filesService, ILog log) : base(organizationScope, filesService, log)
        {
            this.printingApi = printingApi;
            this.documentPreviewCacheHasher = documentPreviewCacheHasher;
        }

        public async Task<ServerFileStream[]> GetOrDownloadAndCacheDocumentAttachedImages(Document document, CancellationToken cancelation)
        {
            // With no attached images this returns an empty array at once, without computing the
            // hash or touching the cache.
            if(document.DocumentImages.IsEmpty())
                return Array.Empty<ServerFileStream>();

            return await GetOrDownloadAndCacheFileImageWithNames(document.Id, documentPreviewCacheHasher.GetDocumentHash(document),
                document.DocumentImages, cancelation);
        }

        public async Task<Stream[]> GetOrDownloadAndCacheDocumentImage(Document document, CancellationToken cancelation)
        {
            var imageStream = await GetOrDownloadAndCacheFileImageWithNames(document.Id, documentPreviewCacheHasher.GetDocumentHash(document), document.DocumentImages, cancelation);
            return imageStream.Select(x => x.Stream).ToArray();
        }

        public async Task<Stream[]> GetOrDownloadAndCacheDocumentImage(ReconciliationAct act, CancellationToken cancelation)
        {
            // Acts get an empty image id list, whereas documents pass their DocumentImages.
            var imageStream = await GetOrDownloadAndCacheFileImageWithNames(
                act.Id, 
                documentPreviewCacheHasher.GetDocumentHash(act), 
                new List<Guid>(),
                cancelation);
            return imageStream.Select(x => x.Stream).ToArray();
        }

        /// <summary>
        /// Checks by id only, so it can report cached images built from an older revision;
        /// HaveActualCache also compares the hash.
        /// </summary>
        public bool IsCacheDocumentImageAvailable(ReconciliationAct act)
        {
            return IsCacheFileImageAvailable(act.Id);
        }

        public bool IsCacheDocumentImageAvailable(Document document)
        {
            return IsCacheFileImageAvailable(document.Id);
        }

        /// <summary>
        /// Recomputes the hash, which queries items, contractors and bank accounts, and asks the
        /// base cache whether the entry for this id matches it.
        /// </summary>
        public bool HaveActualCache(Document document)
        {
            var hash = documentPreviewCacheHasher.GetDocumentHash(document);
            return TryGetFromCache(document.Id, hash, out _);
        }

        public bool HaveActualCache(ReconciliationAct act)
        {
            var hash = documentPreviewCacheHasher.GetDocumentHash(act);
            return TryGetFromCache(act.Id, hash, out _);
        }

        public override async Task<ServerFileResult> GetFileResult(Guid fileId, CancellationToken cancellationToken)
        {
            return await printingApi.GetFile(fileId, cancellationToken);
        }

        protected override async Task<PrintResult> GetPrintedResult(Guid fileId, CancellationToken cancellationToken)
        {
            return await printingApi.PrintDocument(fileId, cancellationToken);
        }
    }
}
