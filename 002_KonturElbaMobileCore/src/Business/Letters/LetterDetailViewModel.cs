/*
 * Shows one letter's details. Init loads the letter by id from the repository, marks it read and
 * flags the UI for an update. It then copies the formatted subject, fund name, date, status, text,
 * error text, attachments and replied-to letter into bindable properties. LoadDataAsync downloads
 * the previews and file of every attachment in parallel. All downloads share one cancellation
 * source, so a NetworkUnavailableException in any of them cancels the rest. AttachmentClick first
 * retries caching for that attachment, replacing the source if it was cancelled, then opens the
 * preview screen, shares the cached file or shows an alert; Init must run before LoadDataAsync,
 * since Attachments is null until then.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.DomainModel.Letters;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.Analytics;

namespace Kontur.Elba.Mobile.Core.Business.Letters
{
    public class LetterDetailViewModel : ElbaViewModel, IInitableModel<Guid>, IAsynchronousModel
    {
        /// <summary>
        /// Set only after the letter is found; used to build the browser reply link.
        /// </summary>
        private Guid letterId;
        /// <summary>
        /// Stays null unless the replied-to letter exists in the local repository, in which case
        /// GoToRepliedToLetter returns no action.
        /// </summary>
        private Guid? repliedToId;
        private bool isDemand;
        private readonly LetterRepository letterRepository;
        private readonly UIUpdatedMarker uiUpdatedMarker;
        private readonly INetworkAvailability networkAvailability;
        private readonly ElbaWebLinkHelper elbaWebLinkHelper;
        private readonly WaitWindowHelper waitWindowHelper;
        private readonly LetterAttachmentPreviewCacheManager letterAttachmentPreviewCacheManager;
        private readonly LetterAttachmentFileCacheManager letterAttachmentFileCacheManager;
        private readonly ShareLetterAttachmentService shareLetterAttachmentService;
        private readonly ILog log;
        private readonly AnalyticsSender analyticsSender;
        /// <summary>
        /// Shared by every attachment download on this screen; cancelled on the first network
        /// failure and replaced by RetryCacheAttachment once it has been cancelled.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

        public override string Title => IsIncoming ? "Входящее письмо" : "Исходящее письмо";
        public bool IsIncoming { get; private set; }
        public string Subject { get; private set; }
        public string FundName { get; private set; }
        public string DateString { get; private set; }
        public string Status { get; private set; }
        public string Text { get; private set; }
        public string ErrorText { get; private set; }
        public LetterAttachmentViewData[] Attachments { get; private set; }
        public string RepliedToLetterSubject { get; private set; }
        public string RepliedToLetterDateString { get; private set; }
        /// <summary>
        /// For a non-demand letter orDemandText is null, which interpolates as an empty string, so
        /// the sentence simply lacks the demand clause.
        /// </summary>
        public string ReplyText => $"Чтобы ответить на письмо{orDemandText}, <a href='#'>зайдите в Эльбу через браузер</a>";
        private string orDemandText => isDemand ? " или оплатить требование" : null;

        /// <summary>
        /// Text stays null when the body repeats the subject, so content can still be visible
        /// through attachments alone.
        /// </summary>
        public bool LetterContentVisible => Text.IsFilled() || LetterAttachmentsVisible;
        public bool LetterAttachmentsVisible => Attachments.IsEmpty() == false;

        public LetterDetailViewModel(LetterRepository letterRepository, UIUpdatedMarker uiUpdatedMarker, INetworkAvailability networkAvailability,
            ElbaWebLinkHelper elbaWebLinkHelper, WaitWindowHelper waitWindowHelper, LetterAttachmentPreviewCacheManager letterAttachmentPreviewCacheManager,
            LetterAttachmentFileCacheManager letterAttachmentFileCacheManager, ShareLetterAttachmentService shareLetterAttachmentService, ILog log,
            AnalyticsSender analyticsSender)
        {
            this.letterRepository = letterRepository;
            this.uiUpdatedMarker = uiUpdatedMarker;
            this.networkAvailability = networkAvailability;
            this.elbaWebLinkHelper = elbaWebLinkHelper;
            this.waitWindowHelper = waitWindowHelper;
            this.letterAttachmentPreviewCacheManager = letterAttachmentPreviewCacheManager;
            this.letterAttachmentFileCacheManager = letterAttachmentFileCacheManager;
            this.shareLetterAttachmentService = shareLetterAttachmentService;
            this.log = log;
            this.analyticsSender = analyticsSender;
        }

        /// <summary>
        /// Throws EntityNotFoundException before any state changes when the letter is missing, so a
        /// deleted letter is never marked read.
        /// </summary>
        public void Init(Guid letterId)
        {
            var letter = letterRepository.GetById(letterId);
            if (letter == null)
            {
                throw new EntityNotFoundException("Письмо было удалено на сервере");
            }

            this.letterId = letterId;

            // The letter is marked read and the update marker set on every successful Init,
            // including when the screen is opened from another letter's reply link.
            letterRepository.MarkAsRead(letter);
            uiUpdatedMarker.SetNeedToUpdate();

            IsIncoming = letter.IsIncoming;
            Subject = letter.Subject.TrimSafe();
            FundName = letter.FormatFundName();
            DateString = letter.FormatDate();
            isDemand = letter.IsDemand;

            // An error status is kept out of Status and goes only into ErrorText via
            // FormatErrorText; a normal status leaves ErrorText null.
            var (letterStatus, letterStatusIsError) = letter.GetStatus();
            if (!letterStatusIsError)
            {
                Status = letterStatus;
            }
            InitText(letter);
            FormatErrorText(letter, letterStatus, letterStatusIsError);
            // Each attachment is wrapped in a LetterAttachmentViewData, whose Status and Previews
            // the download methods later update.
            Attachments = letter.Attachments
                .EmptyIfNull()
                .Select(attachment => new LetterAttachmentViewData(attachment))
                .ToArray();
            InitRepliedToLetter(letter);

            analyticsSender.Send("Letters", IsIncoming ? "Просмотр входящего письма" : "Просмотр исходящего письма");
        }

        /// <summary>
        /// Text is left null when the trimmed body equals the subject ignoring case; for example,
        /// subject "Invoice" and body "invoice " give no Text, so the same string is not shown
        /// twice.
        /// </summary>
        private void InitText(Letter letter)
        {
            var text = letter.Text.TrimSafe();
            if (text.Equals(Subject, StringComparison.OrdinalIgnoreCase) == false)
            {
                Text = text;
            }
        }

        /// <summary>
        /// Leaves RepliedToLetterSubject, RepliedToLetterDateString and repliedToId unset when
        /// there is no ReplyTo or the replied-to letter is not stored locally.
        /// </summary>
        private void InitRepliedToLetter(Letter letter)
        {
            if (letter.ReplyTo.HasValue == false)
            {
                return;
            }

            var repliedToLetter = letterRepository.GetById(letter.ReplyTo.Value);
            if (repliedToLetter == null)
            {
                return;
            }

            repliedToId = letter.ReplyTo;
            RepliedToLetterSubject = repliedToLetter.Subject;
            RepliedToLetterDateString = repliedToLetter.FormatDate();
        }

        /// <summary>
        /// The status text is dropped when Comment or DeclineReason already contains it. For
        /// example, status "Rejected" with DeclineReason "Rejected: wrong INN" passes only the
        /// comment and decline reason to CreateSeparatedString with a CRLF separator, which avoids
        /// repeating the status.
        /// </summary>
        private void FormatErrorText(Letter letter, string status, bool statusIsError)
        {
            var statusText = letter.Comment?.Contains(status) == true || letter.DeclineReason?.Contains(status) == true
                ? null
                : status;

            ErrorText = statusIsError
                ? StringHelpers.CreateSeparatedString("\r\n", statusText, letter.Comment, letter.DeclineReason)
                : null;
        }

        /// <summary>
        /// The analytics event is sent even when there is no replied-to letter. Otherwise another
        /// detail screen is pushed for the earlier letter.
        /// </summary>
        public IActionResult GoToRepliedToLetter()
        {
            analyticsSender.Send("Letters", "Переход к предыдущему письму в цепочке");
            if (repliedToId.HasValue == false)
            {
                return NoActionResult.Instance;
            }

            return GoToFullscreen<LetterDetailViewModel, Guid>(repliedToId.Value, ScreenHistory.Push);
        }

        public IActionResult GoToReplyInBrowser()
        {
            analyticsSender.Send("Letters", "Ответ на письмо в браузере");
            // The URL is built by a delegate, so elbaWebLinkHelper runs only when the action
            // result is executed.
            return new GoToUrlActionResult(() => elbaWebLinkHelper.Get($"name=LetterChain&letters=Incoming&id={letterId}"));
        }

        /// <summary>
        /// Clicks are ignored while the attachment is Waiting. After the retry, previews take
        /// priority, then sharing a cached file, and only then the download-failure alert.
        /// </summary>
        public async Task<IActionResult> AttachmentClick(LetterAttachmentViewData attachment)
        {
            if (attachment.Status == LetterAttachmentStatus.Waiting)
            {
                return NoActionResult.Instance;
            }

            await RetryCacheAttachment(attachment);

            if (attachment.PreviewsAvailable)
            {
                return GoToFullscreen<LetterAttachmentPreviewViewModel, LetterAttachmentPreviewViewModel.InitData>(
                    new LetterAttachmentPreviewViewModel.InitData(attachment.FileId, attachment.FileName, Subject), ScreenHistory.Push);
            }

            if (letterAttachmentFileCacheManager.IsFileCached(attachment.FileId))
            {
                return await shareLetterAttachmentService.Share(attachment.FileId, attachment.FileName, Subject);
            }

            return new AlertActionResult(new AlertData
            {
                Title = "Не получилось скачать вложение",
                Message = "Проверьте подключение к интернету. Если интернет работает, но вложение не скачивается, напишите в поддержку"
            });
        }

        /// <summary>
        /// Does nothing offline, so the click result depends on what is already cached. An
        /// attachment without previews gets the full DownloadAttachment, which fetches previews and
        /// then the file. An attachment with previews only needs its file cached; errors there are
        /// swallowed, and its status always ends as Updated.
        /// </summary>
        private async Task RetryCacheAttachment(LetterAttachmentViewData attachment)
        {
            if (networkAvailability.IsAvailable() == false)
            {
                return;
            }

            // Without a new source, a cancelled token from an earlier network failure would make
            // DownloadAttachment return at once.
            if (cancellationTokenSource.IsCancellationRequested)
            {
                cancellationTokenSource = new CancellationTokenSource();
            }

            if (attachment.PreviewsAvailable == false)
            {
                await DownloadAttachment(attachment, cancellationTokenSource.Token);
            }
            else if (letterAttachmentFileCacheManager.IsFileCached(attachment.FileId) == false)
            {
                try
                {
                    attachment.Status = LetterAttachmentStatus.Updating;
                    await letterAttachmentFileCacheManager.CacheFileIfNotCached(attachment.FileId, cancellationTokenSource.Token);
                }
                catch (Exception)
                {/*skip*/}
                finally
                {
                    attachment.Status = LetterAttachmentStatus.Updated;
                }
            }
        }

        /// <summary>
        /// Each attachment is downloaded on its own thread-pool task. DownloadAttachment catches
        /// its own exceptions, so the awaited WhenAll does not fault because of a single failed
        /// download.
        /// </summary>
        public async Task<IActionResult> LoadDataAsync(CancellationToken? cancellationToken)
        {
            await Task.WhenAll(Attachments.Select(attachment => Task.Run(() => DownloadAttachment(attachment, cancellationTokenSource.Token))));
            return NoActionResult.Instance;
        }

        /// <summary>
        /// Returns early without touching Status when already cancelled. Otherwise Status is
        /// Updating during the work and Updated in the finally block whatever happens. Previews are
        /// fetched and assigned first, then the full file is cached, with cancellation checked in
        /// between. Exceptions other than network loss are logged and not rethrown.
        /// </summary>
        private async Task DownloadAttachment(LetterAttachmentViewData attachment, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            try
            {
                attachment.Status = LetterAttachmentStatus.Updating;
                await Task.Delay(100);
                var previews = await letterAttachmentPreviewCacheManager.GetOrDownloadAndCacheAttachmentImage(attachment.FileId, attachment.FileName, cancellationToken);
                attachment.Previews = previews;

                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                await letterAttachmentFileCacheManager.CacheFileIfNotCached(attachment.FileId, cancellationToken);
            }
            catch (NetworkUnavailableException)
            {
                // The first network failure cancels all remaining downloads for this screen. The
                // source is replaced by RetryCacheAttachment when the network is available again.
                if (cancellationTokenSource.Token.CanBeCanceled)
                {
                    cancellationTokenSource.Cancel();
                }
            }
            catch (Exception e)
            {
                log.Error("error downloading letter attachment", e);
            }
            finally
            {
                attachment.Status = LetterAttachmentStatus.Updated;
            }
        }
    }
}
