/*
 * Drives the main dashboard screen: it loads the organization's current figures, exposes them as
 * bindable properties, and turns user actions into navigation results. Init stores the
 * organization and calls ReloadData, which fills documents, balances grouped by currency, cash,
 * contractor debts, the simplified-tax amount, the money card rows and marketing content. Tasks
 * load separately through LoadTasks, reached from LoadDataAsync and OnPullToRefresh, and both
 * share the cancellation token that LoadDataAsync stores. The many computed Show flags read that
 * loaded state to decide which blocks appear, so the view should read them only after Init has
 * run. Tab switches go through delegates the view assigns, and other screens open through GoTo
 * helpers or injected services.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.Api;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Business.Contractors;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.Business.ElbaContent;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.Business.PlannedPayments;
using Kontur.Elba.Mobile.Core.Business.Requisites;
using Kontur.Elba.Mobile.Core.Business.Tasks;
using Kontur.Elba.Mobile.Core.Configuration.Infrastructure.Profile;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
using Kontur.Elba.Mobile.Core.DomainModel.ElbaContent;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.MarketingContent;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

// ReSharper disable CheckNamespace

namespace Kontur.Elba.Mobile.Core.Business.MainScreen
{
    public class DashboardViewModel : ElbaViewModel, IInitableModel<string>, IAsynchronousModel
    {
        /// <summary>
        /// Assigned by the view; UpdateWhatsNewBannerBlock invokes it only when the banner changes,
        /// so the view redraws without a full reload.
        /// </summary>
        public Action ReloadView;

        private readonly OrganizationRepository organizationRepository;
        private readonly IOrganizationScope organizationScope;
        private readonly IReportingTaskListViewFactory reportingTaskListViewFactory;
        private readonly DocumentViewBuilder documentViewBuilder;
        private readonly IServer server;
        private readonly PaymentBalanceCalculatorCache paymentBalanceCalculatorCache;
        private readonly IInstallationHistory installationHistory;
        private readonly ExceptionsHandler exceptionsHandler;
        private readonly KdrLineCreateService kdrLineCreateService;
        private readonly CreateDocumentService createDocumentService;
        private readonly ContractorDebtsService contractorDebtsService;
        private readonly CurrentProfile profile;
        private readonly ElbaEndpoint elbaEndpoint;
        private readonly SynchronizationTimestamp synchronizationTimestamp;
        /// <summary>
        /// Resolved once in the constructor; the money card layout, the demo block and the iOS
        /// last-header mark all branch on this value.
        /// </summary>
        private readonly MobilePlatform currentPlatform;
        private readonly TaskNavigator taskNavigator;
        private readonly NewOrganizationBonusHelper newOrganizationBonusHelper;
        private readonly BonusBlocksManager bonusBlocksManager;
        private readonly ReconciliationPollManager pollManager;
        private readonly FilterRepository filterRepository;
        private readonly IWhatsNewBannerService whatsNewBannerService;
        private readonly TaskRepository taskRepository;
        private readonly PlannedPaymentHelper plannedPaymentHelper;
        private readonly MarketingContentProvider marketingContentProvider;
        /// <summary>
        /// Computed once from the abonent context in the constructor; manager users never see the
        /// money, tasks, planned payment or set-INN parts of the dashboard.
        /// </summary>
        private readonly bool isNotManager;
        private readonly AnalyticsWrapper analytics;
        private readonly AnalyticsSender analyticsSender;

        public override DemoRegistrationBlockMode DemoRegistrationBlockMode
        {
            get { return DemoRegistrationBlockMode.Short; }
        }

        private bool showUsn;
        private Organization organization;

        public MoneyCardItem[] MoneyCardItems { get; private set; }

        /// <summary>
        /// Dereferences the organization, so it is valid only after Init or ReloadData has loaded
        /// one.
        /// </summary>
        public bool HaveInn => this.organization.Inn.IsFilled();

        public string ExceptionText { get; set; }
        public ContractorsDebt[] ContractorDebts { get; set; }
        public Action GoToMoneyTab { get; set; }
        public Action GoToDashboardTab { get; set; }
        public Action<GoToDocumentsTabInput> GoToDocumentsTab { get; set; }

        public DashboardBank[] BanksMoney { get; set; }

        // Cash
        public string CashMoney { get; set; }

        /// <summary>
        /// Holds the raw cash balance even when CashMoney is null because the cash block is hidden;
        /// the cash card line takes it as its numeric value.
        /// </summary>
        public decimal? CashMoneyAndroid { get; set; }

        /// <summary>
        /// The demo registration block is never offered on iOS, even in demo mode.
        /// </summary>
        public bool ShowDemoRegistrationBlock => this.installationHistory.DemoMode && this.currentPlatform != MobilePlatform.Ios;

        public string BonusText => bonusBlocksManager.GetText(false);
        public string BonusTitle => bonusBlocksManager.GetTitle(false);
        public string BonusButtonText => bonusBlocksManager.GetButtonText();
        public MobileSpecialOfferAppearanceType BonusOfferType => bonusBlocksManager.OfferType;

        public bool ShowDebugText => !this.profile.Is<ProductionProfile>();

        /// <summary>
        /// Joins the last login and the current server address, each on its own line, for
        /// non-production profiles only.
        /// </summary>
        public string DebugText => "\n" + this.installationHistory.LastAccessLogin.EmptyIfNull() + "\n" + this.elbaEndpoint.GetCurrentServer().EmptyIfNull() + "\n";

        public string CashTitle
        {
            get
            {
                // The caption depends only on the legal form: individuals get one fixed text,
                // every other form gets the other.
                if (this.organization.LegalForm == MobileLegalFormType.Individual)
                    return "Остаток наличных на сегодня";
                return "Остаток по кассе на сегодня";
            }
        }

        public override string Title
        {
            get
            {
                // Demo mode wins over any organization name; without a usable name a fixed product
                // title is shown instead.
                if (this.installationHistory.DemoMode)
                    return "Контур.Эльба - Демоверсия";

                var organizationName = OrganizationHelpers.FormatName(this.organization);
                if (!OrganizationHelpers.HaveName(this.organization))
                    return "Контур.Эльба";

                return organizationName;
            }
        }

        public bool BonusCanClose => this.bonusBlocksManager.CanClose;
        /// <summary>
        /// The two bonus flags differ only by EmptyDashboard, so at most one of them is true, and
        /// both stay false while either set-INN bonus block is shown.
        /// </summary>
        public bool ShowBonusBlock => this.EmptyDashboard && !this.ShowNewOrganizationSetInnBlock && !this.ShowNewOrganizationSetInnBlock2 && this.bonusBlocksManager.CanGetBonus;
        public bool ShowBonusBlock2 => !this.EmptyDashboard && !this.ShowNewOrganizationSetInnBlock && !this.ShowNewOrganizationSetInnBlock2 && this.bonusBlocksManager.CanGetBonus;

        /// <summary>
        /// Same split by EmptyDashboard as the bonus pair; these take precedence over the bonus
        /// blocks, which check that both are false.
        /// </summary>
        public bool ShowNewOrganizationSetInnBlock => this.isNotManager && !this.HaveInn && this.EmptyDashboard && this.newOrganizationBonusHelper.CanGetNewOrganizationBonus;
        public bool ShowNewOrganizationSetInnBlock2 => this.isNotManager && !this.HaveInn && !this.EmptyDashboard && this.newOrganizationBonusHelper.CanGetNewOrganizationBonus;

        private Guid? whatsNewCurrentBannerId;
        /// <summary>
        /// The banner is the lowest-priority block: it needs an INN, a non-empty dashboard, a
        /// current banner id, and none of the four bonus or set-INN blocks showing.
        /// </summary>
        public bool ShowWhatsNewBanner =>
            this.HaveInn && !this.EmptyDashboard && this.whatsNewCurrentBannerId != null &&
            !this.ShowBonusBlock && !this.ShowBonusBlock2 && !this.ShowNewOrganizationSetInnBlock && !this.ShowNewOrganizationSetInnBlock2;
        public string WhatsNewBannerText { get; set; }
        public string WhatsNewBannerImage { get; set; }

        /// <summary>
        /// The plain set-INN prompt is the fallback when the organization has no INN but neither
        /// bonus is available.
        /// </summary>
        public bool ShowSetInnBlock => this.isNotManager && !this.HaveInn && this.EmptyDashboard && !this.newOrganizationBonusHelper.CanGetNewOrganizationBonus && !this.bonusBlocksManager.CanGetBonus ;
        public bool ShowNewOrganizationBonusIpDescription => this.newOrganizationBonusHelper.ShowNewOrganizationBonusIpDescription;
        public bool ShowNewOrganizationTermsButton => this.newOrganizationBonusHelper.ShowNewOrganizationTermsButton;

        public bool ShowPollBlock => this.pollManager.Show && !this.EmptyDashboard;

        public bool ShowContent => !this.EmptyDashboard;

        public decimal UsnTax { get; set; }
        public ReportingTaskListView[] Tasks { get; private set; }
        public DocumentViewData[] Documents { get; private set; }

        /// <summary>
        /// Reads Documents and ContractorDebts directly, so it needs ReloadData to have filled
        /// them; a dashboard counts as empty only when tasks, documents, money and debts are all
        /// absent.
        /// </summary>
        public bool EmptyDashboard => !this.ShowTasks && this.Documents.Length == 0 && !this.ShowMoney && this.ContractorDebts.Length == 0;

        public bool CanDrawArrow { get; set; } = false;

        public bool ShowHaveNotAnythingText => this.EmptyDashboard && this.CanDrawArrow;

        public bool ShowPlannedPaymentMenu => this.isNotManager;
        /// <summary>
        /// Uses UsnTax alone, while the money card also requires the organization to be on the
        /// simplified tax, so a positive tax can show the money block with no tax row in it.
        /// </summary>
        public bool ShowMoney => this.isNotManager && (this.BanksMoney.Any() || this.CashMoney.IsFilled() || this.UsnTax > 0);
        /// <summary>
        /// While Tasks is still null, before LoadTasks has finished, the tasks block counts as
        /// shown, which keeps EmptyDashboard false during loading.
        /// </summary>
        public bool ShowTasks => this.isNotManager && (this.Tasks == null || this.Tasks.Any());
        public bool ShowMoneyMenu => this.isNotManager;

        public string HaveNotAnythingText => this.isNotManager
            ? "Создайте свой первый документ,\n" +
              "поступление или списание"
            : "Создайте свой первый документ\n" +
              "или добавьте контрагента";

        private IContentItem[] content;

        public IContentItem[] Content
        {
            get => this.content;
            set
            {
                // Keeps the existing array when the new content matches it item by item under
                // IContentItemEqualityComparer; a null on either side always replaces.
                if (this.content != null && value != null &&
                    this.content.SequenceEqual(value, new IContentItemEqualityComparer()))
                {
                    return;
                }

                this.content = value;
            }
        }

        public DashboardViewModel(OrganizationRepository organizationRepository, IOrganizationScope organizationScope,
            IReportingTaskListViewFactory reportingTaskListViewFactory, DocumentViewBuilder documentViewBuilder,
            IServer server, PaymentBalanceCalculatorCache paymentBalanceCalculatorCache,
            IInstallationHistory installationHistory, ExceptionsHandler exceptionsHandler,
            KdrLineCreateService kdrLineCreateService, CreateDocumentService createDocumentService,
            ContractorDebtsService contractorDebtsService, CurrentProfile profile, ElbaEndpoint elbaEndpoint,
            SynchronizationTimestamp synchronizationTimestamp, ICurrentPlatformDetector currentPlatformDetector,
            IAbonentContext abonentContext, TaskNavigator taskNavigator,
            NewOrganizationBonusHelper newOrganizationBonusHelper, BonusBlocksManager bonusBlocksManager,
            ReconciliationPollManager pollManager, FilterRepository filterRepository, TaskRepository taskRepository,
            IWhatsNewBannerService whatsNewBannerService, PlannedPaymentHelper plannedPaymentHelper,
            MarketingContentProvider marketingContentProvider,
            AnalyticsWrapper analytics, AnalyticsSender analyticsSender)
        {
            this.taskNavigator = taskNavigator;
            this.newOrganizationBonusHelper = newOrganizationBonusHelper;
            this.bonusBlocksManager = bonusBlocksManager;
            this.pollManager = pollManager;
            this.filterRepository = filterRepository;
            this.whatsNewBannerService = whatsNewBannerService;
            this.taskRepository = taskRepository;
            this.plannedPaymentHelper = plannedPaymentHelper;
            this.marketingContentProvider = marketingContentProvider;
            this.organizationRepository = organizationRepository;
            this.organizationScope = organizationScope;
            this.reportingTaskListViewFactory = reportingTaskListViewFactory;
            this.documentViewBuilder = documentViewBuilder;
            this.server = server;
            this.paymentBalanceCalculatorCache = paymentBalanceCalculatorCache;
            this.installationHistory = installationHistory;
            this.exceptionsHandler = exceptionsHandler;
            this.kdrLineCreateService = kdrLineCreateService;
            this.createDocumentService = createDocumentService;
            this.contractorDebtsService = contractorDebtsService;
            this.profile = profile;
            this.elbaEndpoint = elbaEndpoint;
            this.synchronizationTimestamp = synchronizationTimestamp;
            // The platform and manager status are read here once and never refreshed for the life
            // of this view model.
            this.currentPlatform = currentPlatformDetector.GetPlatform();
            this.isNotManager = !abonentContext.IsManager();
            this.analytics = analytics;
            this.analyticsSender = analyticsSender;
        }

        public void Init(string exceptionText = null)
        {
            // Stored before ReloadData, which reads the organization again and returns early if
            // none is found, leaving the other collections unset.
            this.organization = this.organizationRepository.Get();
            this.ExceptionText = exceptionText;

            this.ReloadData();
        }

        public IActionResult GoToNewOrganizationBonusTermsWeb()
        {
            return NewOrganizationBonusHelper.GoToNewOrganizationBonusTermsWeb();
        }

        public void ReloadData()
        {
            var organization = this.organizationRepository.Get();
            if (organization == null)
                return;

            this.organization = organization;
            // Only the first three documents, starting at index 0, are shown on the dashboard.
            this.Documents = this.documentViewBuilder.GetItems(0, 3).ToArray();

            var balanceData = paymentBalanceCalculatorCache.GetBalanceData(null);
            // Groups bank balances by currency code and drops currencies whose total is zero.
            // Each code yields one entry with the total of all its accounts. For example, two RUB
            // accounts of 100 and 50 give one entry of 150.
            var banks = balanceData.BanksBalances.Select(x => x.CurrencyCharCode).Distinct().ToArray().Select(charCode => new
                { charCode, s = balanceData.BanksBalances.Where(x => x.CurrencyCharCode == charCode).Sum(x => x.Sum) }).Where(x => x.s != 0).ToArray();
            // Each entry keeps the raw total for the platform and a display text of the rounded
            // total, formatted to two places, then a space and the currency symbol.
            this.BanksMoney = banks.Select(x => new DashboardBank {
                Sum = x.s,
                Currency = MoneyHelpers.GetCurrencySymbol(x.charCode),
                Text = MoneyHelpers.FormatIntDecimal(MoneyHelpers.RoundWithCopeks(x.s), 2, true) + " " + MoneyHelpers.GetCurrencySymbol(x.charCode)
            }).ToArray();

            // Cash
            this.CashMoney = balanceData.ShowCashBalance ? MoneyHelpers.FormatIntDecimal(MoneyHelpers.RoundWithCopeks(balanceData.CashBalance), 2, true) + " " + MoneyHelpers.GetRubCurrencySumbol() : null;
            // CashMoney is null when the balance data says to hide cash, and GetMoneyCardItems
            // then skips the cash rows.
            this.CashMoneyAndroid = balanceData.CashBalance;

            this.ContractorDebts = this.contractorDebtsService.GetDebtsSorted();

            this.UsnTax = this.organization.UsnTax;
            // Stored separately from UsnTax because GetMoneyCardItems adds the tax row only when
            // both a positive tax and this flag hold.
            this.showUsn = this.organization.IsUsn();

            // Must run after BanksMoney, CashMoney, UsnTax and showUsn are set above, since the
            // card rows are built from them.
            this.MoneyCardItems = this.GetMoneyCardItems();

            // Goes through the Content setter, so an unchanged content list keeps the previous
            // array instance.
            Content = this.marketingContentProvider.GetDashboardContent().ToArray();
        }

        public IActionResult GoToDocumentsList()
        {
            // A null input opens the documents tab without any filter; nothing happens if the view
            // has not assigned the delegate.
            this.GoToDocumentsTab?.Invoke(null);
            return new NoActionResult();
        }

        public IActionResult GoToDashboard()
        {
            this.GoToDashboardTab?.Invoke();
            return new NoActionResult();
        }

        public IActionResult GoToMoneyList()
        {
            this.GoToMoneyTab?.Invoke();
            return new NoActionResult();
        }

        public IActionResult GoToContractorList()
        {
            return GoTo<ContractorsListViewModel>(ScreenHistory.Push);
        }

        public IActionResult GoToTasksList()
        {
            return GoToFullscreen<TasksListViewModel>(ScreenHistory.Push);
        }

        public IActionResult GoToContent(IContentItem item)
        {
            // Show-all and courses items open the in-app content screen, passing true only for the
            // courses item; any other item is logged with its link and the organization id and
            // opened as a URL.
            if (item is ElbaContentShowAllItem || item is ElbaContentShowCoursesItem)
            {
                analyticsSender.Send("MediaContent", "Переход к контенту с дашборда");
                
                return GoToFullscreen<ElbaContentViewModel, bool>(
                    item is ElbaContentShowCoursesItem, 
                    ScreenHistory.Push);
            }

            analytics.SendEvent("MediaContent", "Dashboard: " + item.Link, this.organization?.Id.ToString().EmptyIfNull());
            
            return new GoToUrlActionResult(item.Link, true, false);
        }

        public async Task<IActionResult> GoToTask(ReportingTaskListView reportingTask)
        {
            return await this.taskNavigator.GoToTask(reportingTask, "dashboard");
        }

        public IActionResult GoToDocument(DocumentViewData item)
        {
            // Only the document id is passed to the detail screen, which loads the rest itself.
            return GoToFullscreen<DetailDocumentViewModel, DetailDocumentViewModel.InitData>(item.Document.Id, ScreenHistory.Push);
        }

        public IActionResult GoToRequisites()
        {
            return GoToFullscreen<RequisitesViewModel>(ScreenHistory.Push);
        }

        public async Task<IActionResult> OnPullToRefresh()
        {
            // If the server pull fails, the error is handled and the local data is not reloaded,
            // so the screen keeps the figures it had.
            try
            {
                // ReSharper disable once AsyncConverter.AsyncAwaitMayBeElidedHighlighting
                await server.Pull();
            }
            catch (Exception e)
            {
                this.exceptionsHandler.Handle(e);
                return new NoActionResult();
            }

            // Data reload runs before tasks are fetched again; LoadTasks reuses the token last
            // stored by LoadDataAsync.
            this.ReloadData();
            await LoadTasks();
            return new NoActionResult();
        }

        public IActionResult GoToAttentionBillsList()
        {
            // Builds an outgoing-documents filter for bills that need attention; it is saved to
            // the repository before the tab switch, so the saved filter persists even when no tab
            // delegate is assigned.
            var filterData = DocumentListFilterData.CreateEmpty(DocumentsQuerieMode.Outcoming)
                .ChangeAttention(true)
                .ChangeType(FilterDocumentType.Bill);
            this.filterRepository.Save(filterData);

            this.GoToDocumentsTab?.Invoke(new GoToDocumentsTabInput
            {
                FilterData = filterData
            });

            return new NoActionResult();
        }

        public IActionResult GoToContractor(ContractorsDebt contractor)
        {
            // Same attention filter as the bills list, narrowed to the debtor's contractor as
            // found in the organization scope by the debt's contractor id.
            var filterData = DocumentListFilterData.CreateEmpty(DocumentsQuerieMode.Outcoming)
                .ChangeAttention(true)
                .ChangeContractor(this.organizationScope.GetByIdOrDefault<Contractor>(contractor.ContractorId));
            this.filterRepository.Save(filterData);

            this.GoToDocumentsTab?.Invoke(new GoToDocumentsTabInput
            {
                FilterData = filterData
            });

            return new NoActionResult();
        }

        /// <summary>
        /// Shared between LoadDataAsync and OnPullToRefresh; it stays null until LoadDataAsync has
        /// run once.
        /// </summary>
        private CancellationToken? loadingCancellationToken;

        public async Task<IActionResult> LoadDataAsync(CancellationToken? cancellationToken)
        {
            // Stored before loading so later pull-to-refresh task loads use the same token.
            loadingCancellationToken = cancellationToken;
                
            await LoadTasks();

            return NoActionResult.Instance;
        }

        public class GoToDocumentsTabInput
        {
            public DocumentListFilterData FilterData { get; set; }
        }

        /// <summary>
        /// The numeric sum, currency symbol and preformatted text for one currency;
        /// GetMoneyCardItems turns each into one card line.
        /// </summary>
        public struct DashboardBank
        {
            public decimal? Sum { get; set; }
            public string Currency { get; set; }
            public string Text { get; set; }
        }

        public async Task<IActionResult> GoToCreateDocument(MobileDocumentType documentType, Action onErrorCallback)
        {
            // The two nulls leave the extra creation inputs unset, so a blank document of the
            // given type is opened.
            return await this.createDocumentService.GoToCreateDocument(documentType, onErrorCallback, null, null, ScreenHistory.Push);
        }

        public IActionResult CreateIncomingMoney(Action onErrorCallback)
        {
            // The boolean picks the direction: false creates an incoming money line, true in
            // CreateOutcomingMoney an outgoing one.
            return this.kdrLineCreateService.GoToCreateKdrLine(false, null, onErrorCallback);
        }

        public IActionResult CreateOutcomingMoney(Action onErrorCallback)
        {
            return this.kdrLineCreateService.GoToCreateKdrLine(true, null, onErrorCallback);
        }

        public IActionResult GoToRegistration()
        {
            return DemoRegistrationBlockHelper.GoToRegistration();
        }

        public async Task<IActionResult> GoToBonus()
        {
            // Runs synchronously despite the async signature and returns the bonus manager's
            // result directly.
            return this.bonusBlocksManager.GetBonus();
        }

        public IActionResult CloseBonus()
        {
            this.bonusBlocksManager.Cancel();
            return new NoActionResult();
        }

        public IActionResult GoToBonusTerms()
        {
            return this.bonusBlocksManager.GoToTerms();
        }

        public async Task<IActionResult> GoToPoll()
        {
            return await this.pollManager.GoToReconciliationPoll();
        }

        public async Task<IActionResult> ClosePoll()
        {
            await this.pollManager.ClosePoll();
            return new NoActionResult();
        }

        public void UpdateWhatsNewBannerBlock()
        {
            // Fields and ReloadView are touched only when the banner id differs from the stored
            // one, so repeated calls with the same banner cause no redraw.
            var currentBanner = whatsNewBannerService.GetTodayBannerData(WhatsNewTopic.Undefined);
            if (this.whatsNewCurrentBannerId != currentBanner.BannerId)
            {
                this.whatsNewCurrentBannerId = currentBanner.BannerId;
                this.WhatsNewBannerText = currentBanner.BannerText;
                this.WhatsNewBannerImage = currentBanner.BannerImage;
                ReloadView?.Invoke();
            }
        }

        public IActionResult GoToWhatsNewItem()
        {
            // Dismisses the current banner with the second argument true and returns the service's
            // result; the block is not refreshed here, unlike DismissWhatsNewItemBanner.
            return this.whatsNewCurrentBannerId != null ? whatsNewBannerService.DismissBanner(this.whatsNewCurrentBannerId.Value, true) : NoActionResult.Instance;
        }

        public IActionResult DismissWhatsNewItemBanner()
        {
            if (this.whatsNewCurrentBannerId != null)
            {
                // Dismisses with false, then refreshes the block so that another banner for today,
                // if any, replaces the dismissed one.
                var nav = whatsNewBannerService.DismissBanner(this.whatsNewCurrentBannerId.Value, false);
                UpdateWhatsNewBannerBlock();
                return nav;
            }
            return NoActionResult.Instance;

        }

        public IActionResult GoToCreateContractor(Action hideMenuCallback)
        {
            // The menu is hidden before navigation starts, so it is closed even though the new
            // screen is pushed afterwards.
            hideMenuCallback?.Invoke();
            return GoTo<CreateContractorFromFocusViewModel>(ScreenHistory.Push);
        }

        public IActionResult GoToCreatePlannedPayment(Action hideMenuCallback)
        {
            hideMenuCallback?.Invoke();
            // The helper decides whether a planned payment can be created and returns the matching
            // result.
            return this.plannedPaymentHelper.CreatePlannedPaymentIfCan();
        }

        private async Task LoadTasks()
        {
            try
            {
                if (this.organization.ShowTasks)
                {
                    // Fetches at most three current tasks and can be cancelled through the stored
                    // token.
                    var tasks = (await taskRepository.GetTopCurrentMobileTasks(3, loadingCancellationToken)).ToArray();
                    this.Tasks = tasks.Select(x => reportingTaskListViewFactory.CreateView(x)).ToArray();
                    // The final task gets IsLast so the view can style the end of the list; with
                    // no tasks nothing is marked.
                    var lastTask = this.Tasks.LastOrDefault();
                    if (lastTask != null)
                        lastTask.IsLast = true;
                }
                else
                {
                    // An empty array, unlike null, makes ShowTasks false, so the tasks block is
                    // hidden for organizations without tasks.
                    this.Tasks = Array.Empty<ReportingTaskListView>();
                }
            }
            catch (Exception e)
            {
                // On any failure Tasks keeps its previous value, which is null if no load ever
                // finished.
                this.exceptionsHandler.Handle(e);
            }
        }

        /// <summary>
        /// Builds the money card as a flat list of header and line items in the order banks, cash,
        /// then simplified tax; Android puts each header before its lines, every other platform
        /// after them.
        /// </summary>
        private MoneyCardItem[] GetMoneyCardItems()
        {
            var items = new List<MoneyCardItem>();
            var allBanks = this.BanksMoney;
            if (allBanks != null && allBanks.Length > 0 )
            {
                if (this.currentPlatform == MobilePlatform.Android)
                {
                    items.Add(MoneyCardItem.CreateHeader("Остаток по банкам на сегодня"));
                }
            
                // One line per currency from BanksMoney, in the order the currencies first
                // appeared in the balance data.
                items.AddRange(allBanks.Select(x => MoneyCardItem.CreateLine(x.Text, x.Sum, x.Currency)));

                if (this.currentPlatform != MobilePlatform.Android)
                {
                    items.Add(MoneyCardItem.CreateHeader("Остаток по банкам на сегодня"));
                }
            }

            if (this.CashMoney.IsFilled())
            {
                if (this.currentPlatform == MobilePlatform.Android)
                {
                    items.Add(MoneyCardItem.CreateHeader(this.CashTitle));
                }
            
                // The card line carries the formatted text and the raw cash balance but no
                // currency symbol argument.
                items.Add(MoneyCardItem.CreateLine(this.CashMoney, this.CashMoneyAndroid, null));
            
                if (this.currentPlatform != MobilePlatform.Android)
                {
                    items.Add(MoneyCardItem.CreateHeader(this.CashTitle));
                }
            }

            if (this.UsnTax > 0 && this.showUsn)
            {
                var lastSyncTimestamp = this.synchronizationTimestamp.GetLastUpdateTime();
                // The tax header is dated by the last synchronization time, or by the current date
                // when no synchronization has been recorded.
                var usnTax = lastSyncTimestamp != null
                    ? MoneyCardItem.CreateHeader("Налог УСН на " + lastSyncTimestamp.Value.FormatDayMonthGenitive())
                    : MoneyCardItem.CreateHeader("Налог УСН на " + DateTime.Now.FormatDayMonthGenitive());

                if (this.currentPlatform == MobilePlatform.Android)
                {
                    items.Add(usnTax);
                }
                
                // The tax amount is joined to the ruble symbol with a thin space, unlike the plain
                // space used for bank and cash lines.
                items.Add(MoneyCardItem.CreateLine(
                    MoneyHelpers.FormatIntDecimal(MoneyHelpers.RoundWithCopeks(this.UsnTax), 2, true) + "\u2009" + MoneyHelpers.GetRubCurrencySumbol(),
                    this.UsnTax,
                    null));
                
                if (this.currentPlatform != MobilePlatform.Android)
                {
                    items.Add(usnTax);
                }
            }
            
            // On iOS the last header in the list gets Last: reversing turns it into the first
            // header found, and the second reverse restores the order. For example, with banks and
            // cash the list is bank line, bank header, cash line, cash header, and only the cash
            // header is marked.
            if (this.currentPlatform == MobilePlatform.Ios)
            {
                items.Reverse();
                foreach (var item in items)
                {
                    if (item.IsHeader)
                    {
                        item.Last = true;
                        break;
                    }
                }
                items.Reverse();
            }

            return items.ToArray();
        }
    }
}
