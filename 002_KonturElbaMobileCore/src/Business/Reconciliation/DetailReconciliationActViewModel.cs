/*
 * Drives the detail screen for one reconciliation act. Init loads the act from the organization
 * scope and builds its display data through ReconciliationListBuilder. LoadDataAsync then waits
 * for pending sync work, re-reads the act, rebuilds that data and fetches preview images, raising
 * flags the view can watch. Delete removes the act locally, queues the deletion for the server and
 * closes the screen. Share and GoToPreview navigate to other screens for the same act; GoToPreview
 * stops with an alert when the device is offline and has no cached image.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Business.Contractors;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.Common;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.ReconciliationAct;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.Synchronization.Commands;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;

namespace Kontur.Elba.Mobile.Core.Business.Reconciliation
{
    public class DetailReconciliationActViewModel : ElbaViewModel, IInitableModel<Guid>, IAsynchronousModel
    {
        private readonly IOrganizationScope organizationScope;
        private readonly IServer server;
        private readonly ContractorUpdatedMarker contractorUpdatedMarker;
        private readonly UIUpdatedMarker uiUpdatedMarker;
        private readonly INetworkAvailability networkAvailability;
        private readonly ExceptionsHandler exceptionsHandler;
        private readonly IDocumentPreviewCacheManager documentPreviewCacheManager;
        private readonly IDialogs dialogs;
        /// <summary>
        /// Set by Init and replaced in LoadDataAsync by the freshly read copy, so every later
        /// action works on the latest stored version.
        /// </summary>
        private ReconciliationAct reconciliationAct;
        private readonly MobilePlatform currentPlatform;

        /// <summary>
        /// Built from reconciliationAct; the display properties below read from it, and most of
        /// them return null while it is unset.
        /// </summary>
        private ReconciliationActViewData ViewData { get; set; }

        public override string Title
        {
            get
            {
                // Android gets an empty title, while every other platform gets the fixed title
                // text.
                switch (currentPlatform)
                {
                    case MobilePlatform.Android:
                        return "";
                    default:
                        return "Акт сверки";
                }
            }
        }
        
        public string Sum
        {
            get
            {
                // Formats ViewData.Sum with the helper and appends the ruble sign; unlike the
                // null-conditional properties, this one needs ViewData to be set.
                return MoneyHelpers.FormatMoneyWithCoopeksIfHaveAndSpaces(ViewData.Sum, false) + " ₽";
            }
        }

        public bool ShowSum
        {
            get
            {
                // Only the Equals sum type hides the sum. When ViewData is null the sum type is
                // null, which differs from Equals, so ShowSum is true.
                return ContractorReconciliationInitialSumType !=
                       DomainModel.ReconciliationAct.ContractorReconciliationInitialSumType.Equals;
            }
        }

        public string? LastReconciliationActStateTextView => ViewData?.StateText;

        public string? LastReconciliationDateText => ViewData?.DatePeriod;

        public string? CreatedDate => ViewData?.ReconciliationAct?.Created.FormatDayMonthGenitiveForOnlyCurrentYear();

        public bool PreviewLoaded { get; set; }

        /// <summary>
        /// Set only after the act is re-read and its previews are fetched, whereas PreviewLoaded is
        /// also set on the offline, early-return and failure paths.
        /// </summary>
        public bool ReallyDataLoaded { get; private set; }
        
        public Stream[]? Previews { get; set; }
        
        public bool PreviewAlreadyLoaded { get; set; }

        public DomainModel.ReconciliationAct.ContractorReconciliationInitialSumType? ContractorReconciliationInitialSumType => ViewData?.SumType;

        public DetailReconciliationActViewModel(
            IOrganizationScope organizationScope,
            IServer server,
            ContractorUpdatedMarker contractorUpdatedMarker,
            UIUpdatedMarker uiUpdatedMarker,
            INetworkAvailability networkAvailability,
            ExceptionsHandler exceptionsHandler,
            IDocumentPreviewCacheManager documentPreviewCacheManager,
            ICurrentPlatformDetector currentPlatformDetector,
            IDialogs dialogs)
        {
            this.organizationScope = organizationScope;
            this.server = server;
            this.contractorUpdatedMarker = contractorUpdatedMarker;
            this.uiUpdatedMarker = uiUpdatedMarker;
            this.networkAvailability = networkAvailability;
            this.exceptionsHandler = exceptionsHandler;
            this.documentPreviewCacheManager = documentPreviewCacheManager;
            this.dialogs = dialogs;
            // The platform is read once here and reused by Title.
            this.currentPlatform = currentPlatformDetector.GetPlatform();
        }

        /// <summary>
        /// The act may be missing from the scope, so reconciliationAct can end up null. The cache
        /// check only reports whether fresh previews already exist; it loads nothing.
        /// </summary>
        public void Init(Guid reconciliationActId) {
            reconciliationAct = organizationScope.GetByIdOrDefault<ReconciliationAct>(reconciliationActId);
            ViewData = ReconciliationListBuilder.Build(reconciliationAct);
            PreviewAlreadyLoaded = documentPreviewCacheManager.HaveActualCache(reconciliationAct);
        }

        public IActionResult Share() => GoTo<DocumentShareViewModel, DocumentShareViewModel.InitData>(
            DocumentShareViewModel.InitData.FromReconciliationActs(new[] {reconciliationAct}),
            ScreenHistory.Push);

        public async Task<IActionResult> Delete()
        {
            // Nothing is deleted until the user presses the main button. The dialog's result, the
            // Close() result when deletion is confirmed, becomes this method's result.
            return await dialogs.NewAlert()
                .SetTitle("Удалить документ?")
                .AsMenuWhenIos(true)
                .SetMainButton(new ButtonForAlert("Удалить",
                    () =>
                    {
                        // The act is removed from local storage first, and a delete command is
                        // then queued for the server. The two markers make the contractor data and
                        // the UI refresh before the screen closes.
                        organizationScope.Delete(reconciliationAct);
                        server.Push(new DeleteReconciliationActCommand(reconciliationAct.Id));
                        contractorUpdatedMarker.SetUpdated();
                        uiUpdatedMarker.SetNeedToUpdate();
                        return Close();
                    }), true)
                .ShowAsync();
        }

        public IActionResult GoToPreview()
        {
            // The user is blocked only when both are true: there is no network and no cached image
            // exists for this act.
            if (!networkAvailability.IsAvailable() &&
                !documentPreviewCacheManager.IsCacheDocumentImageAvailable(reconciliationAct)){
                return new AlertActionResult(new AlertData
                    {
                        Message = "Изменения сохранены в приложении и будут отражены в системе при обновлении данных",
                        Title = "Нет соединения с интернетом"
                    }
                );
            }

            return GoTo<ReconciliationPreviewViewModel, Guid>(reconciliationAct.Id, ScreenHistory.Push);
        }


        public async Task<IActionResult> LoadDataAsync(CancellationToken? cancelationToken = null)
        {
            // When the caller passes no token, a local source is created so the catch blocks below
            // have something to cancel. A caller's token is never cancelled here.
            CancellationTokenSource cancellationTokenSource = null;
            
            if (!cancelationToken.HasValue)
            {
                cancellationTokenSource = new CancellationTokenSource();
                cancelationToken = cancellationTokenSource.Token;
            }

            // Both flags are reset so the view shows loading until this run sets them again.
            PreviewLoaded = false;
            ReallyDataLoaded = false;
            // When the device is offline and has no cached image, loading ends at once and
            // PreviewLoaded is set so the view stops waiting.
            if (!networkAvailability.IsAvailable() && !documentPreviewCacheManager.IsCacheDocumentImageAvailable(reconciliationAct))
            {
                PreviewLoaded = true;
                return new NoActionResult();
            }

            try
            {
                if (reconciliationAct == null) 
                    return new NoActionResult();
                
                // Waits for a pending delete command with this act's id and then for the pull to
                // end, so the re-read below sees the synced state.
                await server.WaitForCompletion(new DeleteReconciliationActCommand(reconciliationAct.Id), cancelationToken.Value);
                await server.WaitPullEnds();
                var refreshedAct = organizationScope.GetByIdOrDefault<ReconciliationAct>(reconciliationAct.Id);
                // A null here means the act no longer exists after sync. The method then returns
                // without rebuilding anything, and ReallyDataLoaded stays false.
                if (refreshedAct == null)
                    return new NoActionResult();
                reconciliationAct = refreshedAct;

                if (reconciliationAct != null)
                {
                    ViewData = ReconciliationListBuilder.Build(reconciliationAct);
                }
                
                // Cached images are returned if present; otherwise they are downloaded and stored,
                // and the call honours the cancellation token.
                Previews = await documentPreviewCacheManager.GetOrDownloadAndCacheDocumentImage(
                    reconciliationAct,
                    cancelationToken.Value);
                ReallyDataLoaded = true;
            }
            catch (NetworkUnavailableException)
            {
                // A network loss is not reported; only the local token source is cancelled.
                if (cancellationTokenSource != null && cancelationToken.Value.CanBeCanceled)
                {
                    cancellationTokenSource.Cancel();
                }
            }
            catch (Exception exception)
            {
                if (cancellationTokenSource != null && cancelationToken.Value.CanBeCanceled)
                {
                    cancellationTokenSource.Cancel();
                }
                
                // Any other failure also cancels the local source and is passed to the shared
                // exceptions handler instead of being rethrown.
                exceptionsHandler.Handle(exception);
            }
            finally
            {
                // Runs on every path through the try, including its early returns, so the view
                // never keeps waiting for the preview.
                PreviewLoaded = true;
            }

            return new NoActionResult();
        }
    }
}
