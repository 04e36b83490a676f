using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Storage;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    /// <summary>
    /// Uploads images attached to a document and returns the ids the server gave them.
    /// </summary>
    public interface IDocumentsImagesApi
    {
        Task<Guid[]> LoadImages(IEnumerable<FileAttachResult> files, CancellationToken? cancellationToken = null);
    }
}
