/*
 * Drives the money list screen: the base class's list source is used as a KdrLineViewBuilder, and
 * its FilterData controls the listed rows, the filter chips and the turnover totals. Each filter
 * change is saved through filterRepository, the list is reloaded, and the planned-payment header
 * and turnovers are recomputed. Turnovers are computed only while a filter is on. They are
 * formatted one line per currency, and the longest line lengths are compared with a limit derived
 * from platform and ScreenWidth to set IsBiggerTurnovers. The screen also supplies the bank
 * integration error text, sync info and the add-money menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Analytics;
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
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments;

namespace Kontur.Elba.Mobile.Core.Business.KdrLines
{
    public class KdrLineListViewModel : MainListElbaViewModel<KdrLineListViewData>
    {
        private readonly OrganizationRepository organizationRepository;
        private readonly IDialogs dialogs;
        private readonly KdrLineListViewFilterTextGenerator kdrLinesFilterTextGenerator;
        private readonly KdrLineCreateService kdrLineCreateService;
        /// <summary>
        /// Built on the first GetMenuItems call and reused afterwards.
        /// </summary>
        private MenuItem[] addMoneyMenuItems;

        private readonly UserSettingsRepository userSettingsRepository;
        private readonly GoToMoneyHelpers goToMoneyHelpers;

        private readonly PaymentsAggregationProvider paymentsAggregationProvider;
        private readonly RequisitesHelpersInstance requisitesHelpersInstance;
        private readonly KdrLineUpdatedMarker kdrLineUpdatedMarker;

        /// <summary>
        /// Set from outside; while it stays 0 the turnover label limit is 20 on iOS and 22
        /// elsewhere.
        /// </summary>
        public int ScreenWidth = 0;
        private readonly MobilePlatform currentPlatform;
        /// <summary>
        /// Longest line lengths of the last income and outcome texts, written by getTurnovers; both
        /// stay 0 until turnovers are first computed.
        /// </summary>
        private int lengthIncomeLabel = 0;
        private int lengthOutcomeLabel = 0;
        /// <summary>
        /// Null until UpdateTurnovers runs with a filter on; getTurnovers reads it only right after
        /// it is assigned.
        /// </summary>
        private CurrencyTurnover[] turnovers;

        public override string Title => "Деньги";
        protected override WhatsNewTopic WhatsNewBannerTopic => WhatsNewTopic.Money;

        public KdrLineViewBuilder KdrLineViewBuilder { get; }

        public bool ShowFormOfMoneyFilter => KdrLineViewBuilder.FilterData.FormOfMoney.HasValue;
        public string FormOfMoneyFilterCaption => kdrLinesFilterTextGenerator.GetText(KdrLineViewBuilder.FilterData.FormOfMoney);

        public bool ShowTypeFilter => KdrLineViewBuilder.FilterData.Type == KdrLineIncomingFilterType.Debit || KdrLineViewBuilder.FilterData.Type == KdrLineIncomingFilterType.Credit;
        public string TypeFilterCaption => kdrLinesFilterTextGenerator.GetText(KdrLineViewBuilder.FilterData.Type);

        public bool ShowBankAccountFilter => KdrLineViewBuilder.FilterData.BankAccount != null;
        public string BankAccountFilterCaption => kdrLinesFilterTextGenerator.GetText(KdrLineViewBuilder.FilterData.BankAccount);

        public bool ShowContractorFilter => KdrLineViewBuilder.FilterData.Contractor != null;
        public string ContractorFilterCaption => kdrLinesFilterTextGenerator.GetText(KdrLineViewBuilder.FilterData.Contractor);

        public bool ShowDateFilter => KdrLineViewBuilder.FilterData.Period != null;
        public string DateFilterCaption => kdrLinesFilterTextGenerator.GetText(KdrLineViewBuilder.FilterData.Period);

        /// <summary>
        /// True when the longest income line plus the longest outcome line exceed the width limit,
        /// e.g. 18 + 16 = 34 against a limit of 32.
        /// </summary>
        public bool IsBiggerTurnovers => (lengthIncomeLabel + lengthOutcomeLabel) > GetMaximumLengthLabelTurnovers();

        public bool IsIntegrationBanksErrorVisible => userSettingsRepository.IntegrationTerminatedBanksNames.EmptyIfNull().Any();

        /// <summary>
        /// Bank names after which the preposition "со" is used instead of "с".
        /// </summary>
        private readonly string[] sberbankSpecialNames = { "Сбербанком", "Сбером" };

        public string IntegrationBanksErrorText
        {
            get
            {
                string[] bankNames = userSettingsRepository.IntegrationTerminatedBanksNames;
                int? bankNamesCount = bankNames?.Length;
                // The preposition depends only on the first name. With null or no names the count
                // is null or 0, and the text is empty.
                string preposition = bankNamesCount > 0 && sberbankSpecialNames.Contains(bankNames[0]) ? "со" : "с";

                // One name gives "Связь со Сбером нарушена, ...", two names are joined with "и",
                // and three or more are joined with commas. The tail holds a link tag and a
                // non-breaking space.
                switch (bankNamesCount)
                {
                    case null:
                    case 0:
                        return "";

                    case 1:
                        return $"Связь {preposition} {bankNames[0]} нарушена, <a href=#>восстановите её в\u00A0веб-версии Эльбы</a>";

                    case 2:
                        return $"Связь {preposition} {bankNames[0]} и {bankNames[1]} нарушена, <a href=#>восстановите её в\u00A0веб-версии Эльбы</a>";

                    default:
                        return $"Связь {preposition} {string.Join(", ", bankNames)} нарушена, <a href=#>восстановите её в\u00A0веб-версии Эльбы</a>";
                }
            }
        }

        /// <summary>
        /// Thin space placed between an amount and its currency symbol.
        /// </summary>
        private string UTFThinsp => "\u2009";

        public KdrLineListViewModel(IServer server,
            Func<IListSourceProvider<KdrLineListViewData>> sourceProviderFactory,
            OrganizationRepository organizationRepository,
            IOrganizationScope organizationScope,
            ICurrentPlatformDetector currentPlatformDetector,
            IDialogs dialogs,
            KdrLineListViewFilterTextGenerator kdrLinesFilterTextGenerator,
            OrganizationSelectionService organizationSelectionService,
            KdrLineCreateService kdrLineCreateService,
            AnalyticsWrapper analytics,
            UserSettingsRepository userSettingsRepository,
            ExceptionsHandler exceptionsHandler,
            GoToMoneyHelpers goToMoneyHelpers,
            PaymentsAggregationProvider paymentsAggregationProvider,
            FilterRepository filterRepository,
            IWhatsNewBannerService whatsNewBannerService,
            RequisitesHelpersInstance requisitesHelpersInstance,
            KdrLineUpdatedMarker kdrLineUpdatedMarker)
            : base(server, sourceProviderFactory, currentPlatformDetector, organizationSelectionService,
                organizationRepository, analytics, exceptionsHandler, organizationScope, filterRepository,
                whatsNewBannerService)
        {
            // The base class's source provider must actually be a KdrLineViewBuilder, or this cast
            // throws. The saved filter is loaded before the list is used.
            KdrLineViewBuilder = (KdrLineViewBuilder)sourceProvider;
            KdrLineViewBuilder.FilterData = filterRepository.GetKdrLinesFilters();

            this.kdrLineCreateService = kdrLineCreateService;
            this.userSettingsRepository = userSettingsRepository;
            this.goToMoneyHelpers = goToMoneyHelpers;

            this.paymentsAggregationProvider = paymentsAggregationProvider;
            this.requisitesHelpersInstance = requisitesHelpersInstance;
            this.kdrLineUpdatedMarker = kdrLineUpdatedMarker;
            this.organizationRepository = organizationRepository;
            this.dialogs = dialogs;
            this.kdrLinesFilterTextGenerator = kdrLinesFilterTextGenerator;

            currentPlatform = currentPlatformDetector.GetPlatform();

            // Из списка не включаем строки с платежками
            ListSource.GetSkipItemsFunction = itemsList => itemsList.Count(x => x.Mode == KdrLineListViewData.ViewMode.Payment);
            SearchListSource.GetSkipItemsFunction = itemsList => itemsList.Count(x => x.Mode == KdrLineListViewData.ViewMode.Payment);

            // Only the planned-payment header is prepared here; turnovers are first computed on
            // the next filter change or reload.
            UpdatePlannedPaymentHeader();
        }

        public override Task<IActionResult> AddNew()
        {
            return dialogs
                .NewMenu()
                .AddButtons(GetMenuItems())
                .ShowAsync();
        }



        public override Task UpdateListIfEdited()
        {
            // The continuation runs however ReloadData ends, including on failure, and is not tied
            // to a particular thread.
            return ReloadData()
                .ContinueWith(a =>
                {
                    UpdateTurnoversAndOtherDataIfNeed();
                });
        }

        /// <summary>
        /// The empty panel shows when a filter leaves the list empty, or when the organization has
        /// no KdrLine at all, whatever the filter.
        /// </summary>
        public override bool IHaveNoItemsAndIMustShowPanel()
        {
            if(FilterTurnedOn && !ListSource.Any())
            {
                return true;
            }

            return !organizationScope.Select<KdrLine>().Any();
        }

        /// <summary>
        /// Resets the stored filter and copies it in without reloading the list or recomputing
        /// turnovers; the caller must do that.
        /// </summary>
        public override void ClearFilterWithoutReloading()
        {
            filterRepository.ReinitFilter();
            KdrLineViewBuilder.FilterData = filterRepository.GetKdrLinesFilters();
        }

        /// <summary>
        /// Bank entries come first, then cash entries. An empty array results when there is no
        /// organization or both collections are null or empty. The array is rebuilt on every read.
        /// </summary>
        public MobileSyncData[] SyncData
        {
            get
            {
                var org = organizationRepository.Get();
                var items = new List<MobileSyncData>();

                if ((org?.BankSyncData != null) && org.BankSyncData.Any())
                {
                    items.AddRange(org.BankSyncData.Select(x => new MobileSyncData { Date = x.UpdatedTime, BankAutomationType = x.AutomationType }));
                }

                if ((org?.CashSyncData != null) && org.CashSyncData.Any())
                {
                    items.AddRange(org.CashSyncData.Select(x => new MobileSyncData { Date = x.Date, CashProviderType = x.ProviderType }));
                }

                return items.ToArray();
            }
        }

        public bool SyncDataViewIsVisible => SyncData.Any() && !FilterTurnedOn;


        public override bool FilterTurnedOn => KdrLineViewBuilder.FilterData.HaveData();

        public override Task<IActionResult> GoToDetail(KdrLineListViewData item)
        {
            return goToMoneyHelpers.GoToDetail(item.KdrLine, null, null);
        }

        public IActionResult CreateIncomingMoney(Action onErrorCallback)
        {
            return kdrLineCreateService.GoToCreateKdrLine(false, KdrLineViewBuilder.FilterData, onErrorCallback);
        }

        public IActionResult CreateOutcomingMoney(Action onErrorCallback)
        {
            return kdrLineCreateService.GoToCreateKdrLine(true, KdrLineViewBuilder.FilterData, onErrorCallback);
        }

        /// <summary>
        /// The type is cleared in place, while the other Remove methods replace FilterData with a
        /// changed copy.
        /// </summary>
        public async Task RemoveTypeFilter()
        {
            KdrLineViewBuilder.FilterData.Type = KdrLineIncomingFilterType.All;
            await SaveAndApplyFilter();
        }

        public async Task RemoveFormOfMoneyFilter()
        {
            KdrLineViewBuilder.FilterData = KdrLineViewBuilder.FilterData.ChangeFormOfMoney(null);
            await SaveAndApplyFilter();
        }

        public async Task RemoveBankAccountFilter()
        {
            KdrLineViewBuilder.FilterData = KdrLineViewBuilder.FilterData.ChangeBankAccount(null);
            await SaveAndApplyFilter();
        }

        public async Task RemoveContractorFilter()
        {
            KdrLineViewBuilder.FilterData = KdrLineViewBuilder.FilterData.ChangeContractor(null);
            await SaveAndApplyFilter();
        }

        public async Task RemoveDateFilter()
        {
            KdrLineViewBuilder.FilterData = KdrLineViewBuilder.FilterData.ChangePeriod(null);
            await SaveAndApplyFilter();
        }

        /// <summary>
        /// The filter is saved before reloading, so a later NeedRealoadFilterFromDatabase sees no
        /// difference. Turnovers are recomputed after the reload, and the no-items panel is then
        /// refreshed.
        /// </summary>
        private async Task SaveAndApplyFilter()
        {
            filterRepository.Save(KdrLineViewBuilder.FilterData);
            await ListSource.Reload();
            UpdateTurnoversAndOtherDataIfNeed();
            ForceNoItemsUpdate();
        }

        /// <summary>
        /// True when the in-memory filter differs from the stored one, e.g. after another screen
        /// saved a new filter.
        /// </summary>
        public bool NeedRealoadFilterFromDatabase()
        {
            return !KdrLineViewBuilder.FilterData.Equals(filterRepository.GetKdrLinesFilters());
        }

        /// <summary>
        /// Adopts the stored filter without saving it back; turnovers are recomputed before the
        /// list reload here.
        /// </summary>
        public async Task ReloadFilterFromDatabase()
        {
            KdrLineViewBuilder.FilterData = filterRepository.GetKdrLinesFilters();
            UpdateTurnoversAndOtherDataIfNeed();
            await ListSource.Reload();
        }

        /// <summary>
        /// The filter is assigned and saved before turnovers are recomputed and the list reloaded.
        /// </summary>
        public async Task ChangeFilter(KdrLineListFilterData filterData)
        {
            KdrLineViewBuilder.FilterData = filterData;
            filterRepository.Save(KdrLineViewBuilder.FilterData);
            UpdateTurnoversAndOtherDataIfNeed();
            await ListSource.Reload();
        }

        /// <summary>
        /// Opens the filter screen with the current filter. A returned filter is applied only when
        /// NeedSave is set, but the no-items panel is refreshed in either case.
        /// </summary>
        public override Task<IActionResult> GoToFilterScreen()
        {
            return Task.FromResult(GoToModalFullScreen<KdrLineListFilterViewModel, KdrLineListFilterData>(
                KdrLineViewBuilder.FilterData,
                async data =>
                {
                    var model = (ModelOutputResult<KdrLineListFilterData>)data;
                    if (model.NeedSave)
                        await ChangeFilter(model.Item);
                    ForceNoItemsUpdate();
                }));
        }

        /// <summary>
        /// On iOS only the exact widths 320, 375 and 414 get their own limits (25, 30, 34); any
        /// other width gives 20. On other platforms ranges apply: below 240 gives 22, 240–319 gives
        /// 27, 320–399 gives 32, otherwise 37. For example, width 360 on Android gives 32.
        /// </summary>
        private int GetMaximumLengthLabelTurnovers()
        {
            if (currentPlatform == MobilePlatform.Ios)
            {
                switch (ScreenWidth)
                {
                    case 320: return 25;
                    case 375: return 30;
                    case 414: return 34;
                    default: return 20;
                }
            }

            if (ScreenWidth < 240)
                return 22;

            if (ScreenWidth >= 240 && ScreenWidth < 320)
                return 27;

            if (ScreenWidth >= 320 && ScreenWidth < 400)
                return 32;

            return 37; // ScreenWidth >= 400
        }

        public string IncomeTurnovers { get; private set; }
        public string OutcomeTurnovers { get; private set; }

        public bool ShowPlannedPaymentHeader { get; private set; } = false;
        public string PlannedPaymentHeaderTitle { get; private set; }

        /// <summary>
        /// Writes "0,00 ₽" when there are no turnovers or when the type filter excludes this side:
        /// Credit hides income and Debit hides outcome. Otherwise it writes one line per currency,
        /// with amount and symbol joined by a thin space and lines split by "\n". It also stores
        /// the longest line length for IsBiggerTurnovers.
        /// </summary>
        private string getTurnovers(bool isNeedIncome)
        {
            var amount = "";
            if (turnovers.Length == 0 || (KdrLineViewBuilder.FilterData.Type == KdrLineIncomingFilterType.Credit && isNeedIncome)
                || (KdrLineViewBuilder.FilterData.Type == KdrLineIncomingFilterType.Debit && !isNeedIncome))
                amount += "0,00" + UTFThinsp + "₽";
            else
            {
                for (var i = 0; i < turnovers.Length; i++)
                {
                    amount += isNeedIncome ? MoneyHelpers.FormatMoneyWithCopecksAndSpaces(turnovers[i].Income, false)
                        : MoneyHelpers.FormatMoneyWithCopecksAndSpaces(turnovers[i].Outcome, false);
                    amount += UTFThinsp + MoneyHelpers.GetCurrencySymbol(turnovers[i].CurrencyCharCode);
                    if ((i + 1) < turnovers.Length)
                        amount += "\n";
                }
            }

            if (isNeedIncome)
                lengthIncomeLabel = amount.Split('\n').Select(x => x.Length).Max();
            else
                lengthOutcomeLabel = amount.Split('\n').Select(x => x.Length).Max();

            return amount;
        }

        private void UpdatePlannedPaymentHeader()
        {
            // Counts unpaid planned payments dated today or earlier that have a date.
            var count = organizationScope.Select<PlannedPayment>()
                    .Where(x => x.Status == MobilePlannedPaymentStatus.Unpaid && x.Date <= DateTime.Today)
                    .ToArray()
                    .Count(x => x.Date != null);

            ShowPlannedPaymentHeader = count > 0;

            // A count of 0 still gets the single-payment title, but the header is hidden then. For
            // larger counts the noun form comes from StringHelpers.Plural.
            PlannedPaymentHeaderTitle = count <= 1
                ? "Пора оплатить одну платёжку"
                : $"Пора оплачивать {count} {StringHelpers.Plural(count, "платёжку", "платёжки", "платёжек")}";
        }

        private void UpdateTurnovers()
        {
            // With no filter, turnovers and both turnover texts keep their previous values.
            if (!FilterTurnedOn) return;

            // Works on a clone so the default period below does not leak into the live filter.
            var filter = KdrLineViewBuilder.FilterData.Clone();

            if (filter.Period == null)
            {
                var firstMoneypaper = organizationScope.Select<KdrLine>().OrderBy(x => x.Date).Take(1).FirstOrDefault();
                // Without a period, the range runs from the earliest KdrLine date to one year
                // after today. It starts at the registration date instead when the organization
                // has no KdrLine.
                filter.Period = new MobileNullablePeriod
                {
                    StartDate = firstMoneypaper?.Date.Date ?? organizationRepository.Get().RegistrationDate,
                    EndDate = DateTime.Today.AddYears(1)
                };
            }

            // Roubles come first, then other currencies ordered by code, which fixes the line
            // order in both texts.
            turnovers = paymentsAggregationProvider.GetRealTurnovers(filter).OrderByDescending(x => x.CurrencyCharCode == "RUB").ThenBy(y => y.CurrencyCharCode).ToArray();
            IncomeTurnovers = getTurnovers(true);
            OutcomeTurnovers = getTurnovers(false);
        }

        public void UpdateTurnoversAndOtherDataIfNeed()
        {
            UpdatePlannedPaymentHeader();
            UpdateTurnovers();
        }

        public IActionResult GoToPlannedPaymentList()
        {
            return GoToFullscreen<PlannedPaymentListViewModel>(ScreenHistory.Push);
        }

        /// <summary>
        /// The lambdas read FilterData when a button is tapped, so the cached items still use the
        /// current filter. Unlike CreateIncomingMoney, they pass no error callback.
        /// </summary>
        public override IEnumerable<MenuItem> GetMenuItems()
        {
            return addMoneyMenuItems ?? (addMoneyMenuItems = new[]
            {
                new MenuItem(
                    "Поступление",
                    () => kdrLineCreateService.GoToCreateKdrLine(false, KdrLineViewBuilder.FilterData)),
                new MenuItem(
                    "Списание",
                    () => kdrLineCreateService.GoToCreateKdrLine(true, KdrLineViewBuilder.FilterData))
            });
        }

        public IActionResult GoToBankAccountsInWeb()
        {
            // The updated mark is set before the browser opens on the bank accounts anchor.
            kdrLineUpdatedMarker.SetUpdated();
            return requisitesHelpersInstance.GoToConfigurationOfRequisites("#RequisitesBankAccounts");
        }
    }
}
