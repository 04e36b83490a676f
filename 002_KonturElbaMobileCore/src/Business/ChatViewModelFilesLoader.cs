/*
 * Downloads chat file attachments into app-private storage and decides whether a tapped file
 * should be opened or fetched. A single-permit semaphore serializes the storage-permission check
 * and every download, and the currentDownloadingFile field marks the one download in progress so
 * GetFileLoadingState can report Loading. NewMessages is invoked with the message when a download
 * starts, when it finishes and when it fails, so listeners can re-query its state. The batch
 * method checks permission once and then loads each file through the single-file path with the
 * check turned off.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Chat;
using Kontur.Elba.Mobile.Core.Chat.ChatData;
using Kontur.Elba.Mobile.Core.Chat.ChatData.MessageContent;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;

namespace Kontur.Elba.Mobile.Core.Business
{
    public class ChatViewModelFilesLoader
    {
        public ChatViewModelFilesLoader(IFilesService filesService, ChatClient chatClient,
            ICurrentPlatformDetector currentPlatformDetector, IDialogs dialogs)
        {
            this.platform = currentPlatformDetector.GetPlatform();
            this.filesService = filesService;
            this.chatClient = chatClient;
            this.dialogs = dialogs;
        }

        /// <summary>
        /// The in-progress check comes first, so a partly written file still reports Loading rather
        /// than Loaded.
        /// </summary>
        public ChatFileLoadingState GetFileLoadingState(ChatFileView fileMessage)
        {
            if (currentDownloadingFile.Equals(fileMessage.ChatFile))
                return ChatFileLoadingState.Loading;

            if (!FileDownloaded(fileMessage))
                return ChatFileLoadingState.NotLoaded;

            return ChatFileLoadingState.Loaded;
        }

        /// <summary>
        /// The permission check runs under the semaphore but releases it before the loop, because
        /// each LoadFileFromServerOrOpen call acquires the same non-reentrant SemaphoreSlim itself.
        /// Per-file results are discarded, and the first exception stops the remaining files.
        /// </summary>
        public async Task<IActionResult> LoadFilesFromServer(IEnumerable<ChatFileView> fileMessages)
        {
            var canShareFile = true;
            await fileLoaderSemaphore.WaitAsync();
            try
            {
                canShareFile = await filesService.CanShareFile();
            }
            finally
            {
                fileLoaderSemaphore.Release();
            }

            if (!canShareFile)
                return new AlertActionResult(PermissionNotGrantMessage);

            foreach (var fileMessage in fileMessages)
            {
                // false skips the per-file permission check already done above.
                await LoadFileFromServerOrOpen(fileMessage, false);
            }

            return new NoActionResult();
        }

        public async Task<IActionResult> LoadFileFromServerOrOpen(ChatFileView fileMessage, bool checkFilePermission = true)
        {
            await fileLoaderSemaphore.WaitAsync();
            try
            {
                // Files already on disk are never downloaded again. On iOS, images open in the
                // app's own fullscreen viewer, and any other file is opened by its full path.
                if (FileDownloaded(fileMessage))
                {
                    if (platform == MobilePlatform.Ios && fileMessage.IsImage)
                    {
                        var path = filesService.GetFullName(ChatHelpers.GetFullFilePath(fileMessage), FileStorageMode.AppPrivate);
                        return new GoToFullscreenActionResult(typeof(ChatImageViewModel), ScreenHistory.Push, path);
                    }
                        

                    return new OpenFileActionResult(GetFullFileName(fileMessage));
                }
                    

                // A recorded in-progress download makes this call a no-op instead of starting a
                // second one.
                if (!currentDownloadingFile.Equals(default(ChatFile)))
                    return NoActionResult.Instance;
                if (checkFilePermission)
                {
                    if (!await filesService.CanShareFile())
                        return new AlertActionResult(PermissionNotGrantMessage);
                }

                // Set before the first notification so that listeners calling GetFileLoadingState
                // see Loading.
                currentDownloadingFile = fileMessage.ChatFile;

                NewMessages?.Invoke(new ChatMessageView[] {fileMessage});

                var bytes = await chatClient.DownloadFile(fileMessage.ChatFile);

                using (var fileOpened = OpenStream(fileMessage))
                {
                    await fileOpened.WriteAsync(bytes, 0, bytes.Length);
                }

                // Cleared before the second notification so the state then resolves from the file
                // size, which gives Loaded.
                currentDownloadingFile = default(ChatFile);
                fileMessage.Bytes = bytes;

                NewMessages?.Invoke(new ChatMessageView[] {fileMessage});
                
                return NoActionResult.Instance;
            }
            catch (Exception)
            {
                // On any failure the marker is cleared so later downloads are not blocked, the
                // message is flagged as an error, and the exception is rethrown to the caller.
                currentDownloadingFile = default(ChatFile);
                fileMessage.LoadingState = ChatFileLoadingState.NotLoaded;
                ChatHelpers.SetError(fileMessage);
                NewMessages?.Invoke(new ChatMessageView[] {fileMessage});

                throw;
            }
            finally
            {
                // Runs on every path, including the early returns above.
                fileLoaderSemaphore.Release();
            }
        }

        /// <summary>
        /// A file counts as downloaded only if it exists with a size above zero, so an empty file
        /// is treated as not loaded.
        /// </summary>
        private bool FileDownloaded(ChatFileView fileMessage)
        {
            var filePath = ChatHelpers.GetFullFilePath(fileMessage.Id, fileMessage.ChatFile.OriginalFileName);
            return filesService.GetFileSize(filePath, FileStorageMode.AppPrivate) > 0;
        }

        private string GetFullFileName(ChatFileView fileMessage)
        {
            var filePath = ChatHelpers.GetFullFilePath(fileMessage.Id, fileMessage.ChatFile.OriginalFileName);
            return filesService.GetFullName(filePath, FileStorageMode.AppPrivate);
        }

        private Stream OpenStream(ChatFileView fileMessage)
        {
            return OpenStream(fileMessage.Id, fileMessage.ChatFile.OriginalFileName);
        }

        /// <summary>
        /// The storage path is built from the message id and the original file name, so two
        /// messages carrying the same file name do not overwrite each other.
        /// </summary>
        private Stream OpenStream(Guid id, string fileName)
        {
            var filePath = ChatHelpers.GetFullFilePath(id, fileName);
            return filesService.Create(filePath, FileStorageMode.AppPrivate);
        }

        private readonly IFilesService filesService;
        private readonly ChatClient chatClient; 
        private readonly IDialogs dialogs;
        public const string PermissionNotGrantMessage = "Без доступа ко внешнему хранилищу приложение не может загрузить файл";
        private readonly SemaphoreSlim fileLoaderSemaphore = new SemaphoreSlim(1);
        private ChatFile currentDownloadingFile;
        private readonly MobilePlatform platform;
        public Action<ChatMessageView[]> NewMessages { get; set; }
    }
}
