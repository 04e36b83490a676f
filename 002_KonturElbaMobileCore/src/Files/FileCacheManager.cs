/*
 * Keeps local copies of server files in app-private storage, with one FileCache record per file in
 * the organization scope. A file counts as cached only when both its record and its stored file,
 * named by the file's Guid, exist. Subclasses supply the download through GetFileFromServer.
 * CacheFile always drops any earlier copy before writing, and ClearFileCache removes entries older
 * than the lifetime.
 */
using System;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.Storage;
 
namespace Kontur.Elba.Mobile.Core.Files
{
    public abstract class FileCacheManager
    {
        private readonly IOrganizationScope organizationScope;
        private readonly IFilesService filesService;
 
        protected FileCacheManager(IOrganizationScope organizationScope, IFilesService filesService)
        {
            this.organizationScope = organizationScope;
            this.filesService = filesService;
        }
 
        /// <summary>
        /// Lifetime checked by IsFileCacheTimeExpired; subclasses may override it.
        /// </summary>
        protected virtual int FileCacheLifetimeDays => 14;
 
        public async Task CacheFileIfNotCached(Guid fileId, CancellationToken cancellationToken, ServerFileResult
 fileResult = null)
        {
            // A cancelled token makes this return without caching and without throwing.
            if (IsFileCached(fileId) || cancellationToken.IsCancellationRequested)
                return;
 
            await CacheFile(fileId, cancellationToken, fileResult);
        }
 
        public async Task CacheFile(Guid fileId, CancellationToken cancellationToken, ServerFileResult fileResult = null)
        {
            // The old copy goes first, so a failed or cancelled download leaves the file uncached
            // rather than stale.
            DeleteFromCache(fileId);
            try
            {
                var file = fileResult ?? await GetFileFromServer(fileId, cancellationToken);
                var fileCache = new FileCache { FileId = fileId };
                using (var stream = filesService.Create(fileId.ToString(), FileStorageMode.AppPrivate))
                {
                    await file.Stream.CopyToAsync(stream);
                    // Rewinds the source so a caller-supplied fileResult can be read again after
                    // caching.
                    file.Stream.Position = 0;
                    // Saved only after the copy completes, so an exception during the copy leaves
                    // no record.
                    organizationScope.Save(fileCache);
                }
            }
            catch (TaskCanceledException)
            {
            }
            catch (OperationCanceledException)
            {
            }
        }
 
        public void ClearFileCache()
        {
            // ToArray snapshots the records so that deleting inside the loop does not alter the
            // sequence being enumerated.
            foreach (var fileCache in organizationScope.Select<FileCache>().ToArray())
            {
                if (IsFileCacheTimeExpired(fileCache))
                {
                    // fileCache.FileId is passed, as DeleteFromCache looks up by FileId.
                    DeleteFromCache(fileCache.FileId);
                }
            }
        }
 
        public bool IsFileCached(Guid fileId)
        {
            return organizationScope.Select<FileCache>().FirstOrDefault(x => x.FileId == fileId) != null
                   && filesService.Exist(fileId.ToString(), FileStorageMode.AppPrivate);
        }
 
        public void DeleteFromCache(Guid fileId)
        {
            var fileCache = organizationScope.Select<FileCache>().FirstOrDefault(x => x.FileId == fileId);
            // Without a record nothing is removed, even if a stored file with that name exists.
            if (fileCache == null)
                return;
            if (filesService.Exist(fileId.ToString(), FileStorageMode.AppPrivate))
                filesService.Delete(fileId.ToString(), FileStorageMode.AppPrivate);
            organizationScope.Delete(fileCache);
        }
 
        protected bool IsFileCacheTimeExpired(FileCache fileCache)
        {
            // Strictly greater, so with the default lifetime an entry exactly 14 days old is kept.
            return DateTime.Now - fileCache.Created > TimeSpan.FromDays(FileCacheLifetimeDays);
        }
 
        protected abstract Task<ServerFileResult> GetFileFromServer(Guid fileId, CancellationToken cancellationToken);
    }
}
