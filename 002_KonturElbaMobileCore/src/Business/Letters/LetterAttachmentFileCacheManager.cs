/*
 * Supplies the download step for a general file cache. The base class drives the caching, and this
 * subclass only says how to get a file's content from the server: it asks the letter attachments
 * API for the file by id and passes cancellation straight through.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api.Letters;
using Kontur.Elba.Mobile.Core.Files;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Logging;

namespace Kontur.Elba.Mobile.Core.Business.Letters
{
    public class LetterAttachmentFileCacheManager : FileCacheManager
    {
        private readonly ILetterAttachmentsApi letterAttachmentsApi;

        public LetterAttachmentFileCacheManager(IOrganizationScope organizationScope, IFilesService filesService, ILetterAttachmentsApi letterAttachmentsApi) : base(organizationScope, filesService)
        {
            this.letterAttachmentsApi = letterAttachmentsApi;
        }

        protected override async Task<ServerFileResult> GetFileFromServer(Guid fileId, CancellationToken cancellationToken)
        {
            return await letterAttachmentsApi.GetFile(fileId, cancellationToken);
        }
    }
}
