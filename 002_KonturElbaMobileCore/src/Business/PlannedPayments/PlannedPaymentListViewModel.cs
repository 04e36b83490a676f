/*
 * Backs the planned-payments list screen, which has an unpaid tab and a paid tab, and keeps a
 * separate filter in memory for each. The base list class loads items through a source provider.
 * Here that provider is cast to PlannedPaymentsViewBuilder, and its FilterData decides what gets
 * loaded. Each change to ListSource regroups the items into GroupedPlannedPayments for sectioned
 * display. Switching tabs or editing a filter replaces FilterData, stores it under its status and
 * reloads. Multiselect uses the IsSelected flag on each item, and paying or opening a detail first
 * raises MultiselectTurnedOff and then hands off to PlannedPaymentHelper or to navigation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.BadgeNotifications;
using Kontur.Elba.Mobile.Core.Business.ElbaContent;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.OrganizationSelection;
using Kontur.Elba.Mobile.Core.Business.PlannedPayments;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.ElbaContent;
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
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments;
using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;

namespace Kontur.Elba.Mobile.Core.Business.PlannedPayments
{
    public class PlannedPaymentListViewModel : MainListElbaViewModel<PlannedPaymentViewData>
    {
        #region Observable Properties

        /// <summary>
        /// True means the unpaid tab is shown. It starts true to match tab index 0, and ChangeTab
        /// is the only place that sets it.
        /// </summary>
        public bool UnpaidStatus { get; private set; } = true;

        #endregion

        #region ListItemBlocks

        /// <summary>
        /// Rebuilt by GetGroupedPlannedPayments on every CollectionChanged of ListSource;
        /// CanBeSelectedOnIos indexes into it by section and row.
        /// </summary>
        [NotNull]
        public GroupedPlannedPayments[] GroupedPlannedPayments { get; private set; }

        #endregion


        #region Settings

        /// <summary>
        /// Holds the last filter applied for each status, so returning to a tab restores its
        /// filter. A missing key stands for the default empty filter of that status.
        /// </summary>
        private readonly Dictionary<MobilePlannedPaymentStatus, PlannedPaymentsFilterData> Filters =
            new Dictionary<MobilePlannedPaymentStatus, PlannedPaymentsFilterData>();

        #endregion

        #region Services

        public readonly PlannedPaymentsViewBuilder PlannedPaymentsViewBuilder;

        public readonly PlannedPaymentListViewFilterTextGenerator plannedPaymentListViewFilterTextGenerator;
        private readonly PaymentReferencesProvider paymentReferencesProvider;
        private readonly PlannedPaymentHelper plannedPaymentHelper;
        private readonly IBadgeCounterRepository badgeCounterRepository;

        #endregion

        #region Events

        /// <summary>
        /// Raised before paying or opening a detail card so the view can leave multiselect mode.
        /// </summary>
        public Action MultiselectTurnedOff;

        #endregion

        #region Constructors

        public PlannedPaymentListViewModel(PlannedPaymentListViewFilterTextGenerator plannedPaymentListViewFilterTextGenerator,
                                           [NotNull] IServer server,
                                           [NotNull] Func<IListSourceProvider<PlannedPaymentViewData>> sourceProviderFactory,
                                           [NotNull] ICurrentPlatformDetector currentPlatformDetector,
                                           [NotNull] OrganizationSelectionService organizationSelectionService,
                                           [NotNull] OrganizationRepository organizationRepository,
                                           [NotNull] AnalyticsWrapper analytics,
                                           [NotNull] ExceptionsHandler exceptionsHandler,
                                           [NotNull] IOrganizationScope organizationScope,
                                           [NotNull] FilterRepository filterRepository,
                                           [NotNull] PaymentReferencesProvider paymentReferencesProvider,
                                           [NotNull] PlannedPaymentHelper plannedPaymentHelper, 
                                           [NotNull] IWhatsNewBannerService whatsNewBannerService,
                                           IBadgeCounterRepository badgeCounterRepository)
            : base(server, sourceProviderFactory, currentPlatformDetector, organizationSelectionService, organizationRepository, analytics, exceptionsHandler, organizationScope, filterRepository, whatsNewBannerService)
        {
            this.plannedPaymentListViewFilterTextGenerator = plannedPaymentListViewFilterTextGenerator;
            this.paymentReferencesProvider = paymentReferencesProvider;
            this.plannedPaymentHelper = plannedPaymentHelper;
            this.badgeCounterRepository = badgeCounterRepository;
            // The factory passed to the base class must produce a PlannedPaymentsViewBuilder,
            // otherwise this cast throws InvalidCastException during construction.
            PlannedPaymentsViewBuilder = (PlannedPaymentsViewBuilder)sourceProvider;
            plannedPaymentHelper.Log("Зашли в список");
            ClearBadgeCounter();
            // Grouping reads UnpaidStatus and FilterTurnedOn as they stand when the collection
            // changes, so the reload that follows a change to either of them is what refreshes the
            // sections.
            ListSource.CollectionChanged += (sender, args) =>
            {
                GroupedPlannedPayments = GetGroupedPlannedPayments();
            };
        }

        public void ClearBadgeCounter()
        {
            // Resets the planned-payments badge to zero for the current organization. The id
            // passed is null when the repository returns no organization.
            badgeCounterRepository.Save(BadgeCounterType.PlannedPaymentsBadgeCounter, 0,
                organizationRepository.Get()?.Id);
        }

        #endregion

        #region Display Properties

        public static bool SetFirstTabScreen { get; set; }

        public override string Title => "Платёжки";

        protected override WhatsNewTopic WhatsNewBannerTopic => WhatsNewTopic.PlannedPayments;

        public override bool ShowHeader() => true;

        #endregion

        #region List overridings

        public override bool FilterTurnedOn => PlannedPaymentsViewBuilder.FilterData.HaveData();

        public bool ShowContractorFilter => PlannedPaymentsViewBuilder.FilterData.Contractor != null;
        public bool ShowDateFilter => PlannedPaymentsViewBuilder.FilterData.Period != null;
        public string ContractorFilterCaption => plannedPaymentListViewFilterTextGenerator.GetText(PlannedPaymentsViewBuilder.FilterData.Contractor);
        public string DateFilterCaption => plannedPaymentListViewFilterTextGenerator.GetText(PlannedPaymentsViewBuilder.FilterData.Period);

        /// <summary>
        /// Shown only when the list has items and at least one of them is selected.
        /// </summary>
        public bool ShowFloatingPaymentButton => !IHaveNoItemsAndIMustShowPanel() && SelectedItemsCount > 0;

        public string EmptyListText
        {
            get
            {
                // With a filter on, the no-matches text is used on both tabs. Otherwise the unpaid
                // tab suggests ways to create a payment and the paid tab says none are paid yet.
                return FilterTurnedOn
                    ? "Нет подходящих платёжек"
                    : UnpaidStatus
                        ? "Создайте платёжку вручную, на основе входящего счёта или из задачи по уплате взносов"
                        : "У вас пока нет оплаченных платёжек";
            }
        }

        /// <summary>
        /// SelectedItems is a deferred query, so each read rescans the whole ListSource.
        /// </summary>
        public int SelectedItemsCount => SelectedItems.Count();

        private PlannedPayment[] SelectedPlannedPayments => SelectedItems.Select(x => x.PlannedPayment).ToArray();

        public int SelectedCount => SelectedItems.Count();

        public bool RightButtonEnabled => ListSource.Any();

        public string FloatingPaymentButtonText => PlannedPaymentsViewBuilder.GetPayButtonText(SelectedPlannedPayments.ToArray());
        public string FloatingPaymentButtonTextShort => PlannedPaymentsViewBuilder.GetPayButtonTextShort(SelectedPlannedPayments.ToArray());

        public async Task<IActionResult> ChangeTab(int activeTab)
        {
            // Index 0 selects unpaid and any other index selects paid. The tab's remembered
            // filter, or a fresh empty one, replaces FilterData before the search text is cleared,
            // so the reload runs with the new tab's filter.
            UnpaidStatus = activeTab == 0;
            PlannedPaymentsViewBuilder.FilterData = GetPlannedPaymentFilters(UnpaidStatus ? MobilePlannedPaymentStatus.HasNotPayment : MobilePlannedPaymentStatus.HasPayment);
            ClearSearchText();
            await ReloadData(true);
            return new NoActionResult();
        }

        protected override void AfterReload()
        {
            // On Android the badge is cleared after every reload as well as in the constructor.
            if (currentPlatformDetector.GetPlatform() == MobilePlatform.Android)
            {
                ClearBadgeCounter();
            }
        }

        #endregion

        #region Filter

        [NotNull]
        public PlannedPaymentsFilterData GetPlannedPaymentFilters(MobilePlannedPaymentStatus status)
        {
            // A status not yet in Filters, or stored as null, yields a new empty filter for that
            // status. The result is therefore never null.
            return !Filters.ContainsKey(status)
                ? PlannedPaymentsFilterData.CreateEmpty(status)
                : Filters[status] ?? PlannedPaymentsFilterData.CreateEmpty(status); //пока в Filters null, мы считаем это дефолтным фильтром со статусом, а как в него придет значение, мы дефолтный сохраняем по этому статусу и его уже перезаписываем
        }

        public override Task UpdateListIfEdited()
        {
            return ReloadData(true);
        }

        public override bool IHaveNoItemsAndIMustShowPanel()
        {
            return ListSource.Any() is false;
        }

        public async Task RemoveDateFilter()
        {
            // Only the period is dropped and the contractor part and status stay. The status
            // decides which tab's entry SaveAndApplyFilter overwrites.
            PlannedPaymentsViewBuilder.FilterData = PlannedPaymentsViewBuilder.FilterData.ChangePeriod(null, false);
            await SaveAndApplyFilter();
        }

        public async Task RemoveContractorFilter()
        {
            PlannedPaymentsViewBuilder.FilterData = PlannedPaymentsViewBuilder.FilterData.ChangeContractor(null);
            await SaveAndApplyFilter();
        }

        private async Task SaveAndApplyFilter()
        {
            // Keyed by the filter's own status, so this updates the entry for the tab currently
            // shown.
            Filters[PlannedPaymentsViewBuilder.FilterData.Status] = PlannedPaymentsViewBuilder.FilterData;
            await ListSource.Reload();
            // Runs after the reload so the empty-state panel reflects the reloaded list.
            ForceNoItemsUpdate();
        }

        /// <summary>
        /// Does nothing: the current FilterData and the saved Filters stay as they are.
        /// </summary>
        public override void ClearFilterWithoutReloading()
        {
        }

        public override Task<IActionResult> GoToFilterScreen() => Task.FromResult<IActionResult>(GoToModalFullScreen<PlannedPaymentListFilterViewModel, PlannedPaymentsFilterData>(
            PlannedPaymentsViewBuilder.FilterData,
            async data =>
            {
                // The filter screen hands back a ModelOutputResult. The empty-state refresh below
                // runs even when NeedSave is false and nothing was reloaded.
                var modelOutputResult = (ModelOutputResult<PlannedPaymentsFilterData>)data;
                if (modelOutputResult.NeedSave)
                    await ChangeFilter(modelOutputResult.Item);
                ForceNoItemsUpdate();
            }));

        public async Task ChangeFilter(PlannedPaymentsFilterData filterData)
        {
            PlannedPaymentsViewBuilder.FilterData = filterData;

            // Stored before the reload is awaited, so the tab keeps the new filter even if the
            // reload does not complete.
            Filters[filterData.Status] = filterData;

            await ListSource.Reload();

            ForceNoItemsUpdate();
        }

        public async Task<IActionResult> GoToPaySelected()
        {
            var payments = SelectedItems.Select(x => x.PlannedPayment).ToArray();

            plannedPaymentHelper.Log($"Оплата со списка из мультиселекта {payments.Length} платёжек");

            return await Pay(payments);
        }

        public async Task<IActionResult> GoToPayAll()
        {
            // With no filter, only Payment rows marked ActualPayment are paid, which are the rows
            // the unpaid tab groups first. With a filter, every Payment row is included. Example:
            // with 5 Payment rows of which 2 are actual, no filter pays 2 and a filter pays 5.
            var payments = FilterTurnedOn
                ? ListSource.Where(x => x.Mode == PlannedPaymentViewData.ViewMode.Payment).Select(x => x.PlannedPayment).ToArray()
                : ListSource.Where(x => x.Mode == PlannedPaymentViewData.ViewMode.Payment && x.ActualPayment).Select(x => x.PlannedPayment).ToArray();

            plannedPaymentHelper.Log($"Оплата со списка {payments.Length} платёжек");

            return await Pay(payments);
        }

        async Task<IActionResult> Pay(PlannedPayment[] payments)
        {
            // Multiselect is turned off before the hand-off, so selection mode does not persist
            // into the payment flow.
            MultiselectTurnedOff?.Invoke();

            // Every payment started from this list passes false as the first argument.
            return await plannedPaymentHelper.GoToPay(false, payments);
        }

        #endregion

        #region Actions

        public override Task<IActionResult> GoToDetail(PlannedPaymentViewData item)
        {
            plannedPaymentHelper.Log("Пошли в карточку платёжки");

            MultiselectTurnedOff?.Invoke();

            // A null item or a row whose Mode is not Payment returns NoActionResult without
            // navigating.
            if (item?.Mode != PlannedPaymentViewData.ViewMode.Payment)
                return Task.FromResult<IActionResult>(new NoActionResult());

            // Opening the card needs a filled operation type code that matches exactly one key in
            // the current operation type references; SingleOrDefault throws if two references
            // share that key. Without a match, the reference cache timer is invalidated and an
            // alert asks the user to refresh.
            return paymentReferencesProvider.GetOperationTypesForPlannedPayments(false, false)
                                            .SingleOrDefault(x => x.Key == item.PlannedPayment.OperationTypeCode) != null
                   && item.PlannedPayment.OperationTypeCode.IsFilled()
                ? Task.FromResult<IActionResult>(GoToFullscreen<PlannedPaymentDetailViewModel, Guid>(item.PlannedPayment.Id, ScreenHistory.Push))
                : ShowInvalidationMessage();

            Task<IActionResult> ShowInvalidationMessage()
            {
                paymentReferencesProvider.InvalidateCacheTimer();
                return Task.FromResult<IActionResult>(new AlertActionResult("Данные немного устарели. Пожалуйста, обновите страницу."));
            }
        }

        public override Task<IActionResult> AddNew() => Task.FromResult(plannedPaymentHelper.CreatePlannedPaymentIfCan());

        #endregion

        #region MultiSelect Methods

        public IEnumerable<PlannedPaymentViewData> SelectedItems => ListSource.Where(item => item.IsSelected);

        public void UnselectAllSelectedDocuments()
        {
            // Only the IsSelected flags change, not ListSource itself, so the deferred query can
            // be enumerated while it is being cleared.
            foreach (var header in SelectedItems)
                header.IsSelected = false;
        }

        public Task<IActionResult> MultiselectTurnOn() => Task.FromResult<IActionResult>(new NoActionResult());

        #endregion

        #region Back Button

        public IActionResult BackButtonClick() => Close();

        #endregion

        #region Ios

        /// <summary>
        /// Returns whether the cell at the given section and row is a Payment row. Out-of-range
        /// indexes give false, and any exception, such as a negative index or
        /// GroupedPlannedPayments not yet built, is caught and also gives false.
        /// </summary>
        public bool CanBeSelectedOnIos(int rowNumber, int groupNumber)
        {
            try
            {
                if (groupNumber < GroupedPlannedPayments.Length &&
                    rowNumber < GroupedPlannedPayments[groupNumber].Count)
                {
                    return GroupedPlannedPayments[groupNumber][rowNumber]?.Mode ==
                           PlannedPaymentViewData.ViewMode.Payment;
                }
                else
                    return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion

        [NotNull]
        private GroupedPlannedPayments[] GetGroupedPlannedPayments()
        {
            var result = new List<GroupedPlannedPayments>();
            // Example: on the unpaid tab with no filter and rows A (actual), B (not actual) and C
            // (actual), the result is two sections, [A, C] then [B]; if no row is actual, only the
            // second section appears. Every other case puts all rows in one untitled section, and
            // an empty list yields an empty array.
            if (UnpaidStatus && !FilterTurnedOn)
            {
                var prepareForPaymentPlannedPayments = new GroupedPlannedPayments(ListSource.Where((x) => x.ActualPayment), "Пора оплачивать");
                var payLaterPlannedPayments = new GroupedPlannedPayments(ListSource.Where(x => !x.ActualPayment), "Оплатить позже");
                if (prepareForPaymentPlannedPayments.Any())
                {
                    result.Add(prepareForPaymentPlannedPayments);
                }
                if (payLaterPlannedPayments.Any())
                {
                    result.Add(payLaterPlannedPayments);
                }
            }
            else
            {
                var commonPlannedPayments = new GroupedPlannedPayments(ListSource, "");
                if (commonPlannedPayments.Any())
                {
                    result.Add(commonPlannedPayments);
                }
            }

            return result.ToArray();
        }
    }
}
