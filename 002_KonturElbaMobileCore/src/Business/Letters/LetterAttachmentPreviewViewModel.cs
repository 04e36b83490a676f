/*
 * Drives a screen that shows one letter attachment as page images and lets the user share it. Init
 * must run first: it stores the attachment id, file name and share subject that loading and
 * sharing read, and it sends a view event. LoadDataAsync fills ImagesStreams through the preview
 * cache manager, and the paging methods then slice that array for the viewer. A failed load closes
 * the screen with an alert, while a cancelled load leaves Loaded false.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.Analytics;

namespace Kontur.Elba.Mobile.Core.Business.Letters
{
	public class LetterAttachmentPreviewViewModel : ElbaViewModel, IAsynchronousModel, IInitableModel<LetterAttachmentPreviewViewModel.InitData>, IImagesPreviewModel
	{
        public class InitData
        {
            public InitData(Guid attachmentId, string attachmentFileName, string shareSubject)
            {
                AttachmentId = attachmentId;
                AttachmentFileName = attachmentFileName;
                ShareSubject = shareSubject;
            }

            public Guid AttachmentId { get; set; }
            public string AttachmentFileName { get; set; }
            public string ShareSubject { get; set; }
        }

        private readonly LetterAttachmentPreviewCacheManager letterAttachmentPreviewCacheManager;
        private readonly ShareLetterAttachmentService shareLetterAttachmentService;
        private readonly AnalyticsSender analyticsSender;
		private Guid attachmentId;
        private string attachmentFileName;
        private string shareSubject;

        public override string Title => string.Empty;
        public bool Loaded { get; set; }
		
        /// <summary>
        /// Starts as an empty array rather than null, so the paging methods work before a load
        /// completes.
        /// </summary>
        public Stream[] ImagesStreams { get; set; } = Array.Empty<Stream>();
		public int StartImageIndex => 0;
		public bool CanShare => true;

        public LetterAttachmentPreviewViewModel(
			LetterAttachmentPreviewCacheManager letterAttachmentPreviewCacheManager,
            ShareLetterAttachmentService shareLetterAttachmentService,
            AnalyticsSender analyticsSender)
		{
			this.letterAttachmentPreviewCacheManager = letterAttachmentPreviewCacheManager;
            this.shareLetterAttachmentService = shareLetterAttachmentService;
            this.analyticsSender = analyticsSender;
		}

        public void Init(InitData data)
        {
            attachmentId = data.AttachmentId;
            attachmentFileName = data.AttachmentFileName;
            shareSubject = data.ShareSubject;
            // Runs on every Init, so each opening of the screen sends one analytics event.
            analyticsSender.Send("Letters", "Просмотр вложения");
        }

        public async Task<IActionResult> LoadDataAsync(CancellationToken? cancellation)
		{
            CancellationTokenSource cancellationTokenSource = null;
            // When the caller passes no token, a local source supplies one, and only that locally
            // owned source is ever cancelled below.
            if (cancellation == null)
            {
                cancellationTokenSource = new CancellationTokenSource();
                cancellation = cancellationTokenSource.Token;
            }

            // This is reset before the download so that a reload shows the loading state again.
            Loaded = false;
			try
			{
				ImagesStreams = await letterAttachmentPreviewCacheManager.GetOrDownloadAndCacheAttachmentImage(attachmentId, attachmentFileName, cancellation.Value);
				Loaded = true;
				return new NoActionResult();
			}
			catch (TaskCanceledException)
			{
                // TaskCanceledException derives from OperationCanceledException, so this catch
                // takes it first. Both cancellation paths leave ImagesStreams untouched and Loaded
                // false.
                if (cancellationTokenSource != null && cancellation.Value.CanBeCanceled)
                    cancellationTokenSource.Cancel();
                return new NoActionResult();
			}
			catch (OperationCanceledException)
            {
                if (cancellationTokenSource != null && cancellation.Value.CanBeCanceled)
                    cancellationTokenSource.Cancel();
                return new NoActionResult();
			}
			catch (Exception)
			{
                // Any other failure ends the screen with a download-failed alert instead of
                // leaving an empty viewer.
                if (cancellationTokenSource != null && cancellation.Value.CanBeCanceled)
                    cancellationTokenSource.Cancel();
                return new CloseScreenAndShowAlertResult(new AlertData
				{
					Title = "Не получилось скачать вложение",
					Message = "Проверьте подключение к интернету. Если интернет работает, но вложение не скачивается, напишите в поддержку"
				});
			}
		}
		
        public Task<Stream[]> PaginateBucket(int startIndex, int count)
        {
            // This is a plain Skip/Take slice: with 5 streams, startIndex 3 and count 10 give the
            // last 2 streams, and a start past the end gives an empty array.
            return ImagesStreams.IsEmpty()
                    ? Array.Empty<Stream>().AsTask()
                    : ImagesStreams.Skip(startIndex).Take(count).ToArray().AsTask();
        }
		
        public string GetPaginatorText(int currentPage)
        {
            // Pages come in zero-based and are shown one-based: page 0 of 3 streams reads "1 из
            // 3".
            return ImagesStreams.Length == 0 ? string.Empty : $"{currentPage + 1} из {ImagesStreams.Length}";
        }

        public async Task<IActionResult> ShareAttachment()
        {
            return await shareLetterAttachmentService.Share(attachmentId, attachmentFileName, shareSubject);
        }
    }
}
