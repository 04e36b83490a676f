/*
 * Caches downloaded images as app-private files named after a SHA-1 hash of their URL.
 * LoadImageToCache downloads a URL once, within a 20-second limit linked to an optional caller
 * token. GetImageIfExists reads the bytes back and RemoveFromCache deletes the file. A file counts
 * as cached only when it exists and is non-empty, so a zero-length file is treated as missing and
 * downloaded again.
 */
namespace Kontur.Elba.Mobile.Core.MarketingContent
{
    using System;
    using System.IO;
    using System.Net;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    using Kontur.Elba.Mobile.Core.Helpers;
    using Kontur.Elba.Mobile.Core.Infrastructure;
    using Kontur.Elba.Mobile.Core.Logging;
    using Kontur.Elba.Mobile.Core.Network;
    using Kontur.Elba.Mobile.Core.Storage;

    public class InternetImagesCache : IInternetImagesCache
    {
        private readonly IFilesService filesService;

        private readonly IHasher hasher;

        private readonly ILog log;

        private readonly HttpClient httpClient;

        public InternetImagesCache(IHttpClientConstructor httpClientConstructor, IFilesService filesService, IHasher hasher, ILog log)
        {
            this.filesService = filesService;
            this.hasher = hasher;
            this.log = log;
            this.httpClient = httpClientConstructor.CreateHttpClient(new CookieContainer());
        }

        /// <summary>
        /// Returns null when the file is missing or empty; otherwise the whole file is read into
        /// memory at once.
        /// </summary>
        public byte[] GetImageIfExists(string url)
        {
            if (this.IsFileExists(url))
            {
                var fileName = this.FileNameGenerator(url);
                using (var file = this.filesService.Open(fileName, FileStorageMode.AppPrivate))
                {
                    var result = file.ReadToEnd();
                    return result;
                }
            }

            return null;
        }

        public async Task LoadImageToCache(string url, CancellationToken? cancellationTokenGlobal)
        {
            // URLs that IsFilled rejects and images already cached return at once, so repeated
            // calls for one URL download it only once.
            if (!url.IsFilled() || this.IsFileExists(url))
            {
                return;
            }

            var fileName = this.FileNameGenerator(url);
            try
            {
                //Не будем ждать больше 20 секунд загрузки одной картинки
                using (var timeoutTokenSource = new CancellationTokenSource(20 * 1000))
                {
                    CancellationToken linkedToken;
                    // Without a caller token only the timeout applies; with one, the linked token
                    // cancels on whichever comes first, the caller's cancellation or the 20
                    // seconds.
                    if (cancellationTokenGlobal.HasValue)
                    {
                        var linkedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationTokenGlobal.Value, timeoutTokenSource.Token);
                        linkedToken = linkedTokenSource.Token;
                    }
                    else
                    {
                        linkedToken = timeoutTokenSource.Token;
                    }
                    // Only a successful response is written out.
                    var response = await this.httpClient.GetAsync(url, linkedToken);
                    if (!response.IsSuccessStatusCode)
                    {
                        return;
                    }
                    // The file is created only after a success status, so failed responses leave
                    // no file behind.
                    var httpContentStream = await response.Content.ReadAsStreamAsync();
                    using (var writeStream = this.filesService.Create(fileName, FileStorageMode.AppPrivate))
                    {
                        // The response stream is copied into the file without holding the whole
                        // image in memory, and ConfigureAwait(false) lets the rest run on any
                        // thread.
                        await httpContentStream.CopyToAsync(writeStream).ConfigureAwait(false);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                //все нормально, так задумано
                return;
            }
            catch (Exception e)
            {
                // Errors other than cancellation are printed and rethrown unchanged, so the
                // provider's LoadImages decides how to log them.
                Console.WriteLine(e);
                throw;
            }
        }

        /// <summary>
        /// Errors are logged rather than thrown, so one failed delete does not stop the provider's
        /// cleanup loop over old images.
        /// </summary>
        public void RemoveFromCache(string url)
        {
            try
            {
                var fileName = this.FileNameGenerator(url);
                if (this.filesService.Exist(fileName, FileStorageMode.AppPrivate))
                {
                    this.filesService.Delete(fileName, FileStorageMode.AppPrivate);
                }
            }
            catch (Exception e)
            {
                log.Error("Удаляем картинки блога из кэша", e);
            }
        }

        private bool IsFileExists(string url)
        {
            var fileName = this.FileNameGenerator(url);
            // A file that exists but has a size of 0 counts as absent.
            return this.filesService.Exist(fileName, FileStorageMode.AppPrivate) && this.filesService.GetFileSize(fileName, FileStorageMode.AppPrivate) > 0;
        }

        private string FileNameGenerator(string url)
        {
            // Every method gets the file name here, so lookups, writes and deletes for one URL all
            // refer to the same file.
            return "internet_image_cache_" + this.hasher.GetSha1Hash(url);
        }
    }
}
