/*
 * Shares a letter attachment through the platform share flow. It checks that files can be shared,
 * and then, behind a wait window, makes sure the attachment is cached, clears old share files and
 * copies the cached bytes into the share folder under the attachment's name. The result carries
 * the copy's full path plus a text made of the subject and the file name.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.Files;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;

namespace Kontur.Elba.Mobile.Core.Business.Letters
{
    public class ShareLetterAttachmentService: ShareServiceBase
    {
        private readonly LetterAttachmentFileCacheManager letterAttachmentFileCacheManager;
        private readonly WaitWindowHelper waitWindowHelper;
        private readonly AnalyticsSender analyticsSender;

        public ShareLetterAttachmentService(LetterAttachmentFileCacheManager letterAttachmentFileCacheManager, IFilesService filesService, 
            WaitWindowHelper waitWindowHelper, AnalyticsSender analyticsSender)
            : base(filesService)
        {
            this.letterAttachmentFileCacheManager = letterAttachmentFileCacheManager;
            this.waitWindowHelper = waitWindowHelper;
            this.analyticsSender = analyticsSender;
        }

        public async Task<IActionResult> Share(Guid fileId, string fileName, string subject, CancellationToken? cancellationToken = null)
        {
            analyticsSender.Send("Letters", "Поделиться вложением");

            // This precheck runs before the wait window. When sharing is unavailable, the user
            // gets an alert and no download starts.
            if (!await FilesService.CanShareFile())
            {
                return new AlertActionResult($"Без доступа ко внешнему хранилищу приложение не может сохранить временный файл с вложением для отправки.");
            }

            return await waitWindowHelper.Wait(async () =>
            {
                // A download happens only when the attachment is not yet cached.
                if (!letterAttachmentFileCacheManager.IsFileCached(fileId))
                {
                    CancellationTokenSource source = null;
                    // With no caller token, the token comes from a new source that this code never
                    // cancels, so the download runs without limit.
                    if (!cancellationToken.HasValue)
                    {
                        source = new CancellationTokenSource();
                        cancellationToken = source.Token;
                    }
                    await letterAttachmentFileCacheManager.CacheFile(fileId, cancellationToken.Value);
                    // This check stops the share once the download returns if cancellation was
                    // requested, so no copy is made.
                    cancellationToken.Value.ThrowIfCancellationRequested();
                }

                // Old share files are removed before the new copy is written into the share
                // folder.
                DeleteOldFiles();

                var fullName = GetFileNameWithShareFolder(fileName);
                // The cached copy is opened by the id's string form and read fully into memory. It
                // is then written to a new file named after fileName, so the shared file carries a
                // readable name.
                using (var sourceStream = FilesService.Open(fileId.ToString(), FileStorageMode.AppPrivate))
                {
                    var bytes = sourceStream.ReadToEnd();
                    using (Stream targetStream = FilesService.Create(fullName, FileStorageMode.AppPrivate))
                    {
                        targetStream.Write(bytes, 0, bytes.Length);
                    }
                }
                // The share text is the subject, then CRLF, then the file name. For example,
                // "Report" and "a.pdf" give "Report\r\na.pdf".
                return ShareResult.ShareFile(FilesService.GetFullName(fullName, FileStorageMode.AppPrivate), subject + "\r\n" + fileName);
            }, "Готовим файл");
        }
    }
}
