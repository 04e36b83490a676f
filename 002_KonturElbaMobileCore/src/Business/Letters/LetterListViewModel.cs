/*
 * Drives the letters list screen, which has an incoming tab and an outgoing tab backed by one
 * LetterViewBuilder. The tab flag lives on that builder, so ChangeTab flips it and reloads. A
 * pending organization switch left in the static NewOrganizationId is applied before loading:
 * change the organization, pull server data, set the contractor, document, KdrLine and UI markers,
 * and then run the base load. Opening a letter leads to one of three places: an error screen, the
 * plain detail screen, or a decryption flow. That flow calls the DSS decrypt API behind a wait
 * window and routes by the step it returns.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Business.Contractors;
using Kontur.Elba.Mobile.Core.Business.DSS;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.Business.OrganizationSelection;
using Kontur.Elba.Mobile.Core.Chat;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.ElbaContent;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.Files;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Api.Letters;
using Kontur.Elba.Mobile.Core.Business.Letters;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.ElbaContent;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.DSS;

namespace Kontur.Elba.Mobile.Core.Business.Letters
{
    public class LetterListViewModel : MainListElbaViewModel<LetterViewData>, ISingleTopCopyOfScreen
    {
        /// <summary>
        /// The field is static, so a value set anywhere is seen by every instance. The next
        /// LoadDataAsync on this screen consumes it.
        /// </summary>
        public static Guid? NewOrganizationId;

        private readonly LetterViewBuilder letterViewBuilder;
        private readonly WaitWindowHelper waitWindowHelper;
        private readonly ElbaWebLinkHelper elbaWebLinkHelper;
        private readonly LetterAttachmentPreviewCacheManager letterAttachmentPreviewCacheManager;
        private readonly LetterAttachmentFileCacheManager letterAttachmentFileCacheManager;
        private readonly IDssDecryptLettersApi dssDecryptLettersApi;
        private readonly INetworkAvailability networkAvailability;
        private readonly IDialogs dialogs;
        private readonly ILog log;
        private readonly AnalyticsSender analyticsSender;
        private readonly ChatScreenNavigationHelper chatScreenNavigationHelper;
        private readonly UIUpdatedMarker uiUpdatedMarker;
        private readonly ContractorUpdatedMarker contractorUpdatedMarker;
        private readonly DocumentUpdatedMarker documentUpdatedMarker;
        private readonly KdrLineUpdatedMarker kdrLineUpdatedMarker;

        protected override WhatsNewTopic WhatsNewBannerTopic { get { return WhatsNewTopic.Letters; } }
        public override string Title { get { return "Письма и требования"; } }

        public string EmptyListText
        {
            // The incoming tab says no letter has arrived yet. The outgoing tab says none were
            // sent and holds an HTML link to the browser version. The pension fund wording is
            // added only when isPfrAvailable is true.
            get { return GetIncomingLetters ? $"Вы не получили ни одного письма из\u00A0налоговой{orPfrText}. Если оно придёт, то\u00A0появится здесь" : $"Вы не отправляли письма в\u00A0налоговую{andPfrText}. Чтобы это сделать,<br><a href=\'#\'>зайдите в Эльбу через браузер</a>"; }
        }

        private string orPfrText
        {
            // A null result interpolates as an empty string. With isPfrAvailable false, the text
            // just ends after the tax office wording.
            get { return !isPfrAvailable ? null : " или пенсионного фонда"; }
        }

        private string andPfrText
        {
            get { return !isPfrAvailable ? null : " и пенсионный фонд"; }
        }

        public override bool FilterTurnedOn
        {
            get { return false; }
        }

        public override bool ShowHeader()
        {
            return true;
        }

        private readonly bool isPfrAvailable;

        public bool GetIncomingLetters
        {
            get { return letterViewBuilder.GetIncomingLetters; }
            set { letterViewBuilder.GetIncomingLetters = value; }
        }

        public LetterListViewModel(IServer server, Func<IListSourceProvider<LetterViewData>> sourceProviderFactory, ICurrentPlatformDetector currentPlatformDetector, OrganizationSelectionService organizationSelectionService, 
            OrganizationRepository organizationRepository, AnalyticsWrapper analytics, ExceptionsHandler exceptionsHandler, IOrganizationScope organizationScope, FilterRepository filterRepository, 
            WaitWindowHelper waitWindowHelper, ElbaWebLinkHelper elbaWebLinkHelper, LetterAttachmentPreviewCacheManager letterAttachmentPreviewCacheManager, LetterAttachmentFileCacheManager letterAttachmentFileCacheManager,
            IDssDecryptLettersApi dssDecryptLettersApi, INetworkAvailability networkAvailability, IDialogs dialogs, ILog log, AnalyticsSender analyticsSender, IWhatsNewBannerService whatsNewBannerService, 
            ChatScreenNavigationHelper chatScreenNavigationHelper, UIUpdatedMarker uiUpdatedMarker, ContractorUpdatedMarker contractorUpdatedMarker, DocumentUpdatedMarker documentUpdatedMarker, KdrLineUpdatedMarker kdrLineUpdatedMarker)
            : base(server, sourceProviderFactory, currentPlatformDetector, organizationSelectionService, organizationRepository, analytics, exceptionsHandler, organizationScope, filterRepository, whatsNewBannerService)
        {
            // The cast expects the base source provider to be a LetterViewBuilder, and any other
            // type throws InvalidCastException here. GetIncomingLetters reads and writes that
            // builder's flag.
            letterViewBuilder = (LetterViewBuilder)sourceProvider;
            this.waitWindowHelper = waitWindowHelper;
            this.elbaWebLinkHelper = elbaWebLinkHelper;
            this.letterAttachmentPreviewCacheManager = letterAttachmentPreviewCacheManager;
            this.letterAttachmentFileCacheManager = letterAttachmentFileCacheManager;
            this.dssDecryptLettersApi = dssDecryptLettersApi;
            this.networkAvailability = networkAvailability;
            this.dialogs = dialogs;
            this.log = log;
            this.analyticsSender = analyticsSender;
            this.chatScreenNavigationHelper = chatScreenNavigationHelper;
            this.uiUpdatedMarker = uiUpdatedMarker;
            this.contractorUpdatedMarker = contractorUpdatedMarker;
            this.documentUpdatedMarker = documentUpdatedMarker;
            this.kdrLineUpdatedMarker = kdrLineUpdatedMarker;

            // If no organization is found, the null-conditional falls through to true. Only an
            // organization whose HasEmployees is false hides the pension fund wording.
            isPfrAvailable = organizationRepository.Get()?.HasEmployees ?? true;
        }

        public override async Task<IActionResult> LoadDataAsync(CancellationToken? cancelation)
        {
            // A pending organization switch replaces the normal load with a full switch-and-pull
            // inside the wait window.
            if (NewOrganizationId.HasValue)
            {
                await waitWindowHelper.Load(async () =>
                {
                    organizationSelectionService.Change(NewOrganizationId.Value);
                    // The pull runs after Change, so the data fetched belongs to the newly
                    // selected organization.
                    await server.Pull(null);

                    // The markers are set only after the pull finishes, so other screens that
                    // check them see the new organization's data.
                    contractorUpdatedMarker.SetUpdated();
                    documentUpdatedMarker.SetUpdated();
                    kdrLineUpdatedMarker.SetUpdated();
                    uiUpdatedMarker.SetNeedToUpdate();

                    // The id is cleared only after the pull completes. If Pull throws,
                    // NewOrganizationId stays set and the switch runs again on the next load.
                    NewOrganizationId = null;
                    await base.LoadDataAsync(null);
                });
                // The base load inside the wait is awaited for its effect, and its result is
                // dropped. This path always returns NoActionResult.
                return new NoActionResult();
            }

            return await base.LoadDataAsync(cancelation);
        }

        public override Task UpdateListIfEdited()
        {
            // Both attachment caches are cleared before the forced reload, so previews and files
            // are fetched again instead of being served from cache.
            letterAttachmentPreviewCacheManager.ClearFileImageCache();
            letterAttachmentFileCacheManager.ClearFileCache();
            return ReloadData(true);
        }

        public override bool IHaveNoItemsAndIMustShowPanel()
        {
            // The empty-list panel appears exactly when ListSource has no items.
            return !ListSource.Any();
        }

        public override void ClearFilterWithoutReloading()
        {

        }

        /// <summary>
        /// The state defaults to Error. The certificate cases pass their own state so the error
        /// screen can differ.
        /// </summary>
        private IActionResult GoToError(string title, string message, DssErrorState state = DssErrorState.Error)
        {
            return GoToFullscreen<LetterDssErrorViewModel, LetterDssErrorViewModel.InitData>(new LetterDssErrorViewModel.InitData { Title = title, Message = message, State = state });
        }

        public override async Task<IActionResult> GoToDetail(LetterViewData item)
        {
            // Only incoming letters go to the error screen, using the status and joined comment
            // text. An outgoing letter with an error continues to the steps below.
            if (item.IsIncoming && item.IsError)
            {
                return GoToError(item.Status, item.ErrorText);
            }
            // An unencrypted letter opens directly by id, with no server call.
            if (!item.IsEncrypted)
            {
                return GoToFullscreen<LetterDetailViewModel, Guid>(item.Id);
            }
            MobileBeginDssOperationResult beginDecryptLettersResult = null;
            return await waitWindowHelper.Wait(async () =>
            {
                try
                {
                    beginDecryptLettersResult = await dssDecryptLettersApi.BeginDecryptLettersWithSameCertificate(item.Id);
                    // The two certificate steps open an error screen that sends the user to a
                    // computer. Every other step, success included, opens the DSS screen with the
                    // begin result and the letter id.
                    switch (beginDecryptLettersResult.Status.Step)
                    {
                        case MobileDssSagaStep.CloudCertificateNotFoundError:
                            return GoToError("Откройте документ на\u00A0компьютере", "Этот документ получится открыть только с подписью на носителе", DssErrorState.HardwareCertificateError);

                        case MobileDssSagaStep.CloudCertificateOutdatedError:
                            return GoToError("Откройте документ на\u00A0компьютере", "Этот документ зашифрован на\u00A0старый сертификат и открыть его получится только на компьютере", DssErrorState.CloudCertificateError);

                        default:
                            return GoToFullscreen<LetterDssViewModel, LetterDssViewModel.InitData>(new LetterDssViewModel.InitData(beginDecryptLettersResult, item.Id));
                    }
                }
                catch (Exception exception)
                {
                    // Any exception while offline becomes a no-connection alert and is not logged.
                    if (!networkAvailability.IsAvailable())
                    {
                        return new AlertActionResult(new AlertData { Message = "Попробуйте позже, когда связь восстановится", Title = "Нет соединения с интернетом" });
                    }
                    // An online failure is logged. The alert that follows offers a support chat
                    // button and a close button.
                    log.Error("Letters DSS error", exception);
                    return await dialogs.NewAlert().SetData($"Не получилось открыть письмо", $"Напишите в нашу поддержку, она поможет разобраться, что случилось").AsMenuWhenIos()
                        .SetMainButton(new ButtonForAlert("Написать в поддержку", () => chatScreenNavigationHelper.GoToChat())).SetHideButton(new ButtonForAlert("Закрыть"))
                        .ShowAsync();
                }
            }, "Расшифровываем");
        }

        public override Task<IActionResult> AddNew()
        {
            return Task.FromResult<IActionResult>(NoActionResult.Instance);
        }

        public async Task<IActionResult> ChangeTab(int position)
        {
            // Position 1 selects incoming letters, and any other value selects outgoing. For
            // example, ChangeTab(0) loads the outgoing list.
            GetIncomingLetters = position == 1;
            await ReloadData(true);

            return NoActionResult.Instance;
        }

        public IActionResult GoToOpenInBrowser()
        {
            // The analytics event is sent before the tab check, so it also fires on the incoming
            // tab.
            analyticsSender.Send("Letters", "Переход к исходящим письмам в браузере");
            // The URL is built inside a lambda, so elbaWebLinkHelper runs only when the result is
            // executed. The incoming tab returns NoActionResult.
            return GetIncomingLetters ? (IActionResult)NoActionResult.Instance : new GoToUrlActionResult(() => elbaWebLinkHelper.Get("name=LettersList&letters=Outgoing"));
        }
    }
}
