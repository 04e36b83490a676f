/*
 * Caches page previews of a server file in app-private storage. Each page is a file named from the
 * file id and page index, and a FileImageCache record per id holds the hash, page count and page
 * names. On a miss or a hash change the old cache is removed. Previews are then fetched either by
 * printing the file and downloading every page or, when file ids are given, by downloading each
 * listed file through GetFileResult. The pages are written to storage, the record is saved, and
 * the pages are read back into memory streams. ClearFileImageCache purges records older than the
 * lifetime.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api.Printing;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Helpers;
 
namespace Kontur.Elba.Mobile.Core.Files
{
    public abstract class FilePreviewCacheManager
    {
        protected readonly IOrganizationScope OrganizationScope;
        protected readonly IFilesService FilesService;
        private readonly ILog log;
 
        protected FilePreviewCacheManager(IOrganizationScope organizationScope, IFilesService filesService, ILog log)
        {
            OrganizationScope = organizationScope;
            FilesService = filesService;
            this.log = log;
        }
 
        /// <summary>
        /// Used by IsFileCacheTimeExpired; subclasses may override it.
        /// </summary>
        protected virtual int FileImageCacheLifetimeDays => 7;
 
        /// <summary>
        /// Downloads one file; called for each id in the list passed to caching.
        /// </summary>
        public abstract Task<ServerFileResult> GetFileResult(Guid fileId, CancellationToken cancellationToken);
 
        /// <summary>
        /// Used when no file ids are given, to obtain the pages by printing.
        /// </summary>
        protected abstract Task<PrintResult> GetPrintedResult(Guid fileId, CancellationToken cancellationToken);
 
        public void DeleteFileImageCache(Guid id)
        {
            // Every record for the id is removed, not only the first, together with its page
            // files.
            var fileImageCaches = OrganizationScope.Select<FileImageCache>().Where(x => x.FileId == id).ToArray();
            if (fileImageCaches.IsEmpty())
                return;
            foreach (var fileImageCache in fileImageCaches)
            {
                DeleteFileImageCache(id, fileImageCache);
                OrganizationScope.Delete(fileImageCache);
            }
        }
 
        protected async Task<ServerFileStream[]> GetOrDownloadAndCacheFileImageWithNames(Guid id, 
            string fileHash, List<Guid> fileImages, CancellationToken cancellationToken)
        {
            FileImageCache fileImageCache;
            // A hit needs a record whose hash equals fileHash and whose page files all exist.
            if (!TryGetFromCache(id, fileHash, out fileImageCache))
            {
                fileImageCache = await CacheFile(id, fileHash, fileImages, cancellationToken);
            }
            FileImageCache storedFileImageCache;
            // Checked again because CacheFile swallows cancellation. In that case no record is
            // saved, this lookup fails, and an empty array is returned instead of a partial
            // result.
            if (!TryGetFromCache(id, fileHash, out storedFileImageCache))
                return new ServerFileStream[0];
 
            // Reads pages through fileImageCache, which is either the stored record on a hit or
            // the one CacheFile just saved.
            return LoadFromCache(id, fileImages, fileImageCache).ToArray();
        }
 
        protected bool IsCacheFileImageAvailable(Guid id)
        {
            var fileImageCache =
                OrganizationScope.Select<FileImageCache>().Where(x => x.FileId == id).FirstOrDefault();
 
            // Unlike TryGetFromCache, this ignores which hash is stored. Any non-null hash with
            // all page files present counts.
            return fileImageCache != null && fileImageCache.Hash != null && CheckCacheFileExist(id, fileImageCache);
        }
 
        protected bool TryGetFromCache(Guid id, string fileHash, out FileImageCache fileImageCache)
        {
            fileImageCache =
                OrganizationScope.Select<FileImageCache>().Where(x => x.FileId == id).FirstOrDefault();
            if (fileImageCache == null)
                return false;
            // Only the first record for the id is considered. On every false return the out value
            // is null.
            if (fileImageCache.Hash != fileHash || !CheckCacheFileExist(id, fileImageCache))
            {
                fileImageCache = null;
                return false;
            }
            return true;
        }
 
        private bool CheckCacheFileExist(Guid id, FileImageCache fileImageCache)
        {
            // A record with PageCount 0 always passes this check.
            for (var i = 0; i < fileImageCache.PageCount; i++)
            {
                if (!FilesService.Exist(GetCacheFileName(id, i), FileStorageMode.AppPrivate))
                    return false;
            }
            return true;
        }
 
        private async Task<List<ServerFileStream>> GetPreviewsFromServer(Guid id, List<Guid> fileImages, CancellationToken cancellationToken)
        {
            // An empty fileImages list selects printing; otherwise each listed id is downloaded
            // and the printer is not used.
            var previewsForCache = fileImages.Count == 0 
                ? await PrintAndGetPreviews(id, cancellationToken) 
                : await GetFileImagesResults(fileImages, cancellationToken);
            return previewsForCache;
        }
 
        private async Task<List<ServerFileStream>> GetFileImagesResults(IEnumerable<Guid> fileImages,
            CancellationToken cancellationToken)
        {
            var previewsForCache = new List<ServerFileStream>();
            foreach (var fileId in fileImages)
            {
                // Cancellation is checked between downloads and surfaces as
                // OperationCanceledException, which CacheFile swallows.
                cancellationToken.ThrowIfCancellationRequested();
 
                var result = await GetFileResult(fileId, cancellationToken);
                // The server's file name is what later ends up in the record's FilesNames.
                previewsForCache.Add(new ServerFileStream
                {
                    Stream = result.Stream,
                    ServerFileId = fileId,
                    FileName = result.FileName
                });
            }
            return previewsForCache;
        }
 
        private async Task<List<ServerFileStream>> PrintAndGetPreviews(Guid fileId, CancellationToken cancellationToken)
        {
            var previewsForCache = new List<ServerFileStream>();
            var printedFile = await GetPrintedResult(fileId, cancellationToken);
            for (var pageNum = 0; pageNum < printedFile.PagesCount; pageNum++)
            {
                cancellationToken.ThrowIfCancellationRequested();
                var stream = await printedFile.DownloadPage(pageNum, cancellationToken);
                // Printed pages get no server id; their name is the cache file name for that page.
                previewsForCache.Add(new ServerFileStream
                {
                    Stream = stream,
                    FileName = GetCacheFileName(fileId, pageNum)
                });
            }
            return previewsForCache;
        }
 
        private List<ServerFileStream> LoadFromCache(Guid id, List<Guid> fileImages, FileImageCache fileImageCache)
        {
            // The count is only a capacity hint. Pages that fail to load are skipped, so the list
            // can be shorter than PageCount.
            var previews = new List<ServerFileStream>(fileImageCache.PageCount);
            for (var i = 0; i < fileImageCache.PageCount; i++)
            {
                try
                {
                    var cacheFileName = GetCacheFileName(id, i);
                    using (var stream = FilesService.Open(cacheFileName, FileStorageMode.AppPrivate))
                    {
                        // Stays null when FilesNames has fewer entries than there are pages. When
                        // IsNotFilled holds for a stored name, the cache file name is used
                        // instead.
                        string fileName = null;
                        if (i < fileImageCache.FilesNames.Length)
                        {
                            fileName = fileImageCache.FilesNames[i];
                            if (fileName.IsNotFilled())
                                fileName = cacheFileName;
                        }
                        // Copied into memory so the returned stream stays readable after the using
                        // block disposes the storage stream.
                        var memoryStream = new MemoryStream();
                        stream.CopyTo(memoryStream);
                        memoryStream.Position = 0;
                        previews.Add(new ServerFileStream
                        {
                            Stream = memoryStream,
                            FileName = fileName,
                            ServerFileId = fileImages.GetSafeOrDefault(i)
                        });
                    }
                }
                catch (IOException ex)
                {
                    // An unreadable page is logged and skipped; later pages keep their own index
                    // for names and ids.
                    log.Warning("DocumentPreviewCacheManager -> LoadFromCache", ex);
                }
            }
            return previews;
        }
 
        private async Task<FileImageCache> CacheFile(Guid id, string fileHash, List<Guid> fileImages, CancellationToken cancellationToken)
        {
            // Built before the download so the hash is set. On cancellation it is returned
            // unsaved, with no pages.
            var fileImageCache = new FileImageCache { FileId = id, Hash = fileHash};
            // Old records and page files are removed first, so a cancelled refresh leaves nothing
            // cached for this id.
            DeleteFileImageCache(id);
            try
            {
                var previewsForCache = await GetPreviewsFromServer(id, fileImages, cancellationToken);
                // Files are written before the record is saved, so if writing throws, no record
                // points at the pages.
                SavePreviewsToLocalStorage(id, previewsForCache);
                fileImageCache.PageCount = previewsForCache.Count;
                fileImageCache.FilesNames = previewsForCache.Select(x => x.FileName).ToArray();
                OrganizationScope.Save(fileImageCache);
            }
            catch (TaskCanceledException)
            {
            }
            catch (OperationCanceledException)
            {
            }
            return fileImageCache;
        }
 
        private void SavePreviewsToLocalStorage(Guid id, List<ServerFileStream> previewsForCache)
        {
            // Page i is written under GetCacheFileName(id, i), the same name LoadFromCache and
            // CheckCacheFileExist read it back from.
            for (var i = 0; i < previewsForCache.Count; i++)
            {
                var cacheFileName = GetCacheFileName(id, i);
                using (var stream = FilesService.Create(cacheFileName, FileStorageMode.AppPrivate))
                {
                    previewsForCache[i].Stream.CopyTo(stream);
                }
            }
        }
 
        private void DeleteFileImageCache(Guid id, FileImageCache fileImageCache)
        {
            if (fileImageCache == null)
                return;
 
            // Deletes only page files up to the record's PageCount; the caller removes the record
            // itself.
            for (var i = 0; i < fileImageCache.PageCount; i++)
            {
                var fileName = GetCacheFileName(id, i);
                if (FilesService.Exist(fileName, FileStorageMode.AppPrivate))
                    FilesService.Delete(fileName, FileStorageMode.AppPrivate);
            }
        }
 
        private static string GetCacheFileName(Guid id, int page)
        {
            // For example, page 2 yields the Guid's default text followed by "_2". ClearPagesCache
            // builds the same format inline.
            var fileName = string.Format("{0}_{1}", id, page);
            return fileName;
        }
 
        protected void ClearPagesCache(FileImageCache docImgCache)
        {
            // For each page index it deletes the record and that page's file. With PageCount 0,
            // neither the record nor any file is touched here.
            for (var i = 0; i < docImgCache.PageCount; i++)
            {
                OrganizationScope.Delete(docImgCache);
                var filePath = string.Format("{0}_{1}", docImgCache.FileId, i);
                if (FilesService.Exist(filePath, FileStorageMode.AppPrivate))
                    FilesService.Delete(filePath, FileStorageMode.AppPrivate);
            }
        }
 
        protected bool IsFileCacheTimeExpired(FileImageCache fileImageCache)
        {
            // Strict comparison, so with the default lifetime an entry exactly 7 days old is kept.
            return DateTime.Now - fileImageCache.Created > TimeSpan.FromDays(FileImageCacheLifetimeDays);
        }
 
        public void ClearFileImageCache()
        {
            // Snapshots the records with ToArray because entries are deleted while iterating.
            foreach (var docImgCache in OrganizationScope.Select<FileImageCache>().ToArray())
            {
                if (IsFileCacheTimeExpired(docImgCache))
                {
                    // Removes all records and page files for that id; ClearPagesCache then works
                    // from the snapshot record.
                    DeleteFileImageCache(docImgCache.FileId);
                    ClearPagesCache(docImgCache);
                }
            }
        }
    }
}
