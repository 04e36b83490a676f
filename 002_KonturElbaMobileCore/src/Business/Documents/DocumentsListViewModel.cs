/*
 * Drives a two-tab documents list, outgoing and incoming, on top of MainListElbaViewModel. The
 * base class's source provider is cast to DocumentViewBuilder, whose FilterData holds the active
 * filter. Filter changes are saved to filterRepository, the list is reloaded and the empty-state
 * panel is refreshed. Selection lives in the IsSelected flags of items in both the main list and
 * the search list, and the multiselect share and delete actions read those flags. Items flagged
 * IsRecognitionItem go to recognition screens and are removed by cancelling their task in
 * documentRecognitionManager rather than through documentService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.OrganizationSelection;
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.Business.ElbaContent;
using Kontur.Elba.Mobile.Core.Business.DocumentsRecognition;
using Kontur.Elba.Mobile.Core.Business.Reconciliation;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.Deals;
using Kontur.Elba.Mobile.Core.DomainModel.ElbaContent;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;
using ButtonForAlert = Kontur.Elba.Mobile.Core.UI.ButtonForAlert;
using MenuItem = Kontur.Elba.Mobile.Core.UI.MenuItem;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    public class DocumentsListViewModel : MainListElbaViewModel<DocumentViewData>
    {
        private const string itemsNotFound = "Ничего не найдено :-(";
        /// <summary>
        /// Raised by GoToShare and by DeleteFewDocuments after they act; it is invoked with ?. so
        /// it may be left unset.
        /// </summary>
        public Action MultiselectTurnedOff;
        /// <summary>
        /// Selects the tab: true (the default) for outgoing, false for incoming. It decides which
        /// filter GetFilter and ChangeTab load and which creation menu AddNew and GetMenuItems use.
        /// </summary>
        public bool OutcomingDocs { get; set; } = true;
        private readonly IInstallationHistory installationHistory;
        private readonly IDocumentService documentService;
        private readonly DocumentsListViewFilterTextGenerator documentsFilterTextGenerator;
        private readonly DocumentDuplicateScreenService documentDuplicateScreenService;
        private readonly OfflineAnalytics offlineAnalitics;
        private readonly DocumentCreationMenu documentCreationMenu;
        private readonly IDocumentsQueries documentsQueries;
        private readonly IDialogs dialogs;
        private readonly DocumentUpdatedMarker documentUpdatedMarker;
        private readonly CreateDocumentService createDocumentService;
        private readonly IDocumentRecognitionManager documentRecognitionManager;
        private readonly DocumentPreviewCacheManager documentPreviewCacheManager;
        private readonly ReconciliationDateNavigator reconciliationDateNavigator;

        public static DocumentTabType? ForceDocumentsListTab { get; set; }

        #region Fields

        public override string Title => "Документы";

        /// <summary>
        /// True when any filter criterion is set; it switches NoItemsText to the not-found text and
        /// makes an empty list show the panel in IHaveNoItemsAndIMustShowPanel.
        /// </summary>
        public override bool FilterTurnedOn =>
            DocumentViewBuilder.FilterData.HaveData();

        /// <summary>
        /// Read from the filter data, not from OutcomingDocs; GetFilter and ChangeTab both load the
        /// filter for the mode that matches OutcomingDocs.
        /// </summary>
        public DocumentsQuerieMode Mode => DocumentViewBuilder.FilterData.Mode;

        /// <summary>
        /// Each Show/Caption pair describes one filter criterion: the flag says whether it is set
        /// and the caption is its text from documentsFilterTextGenerator; the matching
        /// Remove*Filter method below clears it.
        /// </summary>
        public bool ShowTypeDocumentFilter => DocumentViewBuilder.FilterData.Type.HasValue;
        public string TypeDocumentFilterCaption => documentsFilterTextGenerator.GetText(DocumentViewBuilder.FilterData.Type);

        public bool ShowContractorFilter => DocumentViewBuilder.FilterData.Contractor != null;
        public string ContractorFilterCaption => documentsFilterTextGenerator.GetText(DocumentViewBuilder.FilterData.Contractor);

        public bool ShowDateFilter => DocumentViewBuilder.FilterData.Period != null;
        public string DateFilterCaption => documentsFilterTextGenerator.GetText(DocumentViewBuilder.FilterData.Period);

        public bool ShowNeedAttentionFilter => DocumentViewBuilder.FilterData.NeedAttention;
        public string NeedAttentionFilterCaption => documentsFilterTextGenerator.GetText(DocumentViewBuilder.FilterData.NeedAttention);

        /// <summary>
        /// Lazy queries, so every access re-scans ListSource (or SearchListSource) and sees the
        /// current IsSelected values.
        /// </summary>
        private IEnumerable<DocumentViewData> selectedItems => ListSource.Where(item => item.IsSelected);
        private IEnumerable<DocumentViewData> selectedSearchItems => SearchListSource.Where(item => item.IsSelected);

        /// <summary>
        /// Uses the search-list count when anything there is selected, else the main-list count;
        /// the two are never added, so 2 selected in search and 3 in the main list give 2.
        /// </summary>
        public int SelectedItemsCount =>
            selectedSearchItems.Any()
                ? selectedSearchItems.Count()
                : selectedItems.Count();

        /// <summary>
        /// Disables sharing above 10 selected items, or when either list's selection spans more
        /// than one contractor; e.g. contractors A, A, B give 2 distinct ids. Each list's
        /// contractors are counted separately.
        /// </summary>
        public bool IsDisableShareButton =>
            SelectedItemsCount > 10
            || selectedItems.Select(item => item.Document.ContractorId).Distinct().Count() > 1
            || selectedSearchItems.Select(item => item.Document.ContractorId).Distinct().Count() > 1;

        /// <summary>
        /// Sharing is offered only in Outcoming mode.
        /// </summary>
        public bool ShowShareButton => Mode == DocumentsQuerieMode.Outcoming;

        public bool IsEnableShareAndDeleteButtons => SelectedItemsCount > 0;

        #endregion

        public DocumentViewBuilder DocumentViewBuilder { get; }

        public bool CanCreateDocument => !installationHistory.FreeDocumentLimitReachedBeforeLogin;

        public bool LoggedInAtLeastOnce => installationHistory.LoggedInAtLeastOnce;

        /// <summary>
        /// Any active filter gives the not-found text; otherwise the text depends on Mode, with a
        /// multi-line hint only for Outcoming.
        /// </summary>
        public string NoItemsText
        {
            get
            {
                if (FilterTurnedOn) return itemsNotFound;
                return Mode == DocumentsQuerieMode.Outcoming
                    ? "В исходящих документах\nсоздают счета, акты,\nнакладные и договоры"
                    : "Пока нет документов";
            }
        }

        /// <summary>
        /// Combines two topics with bitwise OR so the banner service receives both.
        /// </summary>
        protected override WhatsNewTopic WhatsNewBannerTopic => WhatsNewTopic.Documents | WhatsNewTopic.DocumentsIncoming;

        public DocumentsListViewModel(
            IServer server, 
            Func<IListSourceProvider<DocumentViewData>> sourceProviderFactory, 
            IDialogs dialogs,
            IInstallationHistory installationHistory,
            DocumentUpdatedMarker documentUpdatedMarker,
            IDocumentsQueries documentsQueries,
            IDocumentService documentService,
            ICurrentPlatformDetector currentPlatformDetector,
            DocumentsListViewFilterTextGenerator documentsFilterTextGenerator,
            DocumentDuplicateScreenService documentDuplicateScreenService,
            OfflineAnalytics offlineAnalitics,
            OrganizationSelectionService organizationSelectionService,
            OrganizationRepository organizationRepository,
            DocumentCreationMenu documentCreationMenu,
            CreateDocumentService createDocumentService,
            AnalyticsWrapper analytics,
            IDocumentRecognitionManager documentRecognitionManager,
            ExceptionsHandler exceptionsHandler,
            DocumentPreviewCacheManager documentPreviewCacheManager,
            OrganizationScope organizationScope,
            FilterRepository filterRepository,
            ReconciliationDateNavigator reconciliationDateNavigator,
            IWhatsNewBannerService whatsNewBannerService
            )
            :base(
            server, 
            sourceProviderFactory, 
            currentPlatformDetector, 
            organizationSelectionService,
            organizationRepository,
            analytics,
            exceptionsHandler,
            organizationScope,
            filterRepository,
            whatsNewBannerService)
        {
            // By this point the base constructor has built sourceProvider from the factory; the
            // cast throws InvalidCastException unless the factory returns a DocumentViewBuilder.
            // GetFilter runs with OutcomingDocs still at its initializer value true, so the
            // outgoing filter is loaded first unless a subclass overrides GetFilter.
            DocumentViewBuilder = (DocumentViewBuilder)sourceProvider;
            DocumentViewBuilder.FilterData = GetFilter();
            // Enabled on the builder; items flagged IsRecognitionItem are handled by the
            // recognition branches in GoToDetail and DeleteDocument.
            DocumentViewBuilder.ShowRecognitions = true;
            this.dialogs = dialogs;
            this.documentUpdatedMarker = documentUpdatedMarker;
            this.documentsQueries = documentsQueries;
            this.documentService = documentService;
            this.documentsFilterTextGenerator = documentsFilterTextGenerator;
            this.documentDuplicateScreenService = documentDuplicateScreenService;
            this.offlineAnalitics = offlineAnalitics;
            this.documentCreationMenu = documentCreationMenu;
            this.createDocumentService = createDocumentService;
            this.documentRecognitionManager = documentRecognitionManager;
            this.documentPreviewCacheManager = documentPreviewCacheManager;
            this.reconciliationDateNavigator = reconciliationDateNavigator;
            this.installationHistory = installationHistory;
        }

        /// <summary>
        /// Android variant: an alert whose title includes the count and one of three word forms
        /// chosen by StringHelpers.Plural, or a singular title for one item. The main button runs
        /// DeleteFewDocuments.
        /// </summary>
        public void ShowDialogAboutDeleteDocumentsAndroid()
        {
            dialogs.NewAlert()
                .SetTitle(SelectedItemsCount > 1
                    ? $"Удалить {SelectedItemsCount} " +
                      $"{StringHelpers.Plural(SelectedItemsCount, "документ", "документа", "документов")}?"
                    : "Удалить документ?")
                .SetMainButton(new ButtonForAlert("Удалить", async () => { return await DeleteFewDocuments(); }), true)
                .SetHideButton(new ButtonForAlert("Отмена"))
                .Show();
        }
        /// <summary>
        /// iOS variant: a one-item menu, cancelable on iOS, whose single item runs
        /// DeleteFewDocuments; its text follows the same count and plural rules as the Android
        /// alert.
        /// </summary>
        public void ShowDialogAboutDeleteDocumentsIos()
        {
            dialogs.NewMenu()
                .AddButtons(new List<UI.MenuItem>()
                {
                    new UI.MenuItem(string.Format(SelectedItemsCount > 1
                    ? $"Удалить {SelectedItemsCount} {StringHelpers.Plural(SelectedItemsCount, "документ", "документа", "документов")}" : "Удалить документ",
                    SelectedItemsCount), () => DeleteFewDocuments(), true)
                })
                .SetCancelableWhenOsIs(MobilePlatform.Ios)
                .Show();
        }

        /// <summary>
        /// The documents are captured before MultiselectTurnedOff is raised, so sharing uses the
        /// selection as it stood. GetSelectedDocuments prefers the main list, while
        /// SelectedItemsCount prefers the search list. An empty selection returns NoActionResult.
        /// </summary>
        public IActionResult GoToShare()
        {
            SendAnalyticsAboutMultiselect("MultiselectAndSend");
            var selectedDocuments = GetSelectedDocuments();
            MultiselectTurnedOff?.Invoke();
            return selectedDocuments.Any()
                ? ShareDocumentService.GoToShareDocuments(selectedDocuments)
                : NoActionResult.Instance;
        }

        /// <summary>
        /// Runs inside an uncancelable wait window. Analytics goes first, while SelectedItemsCount
        /// still reflects the selection. Search-list selections are then deleted, followed by
        /// main-list selections. One ReloadData(false) follows, then MultiselectTurnedOff.
        /// </summary>
        public async Task<IActionResult> DeleteFewDocuments()
        {
            return await dialogs.NewWaitWindow().SetWaitText("Удаление...").SetUncancelable(true)
                .SetAction(async () =>
                {
                    SendAnalyticsAboutMultiselect("MultiselectAndDelete");
                    if (selectedSearchItems.Any())
                    {
                        foreach (var item in selectedSearchItems)
                            await DeleteDocument(item);
                    }

                    if (selectedItems.Any())
                    {
                        foreach (var item in selectedItems)
                            await DeleteDocument(item);
                    }

                    // A single reload after all deletions; recognition items have already reloaded
                    // once each inside DeleteRecognition.
                    await ReloadData(false);
                    MultiselectTurnedOff?.Invoke();

                    return new NoActionResult();
                }).ShowAsync();
        }

        /// <summary>
        /// Sends the category with the mode name and the selected count as a string; any mode other
        /// than Outcoming or Incoming sends nothing.
        /// </summary>
        public void SendAnalyticsAboutMultiselect(string category)
        {
            if (Mode == DocumentsQuerieMode.Outcoming)
            {
                analytics.SendEvent(category, "Outcoming", SelectedItemsCount.ToString());
            }

            if (Mode == DocumentsQuerieMode.Incoming)
            {
                analytics.SendEvent(category, "Incoming", SelectedItemsCount.ToString());
            }
        }

        /// <summary>
        /// Clears IsSelected on every selected item of both lists; the Any check before the search
        /// loop only skips an empty pass.
        /// </summary>
        public void UnselectAllSelectedDocuments()
        {
            foreach (var item in selectedItems)
            {
                item.IsSelected = false;
            }
            if (selectedSearchItems.Any())
            {
                foreach (var item in selectedSearchItems)
                {
                    item.IsSelected = false;
                }
            }
        }

        /// <summary>
        /// Main-list selections win; the search list is used only when nothing in the main list is
        /// selected.
        /// </summary>
        private Document[] GetSelectedDocuments()
        {
            return selectedItems.Any()
                ? selectedItems.Select(doc => doc.Document).ToArray()
                : selectedSearchItems.Select(doc => doc.Document).ToArray();
        }

        /// <summary>
        /// Recognition items go through DeleteRecognition, which cancels the task and reloads the
        /// list each time. Regular documents are only deleted through documentService, and the
        /// reload is left to the caller.
        /// </summary>
        private async Task DeleteDocument(DocumentViewData item)
        {
            if (item.IsRecognitionItem)
                await DeleteRecognition(item);
            else documentService.Delete(item.Document.Id);
        }

        /// <summary>
        /// The analytics event is sent before the check, so it fires even on the alert path.
        /// Account documents without a CustomTemplateId get an alert instead of a copy; every other
        /// document goes to documentDuplicateScreenService.
        /// </summary>
        public async Task<IActionResult> CreateDocumentBaseOn(DocumentViewData documentlistCellViewData)
        {
            offlineAnalitics.SendEvent("CreateDocumentBaseOn");
            if (documentlistCellViewData.Document.Type == MobileDocumentType.AccountDocument)
            {
                if (!documentlistCellViewData.Document.CustomTemplateId.HasValue)
                {
                    return new AlertActionResult("Данный документ создан по старой схеме и его можно отредактировать только в веб-версии :(");
                }
            }
            return await documentDuplicateScreenService.CreateDocumentBaseOn(documentlistCellViewData.Document);
        }

        public IActionResult GoToCreateReconciliationAct()
        {
            return reconciliationDateNavigator.CreateFromDocumentsList();
        }

        /// <summary>
        /// Delegates with two null arguments, a push onto the screen history and the Normal
        /// creation mode; onErrorCallback is passed through unchanged.
        /// </summary>
        public async Task<IActionResult> GoToCreateDocument(MobileDocumentType documentType, Action onErrorCallback)
        {
            return await createDocumentService.GoToCreateDocument(documentType, onErrorCallback, null, null,
                ScreenHistory.Push, EditDocumentInputModel.DocumentCreatingMode.Normal);
        }

        /// <summary>
        /// The preview image cache is cleared on every call, even when nothing changed. The list
        /// reloads only when the marker is set, and the flag is cleared before the reload, so a
        /// SetUpdated that arrives during the reload triggers another reload on the next call.
        /// </summary>
        public override Task UpdateListIfEdited()
        {
            documentPreviewCacheManager.ClearFileImageCache();
            if (!documentUpdatedMarker.IsUpdated()) return Task.FromResult(0);

            documentUpdatedMarker.SetNotUpdated();
            return ReloadData(true);
        }

        /// <summary>
        /// Checked in order: a filtered empty list shows the panel; reaching the free-document
        /// limit before login hides it; stored documents of the current mode hide it; pending
        /// recognition tasks hide it; otherwise it is shown. E.g. incoming tab, no filter, no
        /// documents, one recognition task gives false.
        /// </summary>
        public override bool IHaveNoItemsAndIMustShowPanel()
        {
            if (FilterTurnedOn && !ListSource.Any()) return true;

            if (installationHistory.FreeDocumentLimitReachedBeforeLogin)
            {
                return false;
            }

            // Any mode other than Outcoming is queried as Incoming.
            if (documentsQueries.IsHaveAnyDocs(Mode == DocumentsQuerieMode.Outcoming
                ? DocumentsQuerieMode.Outcoming
                : DocumentsQuerieMode.Incoming))
            {
                return false;
            }

            if (HaveDocumentRecognition())
                return false;

            return true;
        }

        public override async Task<IActionResult> GoToDetail(DocumentViewData item)
        {
            // The analytics step runs before navigation and does not change which screen opens.
            if (item.Document != null)
            {
                if (item.Document.DealId != null)
                {
                    // The event fires only when the deal is found and its name contains the search
                    // text.
                    var deal = organizationScope.GetByIdOrDefault<Deal>((Guid)item.Document.DealId)?.Name;
                    // string.Contains is ordinal and case-sensitive, so the search text "repair"
                    // does not match a deal named "Repair".
                    if (deal != null && SearchText != null && deal.Contains(SearchText))
                    {
                        analytics.SendEvent("FoundDeal", "Deal Name: " + deal, "Search text: " + SearchText);
                    }
                }
            }

            // Recognition items take the recognition flow; other items open the detail screen by
            // document id.
            if (item.IsRecognitionItem)
                return await GoToRecognitionDocument(item);

            return ElbaViewModel.GoToFullscreen<DetailDocumentViewModel, DetailDocumentViewModel.InitData>(
                item.Document.Id, ScreenHistory.Push);
        }

        /// <summary>
        /// Resets the stored filter through ReinitFilter and loads it into the builder, but does
        /// not reload the list; only the empty-state panel is refreshed.
        /// </summary>
        public override void ClearFilterWithoutReloading()
        {
            this.filterRepository.ReinitFilter();
            DocumentViewBuilder.FilterData = GetFilter();
            ForceNoItemsUpdate();
        }


        /// <summary>
        /// Chooses the menu by OutcomingDocs, not by the filter's Mode.
        /// </summary>
        public override Task<IActionResult> AddNew()
        {
            return OutcomingDocs
                ? documentCreationMenu.ShowOutcomingMenu()
                : documentCreationMenu.ShowIncomingMenu();
        }

        /// <summary>
        /// Each Remove*Filter method mutates one field of the current filter object, then persists
        /// it and reloads through SaveAndApplyFilter.
        /// </summary>
        public async Task RemoveTypeFilter()
        {
            DocumentViewBuilder.FilterData.Type = null;
            await SaveAndApplyFilter();
        }

        public async Task RemoveContractorFilter()
        {
            DocumentViewBuilder.FilterData.Contractor = null;
            await SaveAndApplyFilter();
        }

        public async Task RemoveDateFilter()
        {
            DocumentViewBuilder.FilterData.Period = null;
            await SaveAndApplyFilter();
        }

        public async Task RemoveNeedAttentionFilter()
        {
            DocumentViewBuilder.FilterData.NeedAttention = false;
            await SaveAndApplyFilter();
        }

        /// <summary>
        /// Replaces the filter object instead of editing it, saves it, reloads ListSource directly
        /// rather than calling ReloadData, and then refreshes the empty-state panel.
        /// </summary>
        public async Task ChangeFilter(DocumentListFilterData filterData)
        {
            DocumentViewBuilder.FilterData = filterData;
            filterRepository.Save(filterData);
            await ListSource.Reload();
            ForceNoItemsUpdate();
        }

        /// <summary>
        /// Opens the filter editor modally on the current filter. The callback casts the result to
        /// ModelOutputResult and applies it through ChangeFilter only when NeedSave is set; the
        /// panel is refreshed in both cases.
        /// </summary>
        public override Task<IActionResult> GoToFilterScreen()
        {
            return Task.FromResult<IActionResult>(ElbaViewModel.GoToModalFullScreen<DocumentsListFilterViewModel, DocumentListFilterData>(
                DocumentViewBuilder.FilterData, async data =>
                {
                    var modelOutputResultitem = (ModelOutputResult<DocumentListFilterData>)data;
                    if (modelOutputResultitem.NeedSave)
                    {
                        await ChangeFilter(modelOutputResultitem.Item);
                    }

                    ForceNoItemsUpdate();
                }));
        }

        /// <summary>
        /// True when the in-memory filter differs, by Equals, from a fresh load for the current
        /// tab, i.e. the stored filter has changed.
        /// </summary>
        public bool NeedRealoadFilterFromDatabase()
        {
            return !DocumentViewBuilder.FilterData.Equals(GetFilter());
        }

        /// <summary>
        /// Takes the stored filter for the current tab and performs a full ReloadData(true).
        /// </summary>
        public async Task RealoadFilterFromDatabase()
        {
            DocumentViewBuilder.FilterData = GetFilter();
            await ReloadData(true);
        }

        /// <summary>
        /// Index 0 means outgoing and any other index means incoming; e.g. activeTab 1 sets
        /// OutcomingDocs to false and loads the Incoming filter. This calls filterRepository
        /// directly, so an override of GetFilter is not used here. Search text is cleared before
        /// the reload.
        /// </summary>
        public async Task<IActionResult> ChangeTab(int activeTab)
        {
            OutcomingDocs = activeTab == 0;
            DocumentViewBuilder.FilterData = filterRepository.GetDocumentsFilters(OutcomingDocs ? DocumentsQuerieMode.Outcoming : DocumentsQuerieMode.Incoming);
            base.ClearSearchText();
            await ReloadData(true);
            return new NoActionResult();
        }

        /// <summary>
        /// Changes no state and returns an already completed NoActionResult.
        /// </summary>
        public Task<IActionResult> MultiselectTurnOn()
        {
            return Task.FromResult<IActionResult>(new NoActionResult());
        }

        public override bool ShowHeader() => true;

        public override IEnumerable<MenuItem> GetMenuItems() =>
            OutcomingDocs 
            ? documentCreationMenu.CreateOutcomingDocsMenuItems
            : documentCreationMenu.CreateIncomingDocsMenuItems;

        /// <summary>
        /// Virtual and called from the constructor, so an override runs before the derived
        /// constructor body has run.
        /// </summary>
        protected virtual DocumentListFilterData GetFilter()
            => filterRepository.GetDocumentsFilters(this.OutcomingDocs ? DocumentsQuerieMode.Outcoming : DocumentsQuerieMode.Incoming);

        /// <summary>
        /// Recognition tasks count only when Mode is not Outcoming.
        /// </summary>
        private bool HaveDocumentRecognition()
        {
            return Mode != DocumentsQuerieMode.Outcoming &&
                   documentRecognitionManager.HaveTasks();
        }

        /// <summary>
        /// Routes by result state: NoError and PartialError open the editor directly. FatalError
        /// shows an alert whose main button opens the editor and whose hide button deletes. Cancel
        /// shows one whose main button deletes and whose hide button opens the recognition detail.
        /// A null state goes straight to the detail screen. Any other value returns NoActionResult.
        /// </summary>
        private async Task<IActionResult> GoToRecognitionDocument(DocumentViewData item)
        {
            switch (item.RecognitionData.Info.ResultState)
            {
                case MobileDocumentRecognitionResultState.NoError: 
                case MobileDocumentRecognitionResultState.PartialError:
                    return GoRecognitionEdit(item);

                case MobileDocumentRecognitionResultState.FatalError:
                    return await dialogs.NewAlert()
                        .SetTitle(item.RecognitionData.Info.ErrorMessage.Title)
                        .SetMessage(item.RecognitionData.Info.ErrorMessage.Body)
                        .SetHideCancelButton(true)
                        .SetMainButton(new ButtonForAlert(" Сохранить документ ",
                            () => GoRecognitionEdit(item)))
                        .SetHideButton(new ButtonForAlert(
                        currentPlatformDetector.GetPlatform() == MobilePlatform.Ios ? "Удалить" : "  Удалить  ",
                            () => DeleteRecognition(item)), true)
                        .ShowAsync();

                case MobileDocumentRecognitionResultState.Cancel:
                    return await dialogs.NewAlert()
                        .SetTitle(item.RecognitionData.Info.ErrorMessage.Title)
                        .SetMessage(item.RecognitionData.Info.ErrorMessage.Body)
                        .SetHideCancelButton(true)
                        .SetMainButton(new ButtonForAlert(
                            currentPlatformDetector.GetPlatform() == MobilePlatform.Ios
                                ? "Удалить документ"
                                : "Удалить",
                            () => DeleteRecognition(item)), true)
                        .SetHideButton(new ButtonForAlert(
                            currentPlatformDetector.GetPlatform() == MobilePlatform.Ios
                                ? "Посмотреть сканы"
                                : "Посмотреть",
                            () => GoToDetailRecognition(item)))
                        .ShowAsync();

                case null:
                    return GoToDetailRecognition(item);
            }
            return new NoActionResult();
        }

        /// <summary>
        /// Builds the detail screen's input from the item's recognition data; the files are
        /// resolved by documentRecognitionManager from the recognition id and item.Files.
        /// </summary>
        private IActionResult GoToDetailRecognition(DocumentViewData item)
        {
            return ElbaViewModel.GoToFullscreen<DocumentRecognitionViewModel, DocumentRecognitionViewModel.InitData>(
                new DocumentRecognitionViewModel.InitData
                {
                    Id = item.RecognitionData.Id,
                    DocumentType = item.RecognitionData.Info.DocumentType,
                    Files = documentRecognitionManager.GetFiles(item.RecognitionData.Id, item.Files),
                    RecognitionResult = item.RecognitionData.Info.ResultState
                }, ScreenHistory.Push);
        }

        /// <summary>
        /// Opens the editor modally for the recognition id; when the result reports NeedToDelete,
        /// the recognition is cancelled and the list reloaded. The cast expects
        /// EditDocumentResultData as the result.
        /// </summary>
        private IActionResult GoRecognitionEdit(DocumentViewData item)
        {
            return ElbaViewModel.GoToModalFullScreen<EditDocumentViewModel, EditDocumentInputModel>(
                EditDocumentInputModel.RecognitionDocument(item.RecognitionData.Id), async resultData =>
                {
                    if (((EditDocumentViewModel.EditDocumentResultData)resultData).NeedToDelete)
                    {
                        await DeleteRecognition(item);
                    }
                });
        }

        /// <summary>
        /// Cancels first, then reloads so the item leaves the list; returning an IActionResult lets
        /// this serve directly as an alert button action.
        /// </summary>
        private async Task<IActionResult> DeleteRecognition(DocumentViewData item)
        {
            documentRecognitionManager.Cancel(item.RecognitionData.Id);
            await ReloadData(false);
            return NoActionResult.Instance;
        }

        /// <summary>
        /// Same steps as ChangeFilter, except the current filter object was mutated in place rather
        /// than replaced.
        /// </summary>
        private async Task SaveAndApplyFilter()
        {
            filterRepository.Save(DocumentViewBuilder.FilterData);
            await ListSource.Reload();
            ForceNoItemsUpdate();
        }
    }
}
