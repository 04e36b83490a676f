/*
 * Sends attached image files to the MobileEditDocument/UploadImages endpoint in a single request
 * and returns the Guid array from the response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Mobile.Core.Storage;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    public class DocumentsImagesApi : IDocumentsImagesApi
    {
        private readonly IElbaEndpoint elba;

        public DocumentsImagesApi(IElbaEndpoint elba)
        {
            this.elba = elba;
        }

        /// <summary>
        /// Each attachment is wrapped as an HttpFile from its bytes and file name. The optional
        /// token is passed on to ExecuteAsync.
        /// </summary>
        public async Task<Guid[]> LoadImages(IEnumerable<FileAttachResult> files, CancellationToken? cancellationToken = null)
        {
            var httpFiles = files.Select(x => new HttpFile(x.Bytes, x.FileName)).ToArray();
            return await elba.PostTo("MobileEditDocument/UploadImages")
                .WithFiles(httpFiles)
                .ExecuteAsync<Guid[]>(cancellationToken);
        }
    }
}
