/*
 * Builds a reconciliation act with one contractor over a chosen period and then saves it. Init
 * stores the contractor id, the period and the entry flag, and it resolves the contractor.
 * LoadDataAsync and ChangeDate both go through Recalculate, which fetches the calculated data from
 * the reconciliation API and resets InitialSum. The computed properties then derive totals,
 * visibility flags and sign modes from Data and InitialSum. Init must run before anything else,
 * because every other member reads SelectedPeriod, ContractorId or Contractor.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api.Reconciliation;
using Kontur.Elba.Mobile.Core.Business.Contractors;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Chat;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reconciliation;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
using Kontur.Elba.Mobile.Core.DomainModel.ReconciliationAct;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting;
using Kontur.Elba.Mobile.Core.Synchronization;

namespace Kontur.Elba.Mobile.Core.Business.Reconciliation
{
    public class CreateReconciliationViewModel : ElbaViewModel, IInitableModel<CreateReconciliationViewModel.InitData>, IAsynchronousModel
    {
        private readonly IReconciliationApi reconciliationApi;
        private readonly IOrganizationScope organizationScope;
        private readonly WaitWindowHelper windowHelper;
        private readonly IServer server;
        private readonly ContractorUpdatedMarker contractorUpdatedMarker;
        private readonly UIUpdatedMarker uiUpdatedMarker;
        private readonly ReconciliationDateNavigator reconciliationDateNavigator;
        private readonly ReconciliationParamsProvider reconciliationParamsProvider;

        /// <summary>
        /// Called after a date change has been recalculated so the view can refresh. It may be left
        /// null, because it is invoked with ?.Invoke.
        /// </summary>
        public Action ReloadView;

        private Guid ContractorId { get; set; }

        public string DateText => $"{SelectedPeriod.StartDate.GetDDMMYYYY()} - {SelectedPeriod.EndDate.GetDDMMYYYY()}";

        private Contractor Contractor { get; set; }

        public bool LoadingInProgress { get; private set; }

        public bool FromDocumentsList { get; set; }

        /// <summary>
        /// ShowSumBlock and ShowNoItemsView are both false while loading or before the first data
        /// arrives. Once data is present, exactly one of them is true, depending on whether
        /// Data.Items has any entries.
        /// </summary>
        public bool ShowSumBlock => !LoadingInProgress && Data != null && Data.Items.Any();

        public bool ShowNoItemsView => !LoadingInProgress && Data != null && !Data.Items.Any();

        private MobileReconciliationCalculatedData Data { get; set; }

        private MobilePeriod SelectedPeriod { get; set; }

        /// <summary>
        /// This is the starting balance used in the totals. Every Recalculate overwrites it with
        /// InitialSumBase, so a value entered through ChangeInitialSum is lost when the period
        /// changes or the data reloads.
        /// </summary>
        private decimal InitialSum { get; set; }

        /// <summary>
        /// This is the server-derived starting balance, or zero before data loads. For example,
        /// TotalSum 1000 plus InitialSumByContractor -200 gives 800. It seeds InitialSum and is
        /// also passed to the initial-sum modal.
        /// </summary>
        private decimal InitialSumBase =>
            Data != null
            ? Data.Sum.TotalSum + Data.InitialSumByContractor
            : decimal.Zero;

        public decimal InitialSumAbsValue => Math.Abs(InitialSum);

        /// <summary>
        /// The sign is shown inverted. A positive InitialSum of 500 yields Minus with
        /// InitialSumAbsValue 500, and a negative one yields Plus. SumCompleteSumMode uses the same
        /// mapping.
        /// </summary>
        public SumMode InitialSumMode
        {
            get
            {
                if (InitialSum > 0)
                {
                    return SumMode.Minus;
                }
                else if (InitialSum < 0)
                {
                    return SumMode.Plus;
                }
                return SumMode.Neutral;
            }
        }

        /// <summary>
        /// This is null while Data is null. Only included items count toward the sum, and an empty
        /// item list gives 0 rather than null.
        /// </summary>
        public decimal? TotalIncome => Data?.Items
            .Where(x => x.Included)
            .Sum(x => x.Income);

        public decimal? TotalOutcome => Data?.Items
            .Where(x => x.Included)
            .Sum(x => x.Outcome);

        /// <summary>
        /// Lifted nullable arithmetic makes this null whenever Data is null. For example,
        /// InitialSum 800, income 300 and outcome 1000 give 100.
        /// </summary>
        private decimal? TotalSum => InitialSum + TotalIncome - TotalOutcome;

        public decimal TotalSumAbsValue => TotalSum == null ? 0 : Math.Abs(TotalSum.Value);

        public string TotalSumTitle => "Итого на " + SelectedPeriod.EndDate.FormatDayMonthGenitiveForOnlyCurrentYear(false, null);

        public string SumCompleteText => ReconciliationActHelper.GetSumString(TotalSum);

        /// <summary>
        /// Comparing a null total with 0 is false, so before data loads this yields Neutral.
        /// </summary>
        public SumMode IncomeSumMode => (TotalIncome > 0) ? SumMode.Plus : SumMode.Neutral;

        public SumMode OutcomeSumMode => (TotalOutcome > 0) ? SumMode.Minus : SumMode.Neutral;

        /// <summary>
        /// When TotalSum is null, both comparisons are false and the result is Neutral. A TotalSum
        /// of 100 gives Minus, which matches the inverted mapping in InitialSumMode.
        /// </summary>
        public SumMode SumCompleteSumMode
        {
            get
            {
                if (TotalSum > 0)
                {
                    return SumMode.Minus;
                }
                if (TotalSum < 0)
                {
                    return SumMode.Plus;
                }
                return SumMode.Neutral;
            }
        }

        /// <summary>
        /// These flags are true when some documents with income or outcome exist but are excluded
        /// from the totals above.
        /// </summary>
        public bool HaveNotIncludedDocsIncome => Data != null && Data.Items.Any(x => x.Income > 0 && !x.Included);

        public bool HaveNotIncludedDocsOutcome => Data != null && Data.Items.Any(x => x.Outcome > 0 && !x.Included);

        public CreateReconciliationViewModel(IReconciliationApi reconciliationApi,
            IOrganizationScope organizationScope,
            WaitWindowHelper windowHelper, IServer server, ContractorUpdatedMarker contractorUpdatedMarker,
            UIUpdatedMarker uiUpdatedMarker, ReconciliationDateNavigator reconciliationDateNavigator, ReconciliationParamsProvider reconciliationParamsProvider)
        {
            this.reconciliationApi = reconciliationApi;
            this.organizationScope = organizationScope;
            this.windowHelper = windowHelper;
            this.server = server;
            this.contractorUpdatedMarker = contractorUpdatedMarker;
            this.uiUpdatedMarker = uiUpdatedMarker;
            this.reconciliationDateNavigator = reconciliationDateNavigator;
            this.reconciliationParamsProvider = reconciliationParamsProvider;
        }

        /// <summary>
        /// Contractor.OrganizationId, resolved here, is passed with every API call in Recalculate
        /// and Save.
        /// </summary>
        public void Init(InitData data)
        {
            SelectedPeriod = data.Period;
            ContractorId = data.ContractorId;
            FromDocumentsList = data.FromDocumentsList;
            Contractor = organizationScope.GetByIdOrDefault<Contractor>(ContractorId);
            Title = "Сверка с “" + Contractor.GetShortName() + "”";
        }

        /// <summary>
        /// LoadingInProgress wraps the API call so that the Show* properties hide both blocks while
        /// the request is pending.
        /// </summary>
        private async Task Recalculate()
        {
            LoadingInProgress = true;
            var serverData = await reconciliationApi.Calculate(new MobileReconciliationControllerInputData()
            {
                Period = new MobilePeriod
                {
                    StartDate = SelectedPeriod.StartDate,
                    EndDate = SelectedPeriod.EndDate
                },
                ContractorId = ContractorId
            }, Contractor.OrganizationId);
            Data = serverData;
            // This resets any manually entered initial sum to the base that the server has just
            // calculated.
            InitialSum = InitialSumBase;
            LoadingInProgress = false;
        }

        /// <summary>
        /// The method loads data for the current period. It returns NoActionResult, so no
        /// navigation follows.
        /// </summary>
        public async Task<IActionResult> LoadDataAsync(System.Threading.CancellationToken? cancelation)
        {
            await Recalculate();
            return new NoActionResult();
        }

        /// <summary>
        /// The navigator passes back the chosen period. When that period is null, nothing changes
        /// and no reload happens.
        /// </summary>
        public async Task<IActionResult> ChangeDate()
        {
            return await reconciliationDateNavigator.Change(ContractorId, SelectedPeriod,
                async (newDate) =>
                {
                    if (newDate != null)
                    {
                        SelectedPeriod = newDate;
                        await Recalculate();
                        ReloadView?.Invoke();
                    }
                });
        }

        /// <summary>
        /// The whole save runs inside the wait window with the given caption, and the window
        /// returns the navigation result.
        /// </summary>
        public async Task<IActionResult> Save()
        {
            return await windowHelper.Wait(
                async () =>
                {
                    // Only included items go into the act, and their fields are copied one to one.
                    var data = Data.Items.Where(x => x.Included).Select(x => new MobileReconciliationActItem()
                    {
                        Date = x.Date,
                        Description = x.Description,
                        DocumentTypeCode = x.DocumentTypeCode,
                        Income = x.Income,
                        Outcome = x.Outcome,
                        Number = x.Number,
                        Type = x.Type
                    }).ToArray();

                    // Two values are sent separately. The possibly user-edited InitialSum and the
                    // document-based Data.Sum.TotalSum both reach the server.
                    var reconciliationActId = await reconciliationApi.SaveReconciliationAct(new MobileReconciliationSaveData()
                    {
                        ContractorId = ContractorId,
                        Period = SelectedPeriod,
                        InitialSum = InitialSum,
                        InitialSumByDocuments = Data.Sum.TotalSum,
                        Items = data
                    }, Contractor.OrganizationId);
                    // The pull happens before the markers are set, so screens that refresh on
                    // those markers read data that already contains the new act.
                    await server.Pull(null);
                    contractorUpdatedMarker.SetUpdated();
                    uiUpdatedMarker.SetNeedToUpdate();
                    if (FromDocumentsList)
                    {
                        var showNotificationOnListCounter = reconciliationParamsProvider.NotificationOnListCounter;
                        // The notification is requested on at most three saves started from the
                        // documents list. Counter values 0, 1 and 2 increment and set the flag,
                        // and at 3 nothing changes.
                        if (showNotificationOnListCounter < 3)
                        {
                            reconciliationParamsProvider.NotificationOnListCounter = showNotificationOnListCounter + 1;
                            reconciliationParamsProvider.NeedShowNotificationOnList = true;
                        }
                    }
                    // Opens the saved act by its returned id. Because of SkipMyself, going back
                    // does not return to this creation screen.
                    return ElbaViewModel.GoToFullscreen<DetailReconciliationActViewModel, Guid>(reconciliationActId, ScreenHistory.SkipMyself);
                },
                "Сохраняем акт сверки");
        }

        /// <summary>
        /// The modal gets the current sum, the server base and the period end date. A non-null
        /// result replaces InitialSum, and the computed totals pick it up without another API call.
        /// </summary>
        public IActionResult ChangeInitialSum()
        {
            return ElbaViewModel.GoToModal<ContractorReconciliationInitialSumSelectingViewModel, ContractorReconciliationInitialSumSelectingViewModel.InitData>(
                new ContractorReconciliationInitialSumSelectingViewModel.InitData(InitialSum, InitialSumBase, SelectedPeriod.EndDate),
                data =>
                {
                    if (data != null)
                    {
                        InitialSum = (decimal)data;
                    }
                });
        }

        /// <summary>
        /// These are the parameters the caller supplies to Init.
        /// </summary>
        public class InitData
        {
            public Guid ContractorId { get; set; }

            public MobilePeriod Period { get; set; }

            public bool FromDocumentsList { get; set; }
        }
    }
}
