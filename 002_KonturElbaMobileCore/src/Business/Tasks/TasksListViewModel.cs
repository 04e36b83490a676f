/*
 * Drives a reporting screen that has two task tabs, actual and completed, plus a form where the
 * organization's INN, registration date and tax system are filled in. Init reloads the
 * organization, this year's regional USN rates and the display flags; LoadDataAsync, tab changes
 * and pull-to-refresh all lead into loaders that turn server tasks into list views and then call
 * ReloadView. The loaders share loadingCancellationToken, and anything that arrives after
 * cancellation is dropped. On the form, InnChanged looks the INN up through focusApi into
 * tempOrganization, and the tax setters write into taxData. Save then runs the rules from Define
 * and persists either the looked-up organization or the patched current one, depending on
 * fromFocus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api;
using Kontur.Elba.Mobile.Core.Api.Focus;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Business.ElbaContent;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.Modals.Combobox;
using Kontur.Elba.Mobile.Core.Common;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.ElbaContent;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Helpers.Reflection;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Mobile.Core.UI.Validators;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting;

namespace Kontur.Elba.Mobile.Core.Business.Tasks
{
    public class TasksListViewModel : ElbaViewModel, IDefineValidation, IInitableModel<TasksListViewModel.TasksListViewModelInput>, IAsynchronousModel
    {
        /// <summary>
        /// Page size for completed tasks. The offset is the current list length, so with 200 items
        /// already loaded the next request asks for offset 200, count 100.
        /// </summary>
        private const int CompletedTasksChunkSize = 100;
        private readonly OrganizationScope organizationScope;
        private readonly OrganizationRepository organizationRepository;
        private readonly Synchronization.IServer server;
        private readonly ExceptionsHandler exceptionsHandler;
        private readonly IInstallationHistory installationHistory;
        private readonly IReportingTaskListViewFactory reportingTaskListViewFactory;
        private readonly PreloginScreenHelper preloginScreenHelper;
        private readonly ElbaWebLinkHelper elbaWebLinkHelper;
        private readonly IFocusApi focusApi;
        private readonly IDialogs dialogs;
        private readonly UIUpdatedMarker uiUpdatedMarker;
        private readonly OrganizationLocalDataRepository organizationLocalDataRepository;
        private readonly TaskNavigator taskNavigator;
        private readonly IDeviceInfo deviceInfo;
        private readonly ElbaEndpoint elbaEndpoint;
        private readonly ICurrentDateService currentDateService;
        private readonly ICurrentPlatformDetector currentPlatformDetector;
        private readonly TaskRepository taskRepository;
        private readonly IWhatsNewBannerService whatsNewBannerService;
        /// <summary>
        /// Regional rates for the current year, set by Init, or RegionUsnData.Default() when the
        /// scope has no entry for this year.
        /// </summary>
        private RegionUsnData usnRegionData;
        
        /// <summary>
        /// Cut-off date for the tax rules: a registration date before it, and Today on or after it,
        /// change which tax choices are shown and which are accepted.
        /// </summary>
        private readonly DateTime Year2021 = new DateTime(2021, 1, 1);
        /// <summary>
        /// INN of the last successful lookup. When the same INN arrives again, InnChanged clears
        /// this and revalidates instead of querying again.
        /// </summary>
        private string oldSuccessText = "";
        /// <summary>
        /// Merged clone produced by a successful lookup; Save adopts it in place of Organization
        /// when fromFocus is true.
        /// </summary>
        private Organization tempOrganization = new Organization();
        /// <summary>
        /// Tax choices edited on the form; Save copies them onto the organization only when its
        /// stored tax data does not count as filled.
        /// </summary>
        private readonly MobileTaxData taxData = new MobileTaxData();
        private readonly IGoToComboboxHelper comboboxHelper;
        private int selectedTab;
        /// <summary>
        /// Taken from the last completed-tasks response; while false, paging requests return at
        /// once.
        /// </summary>
        private bool hasMoreTasksOnServer;
        /// <summary>
        /// Last paging task started; LoadMoreCompletedTasks starts a new one only after this
        /// finishes, so two requests cannot read the same offset.
        /// </summary>
        private Task loadMoreCompletedTasks;
        private InnValidator innValidator;
        /// <summary>
        /// Set by LoadDataAsync and reused by every later load, including tab changes and
        /// refreshes.
        /// </summary>
        private CancellationToken? loadingCancellationToken;
        /// <summary>
        /// A non-null value means a banner is current and ShowWhatsNewBanner is true.
        /// </summary>
        private Guid? whatsNewCurrentBannerId;
        private bool usn;

        /// <summary>
        /// Callback invoked after the task lists or the banner change, so the view can redraw.
        /// </summary>
        public Action ReloadView;

         public TasksListViewModel(
            OrganizationScope organizationScope,
            OrganizationRepository organizationRepository,
            Synchronization.IServer server,
            ExceptionsHandler exceptionsHandler,
            IInstallationHistory installationHistory,
            IReportingTaskListViewFactory reportingTaskListViewFactory,
            PreloginScreenHelper preloginScreenHelper,
            ElbaWebLinkHelper elbaWebLinkHelper,
            IFocusApi focusApi,
            IDialogs dialogs,
            IGoToComboboxHelper comboboxHelper,
            UIUpdatedMarker uiUpdatedMarker,
            OrganizationLocalDataRepository organizationLocalDataRepository,
            TaskNavigator taskNavigator,
            IDeviceInfo deviceInfo,
            ElbaEndpoint elbaEndpoint,
            ICurrentDateService currentDateService,
            ICurrentPlatformDetector currentPlatformDetector,
            TaskRepository taskRepository,
            IWhatsNewBannerService whatsNewBannerService)
        {
            this.focusApi = focusApi;
            this.dialogs = dialogs;
            this.comboboxHelper = comboboxHelper;
            this.uiUpdatedMarker = uiUpdatedMarker;
            this.organizationLocalDataRepository = organizationLocalDataRepository;
            this.taskNavigator = taskNavigator;
            this.deviceInfo = deviceInfo;
            this.elbaEndpoint = elbaEndpoint;
            this.currentDateService = currentDateService;
            this.currentPlatformDetector = currentPlatformDetector;
            this.taskRepository = taskRepository;
            this.whatsNewBannerService = whatsNewBannerService;
            this.organizationScope = organizationScope;
            this.organizationRepository = organizationRepository;
            this.server = server;
            this.exceptionsHandler = exceptionsHandler;
            this.installationHistory = installationHistory;
            this.reportingTaskListViewFactory = reportingTaskListViewFactory;
            this.preloginScreenHelper = preloginScreenHelper;
            this.elbaWebLinkHelper = elbaWebLinkHelper;
        }

        public override string Title => "Отчётность";
        /// <summary>
        /// HaveActualTask is null before the first load, so this is true only after a load found
        /// nothing or tasks are hidden, and only on tab 0.
        /// </summary>
        public bool ShowHaveNotActualTasks => HaveActualTask == false && selectedTab == 0;
        public bool ShowHaveNotCompletedTasks => HaveCompletedTask == false && selectedTab == 1;
        public bool? HaveCompletedTask { get; private set; }
        public bool? HaveActualTask { get; private set; }
        public Organization Organization { get; private set; }
        public DateTime? RegistrationDate { get; private set; }
        public bool IsInnFilled => Organization.Inn.IsFilled();
        public bool IsRegistrationDateFilled => Organization.RegistrationDate.HasValue;

        /// <summary>
        /// After a successful lookup the registration date is not part of the check; otherwise INN,
        /// date and tax must all be filled.
        /// </summary>
        public bool AllRequisitesFilled => fromFocus ? IsInnFilled && IsTaxFilled : IsInnFilled && IsRegistrationDateFilled && IsTaxFilled;

        public event Action<decimal?> OnResetUsnTaxRate;
        public event Action OnClearValidation;

        public bool CanSetUsnRate => Organization.RegionAssigned;

        public bool ShowUsn6ValueEditor => Usn6 && CanSetUsnRate;
        public bool ShowUsn15ValueEditor => Usn15 && CanSetUsnRate;

        public bool LoggedInAtLeastOnce { get; private set; }
        public bool ShowTasks { get; private set; }
        private TasksListViewModelInput inputData { get; set; }
        public bool ReturnedFromBrowser { get; set; }
        public bool IsLoading { get; private set; }
        /// <summary>
        /// True only while a load runs and the selected tab's Have flag is still null, which
        /// separates the first load from later refreshes.
        /// </summary>
        public bool IsFirstLoading => IsLoading && (!HaveActualTask.HasValue && selectedTab == 0 || !HaveCompletedTask.HasValue && selectedTab == 1);
        public GroupedTasks[] GroupedListSourceOfActualTasks { get; private set; } = Array.Empty<GroupedTasks>();
        public ReportingTaskListView[] ListSourceOfActualTasks { get; private set; } = Array.Empty<ReportingTaskListView>();
        public ReportingTaskListView[] ListSourceOfCompletedTasks { get; private set; } = Array.Empty<ReportingTaskListView>();

        /// <summary>
        /// The setter goes through async void SelectedTabChanged, so it returns before the tab's
        /// data has loaded.
        /// </summary>
        public int SelectedTab
        {
            get => selectedTab;
            set => SelectedTabChanged(value);
        }

        /// <summary>
        /// Uses the server date from the last sync when present, so the 2021 checks follow the
        /// server rather than the device clock.
        /// </summary>
        private DateTime Today => Organization.LastSyncServerDate ?? currentDateService.Today();

        protected WhatsNewTopic WhatsNewBannerTopic => WhatsNewTopic.Reports;

        public bool ShowWhatsNewBanner => whatsNewCurrentBannerId.HasValue;
        public string WhatsNewBannerText { get; set; }
        public string WhatsNewBannerImage { get; set; }

        /// <summary>
        /// Passes true when the organization has no ClosingDate. Maps the expired, actual and
        /// future lists through the factory into three groups. Empty groups are left out of the
        /// grouped source, while the flat source always runs expired, actual, future. Example: 2
        /// expired, 0 actual and 3 future give two groups and a 5-item flat list. HaveActualTask
        /// stays false when ShowTasks is off, even if tasks exist.
        /// </summary>
        private async Task LoadActualTasksFromServer()
        {
            IsLoading = true;
            var actualTasksResult = await taskRepository.GetCurrentMobileTasks(!Organization.ClosingDate.HasValue, loadingCancellationToken);
            // A cancelled load returns before any list is replaced.
            if (loadingCancellationToken?.IsCancellationRequested == true)
                return;
            var expiredTasks = new GroupedTasks(actualTasksResult.ExpiredTasks.Select(x => reportingTaskListViewFactory.CreateView(x)),
                GroupedTasks.GroupedTasksTypes.Expired);
            var actualTasks = new GroupedTasks(actualTasksResult.ActualTasks.Select(x => reportingTaskListViewFactory.CreateView(x)),
                GroupedTasks.GroupedTasksTypes.Actual);
            var futureTasks = new GroupedTasks(actualTasksResult.FutureTasks.Select(x => reportingTaskListViewFactory.CreateView(x)),
                GroupedTasks.GroupedTasksTypes.Future);
            var groupedTasks = new List<GroupedTasks>();
            if (expiredTasks.Any())
                groupedTasks.Add(expiredTasks);
            if (actualTasks.Any())
                groupedTasks.Add(actualTasks);
            if (futureTasks.Any())
                groupedTasks.Add(futureTasks);
            ListSourceOfActualTasks = expiredTasks.Concat(actualTasks).Concat(futureTasks).ToArray();
            GroupedListSourceOfActualTasks = groupedTasks.ToArray();
            HaveActualTask = ListSourceOfActualTasks.Any() && ShowTasks;
            IsLoading = false;
            ReloadView?.Invoke();
        }

        /// <summary>
        /// Asks the service for today's banner and updates text, image and id only when the id
        /// differs, so repeated calls with the same banner do not redraw. A null id from the
        /// service hides the banner.
        /// </summary>
        public void UpdateWhatsNewBannerBlock()
        {
            if (WhatsNewBannerTopic == WhatsNewTopic.None)
                return;
            var result = whatsNewBannerService.GetTodayBannerData(WhatsNewBannerTopic);
            if (Nullable.Equals(whatsNewCurrentBannerId, result.BannerId) == false)
            {
                whatsNewCurrentBannerId = result.BannerId;
                WhatsNewBannerText = result.BannerText;
                WhatsNewBannerImage = result.BannerImage;
                ReloadView?.Invoke();
            }
        }

        /// <summary>
        /// Dismisses with needGoTo set and returns the service's result; unlike
        /// DismissWhatsNewItemBanner it does not refresh the banner block.
        /// </summary>
        public IActionResult GoToWhatsNewItem()
        {
            if (whatsNewCurrentBannerId.HasValue == false)
                return NoActionResult.Instance;
            return whatsNewBannerService.DismissBanner(whatsNewCurrentBannerId.Value, needGoTo: true);
        }

        public IActionResult DismissWhatsNewItemBanner()
        {
            if (whatsNewCurrentBannerId.HasValue == false)
                return NoActionResult.Instance;
            // Dismiss first, so that the refresh below can pick up the next banner, if any.
            var result = whatsNewBannerService.DismissBanner(whatsNewCurrentBannerId.Value);
            UpdateWhatsNewBannerBlock();
            return result;
        }

        /// <summary>
        /// With initialLoading the list is replaced from offset 0 and IsLoading is toggled.
        /// Otherwise the next chunk is appended at the current length, and nothing happens once the
        /// server has reported no more tasks. Errors go to the handler inside, so IsLoading is
        /// still reset and the view reloaded afterwards.
        /// </summary>
        private async Task LoadCompletedTasksFromServer(bool initialLoading)
        {
            if (!hasMoreTasksOnServer && !initialLoading)
                return;
            if (initialLoading)
                IsLoading = true;
            var offset = initialLoading ? 0 : ListSourceOfCompletedTasks.Length;
            try
            {
                var completedTasks = await taskRepository.GetCompletedMobileTasks(offset, CompletedTasksChunkSize, loadingCancellationToken);
                if (loadingCancellationToken?.IsCancellationRequested == true)
                    return;
                hasMoreTasksOnServer = completedTasks.HasMoreTasksOnServer;
                var tasks = completedTasks.Tasks.Select(x => reportingTaskListViewFactory.CreateView(x)).ToArray();
                // Example: 100 tasks loaded and a page of 40 returned gives 140 after appending;
                // an initial load keeps only the 40.
                ListSourceOfCompletedTasks = initialLoading
                    ? tasks
                    : ListSourceOfCompletedTasks.Concat(tasks).ToArray();
                HaveCompletedTask = ListSourceOfCompletedTasks.Any() && ShowTasks;
            }
            catch (Exception e)
            {
                exceptionsHandler.Handle(e);
            }

            // Only the initial load set IsLoading, so only it clears the flag; paging runs without
            // a loading state.
            if (initialLoading)
                IsLoading = false;
            ReloadView?.Invoke();
        }

        public IActionResult LoadMoreCompletedTasks()
        {
            try
            {
                // The task is not awaited; its own errors are handled inside
                // LoadCompletedTasksFromServer.
                if (loadMoreCompletedTasks.IsCurrentlyRunning() == false)
                    loadMoreCompletedTasks = LoadCompletedTasksFromServer(false);
            }
            catch (Exception e)
            {
                exceptionsHandler.Handle(e);
            }

            return NoActionResult.Instance;
        }

        /// <summary>
        /// Index in the flat actual list of the first task whose Identity equals the requested one,
        /// compared with object.Equals; 0 when nothing matches. Example: a match at the third item
        /// returns 2. With no identity requested, Equals(null, null) is true, so an item with a
        /// null Task or Identity matches.
        /// </summary>
        public int StartScrollTaskIndex
        {
            get
            {
                int i = 0;
                foreach (var item in ListSourceOfActualTasks.EmptyIfNull())
                {
                    if (Equals(item?.Task?.Identity, inputData?.ScrollToMobileTaskIdentity))
                        return i;
                    i++;
                }

                return 0;
            }
        }

        public void Init(TasksListViewModelInput inputData)
        {
            // A null input is replaced with an empty one, so StartScrollTaskIndex always has an
            // object to read.
            this.inputData = inputData ?? new TasksListViewModelInput();
            Init();
        }

        /// <summary>
        /// Runs on TabOpened and at the start of every LoadTasksFromServer, so the organization is
        /// re-read from the repository each time. The rates are picked by DateTimeHelpers.Now's
        /// year, not by Today.
        /// </summary>
        public void Init()
        {
            Organization = organizationRepository.Get();
            innValidator = new InnValidator(Organization.LegalForm, false);
            var usnWithRegionRates = organizationScope.Select<RegionUsnData>().Where(x => x.Year == DateTimeHelpers.Now.Year).FirstOrDefault();
            usnRegionData = usnWithRegionRates is not null ? usnWithRegionRates : RegionUsnData.Default();
            // Writes the backing field, so taxData.UsnTaxRate is untouched; the helper yields null
            // unless the form's Usn flag is on.
            if (Organization.RegionAssigned)
                usnTaxRate = GetUsnRateForCurrentRegionOrDefault();
            ShowTasks = Organization.ShowTasks;
            LoggedInAtLeastOnce = installationHistory.LoggedInAtLeastOnce;
            // Captured again on every Init; it drives ShowEnvd, ShowUsnCheckbox and the validation
            // messages.
            NotSelectedAnyTaxFormOnScreenOpening = !Organization.HaveAnyTaxData();
        }

        public async Task<IActionResult> GoToCompleteReport(ReportingTaskListView reportingTask)
        {
            return await taskNavigator.GoToTask(reportingTask, "tasksList");
        }

        public void TabOpened()
        {
            Init();
        }

        /// <summary>
        /// When the user has come back from the requisites page in the browser, the next refresh
        /// first pulls a sync inside a wait window and then reloads without forcing. Otherwise it
        /// forces a reload of the current tab. The flag is cleared inside the action, so only one
        /// refresh does the pull.
        /// </summary>
        public async Task OnPullToRefresh()
        {
            try
            {
                if (ReturnedFromBrowser)
                {
                    await dialogs.NewWaitWindow().SetAction(async () =>
                    {
                        ReturnedFromBrowser = false;
                        await server.Pull();
                        await LoadTasksFromServer(false);
                    }).ShowAsync();
                    return;
                }

                await LoadTasksFromServer(true);
            }
            catch (Exception e)
            {
                exceptionsHandler.Handle(e);
            }
        }

        /// <summary>
        /// Re-inits, then loads only the selected tab. Without forceLoad, a tab whose Have flag is
        /// already true is skipped, while null or false triggers a load. Example: tab 1 with
        /// HaveCompletedTask false loads completed tasks from offset 0.
        /// </summary>
        private async Task LoadTasksFromServer(bool forceLoad = false)
        {
            Init();
            try
            {
                if ((forceLoad || HaveActualTask != true) && selectedTab == 0)
                {
                    await LoadActualTasksFromServer();
                    return;
                }

                if ((forceLoad || HaveCompletedTask != true) && selectedTab == 1)
                    await LoadCompletedTasksFromServer(true);
            }
            catch (Exception e)
            {
                exceptionsHandler.Handle(e);
            }
        }

        public IActionResult GoToRegister()
        {
            return preloginScreenHelper.GoToFullscreeen();
        }

        /// <summary>
        /// selectedTab is set before loading so the load targets the new tab; errors are handled
        /// inside LoadTasksFromServer.
        /// </summary>
        public async void SelectedTabChanged(int num)
        {
            selectedTab = num;
            await LoadTasksFromServer();
        }

        public string Inn { get; set; }
        public bool IsIp => Organization.LegalForm == MobileLegalFormType.IP;
        private bool IsUl => Organization.LegalForm == MobileLegalFormType.UL;
        /// <summary>
        /// A null RegistrationDate makes the lifted comparison false, so ENVD stays hidden.
        /// </summary>
        public bool ShowEnvd => Organization.RegistrationDate < Year2021 && NotSelectedAnyTaxFormOnScreenOpening;
        public bool ShowNewUserUsnSelector => !ShowUsnCheckbox && !Usn;
        public bool ShowTaxBlockTitleForAndroid => ShowNewUserUsnSelector || ShowTaxBlock;
        /// <summary>
        /// IP always sees the checkbox. UL sees it only when registered before 2021 and either
        /// Today is before 2021 or no tax form was set at opening. Example: UL registered 2019,
        /// Today 2022, tax data present at opening gives false. Other legal forms never see it.
        /// </summary>
        public bool ShowUsnCheckbox
        {
            get
            {
                if (IsIp)
                    return true;
                if (IsUl)
                    return Organization.RegistrationDate < Year2021 ? Today < Year2021 || NotSelectedAnyTaxFormOnScreenOpening : false;
                return false;
            }
        }
        /// <summary>
        /// Reads the stored organization, not the form. Any of the four flags counts, except that
        /// from 2021 on ENVD alone does not. Example: Today in 2022 with only Envd gives false;
        /// Envd plus Usn6 gives true.
        /// </summary>
        public bool IsTaxFilled
        {
            get
            {
                if (Today >= Year2021 && Organization.TaxData.Envd && !Organization.TaxData.Patent && !Organization.TaxData.Usn15 && !Organization.TaxData.Usn6)
                    return false;
                return (Organization.TaxData.Envd || Organization.TaxData.Patent || Organization.TaxData.Usn15 || Organization.TaxData.Usn6);
            }
        }
        private bool NotSelectedAnyTaxFormOnScreenOpening { get; set; }
        public bool ShowTaxBlock => ShowEnvd || IsIp || ShowUsnCheckbox;
        public string UsnBlockTitleTextIos => ShowTaxBlock ? "НАСТРОЙКА УСН" : "СИСТЕМА НАЛОГООБЛОЖЕНИЯ";
        private bool fromFocus { get; set; }
        public bool HasFocusException { get; set; }
        
        /// <summary>
        /// Runs on each INN edit and returns NoActionResult on every path; its effect is in fields.
        /// It skips the lookup for an empty INN, a length other than 12 for IP or 10 for UL, or a
        /// failing INN rule. A FocusException switches back to manual entry and sets
        /// HasFocusException. The lookup result is merged into a clone, so Organization is
        /// unchanged until Save.
        /// </summary>
        public async Task<IActionResult> InnChanged()
        {
            HasFocusException = false;
            if (Inn.IsNotFilled())
                return new NoActionResult();
            if (Inn == oldSuccessText)
            {
                oldSuccessText = "";
                validation.ValidateAll();
                return new NoActionResult();
            }
            if (IsIp && Inn.Length != 12)
                return new NoActionResult();
            if (IsUl && Inn.Length != 10)
                return new NoActionResult();
            if (validation.Validate(() => Inn).IsError)
                return new NoActionResult();
            fromFocus = true;
            MobileOrganization apiOrganization;
            try
            {
                apiOrganization = await focusApi.GetOrganization(Inn);
            }
            catch (FocusException)
            {
                fromFocus = false;
                HasFocusException = true;
                return new NoActionResult();
            }
            var organization = SimpleObjectCopier.Clone(Organization);
            organization = RequisitesHelpers.Merge(organization, apiOrganization);
            // An empty merged INN means the lookup gave nothing usable; manual entry resumes and
            // tempOrganization keeps the typed INN.
            if (string.IsNullOrEmpty(organization.Inn))
            {
                fromFocus = false;
                tempOrganization.Inn = Inn;
                return new NoActionResult();
            }
            oldSuccessText = Inn;
            tempOrganization = organization;
            return new NoActionResult();
        }
        /// <summary>
        /// Form-level choice: the usn field, or Envd or Patent from taxData.
        /// </summary>
        private bool isChoosedTax => usn || Envd || Patent;
        /// <summary>
        /// Rules are keyed by property expressions; ValidateAll in InnChanged and Save runs all
        /// three.
        /// </summary>
        public void Define(ValidationRules validationRules)
        {
            validationRules.Add(() => Inn, IsValidInn);
            validationRules.Add(() => isChoosedTax, IsFilledRequisites);
            validationRules.Add(() => RegistrationDate, IsFilledRegistrationDate);
        }

        /// <summary>
        /// The typed INN is checked only when the organization has none stored.
        /// </summary>
        private ValidationResult IsValidInn(string inn)
        {
            if (!IsInnFilled)
                return innValidator.Validate(inn);
            return ValidationResult.Success();
        }
        /// <summary>
        /// Checks in order. Stored tax data that counts always passes. Pre-2021 organizations that
        /// had no tax at opening and chose nothing get the generic message. Pre-2021 organizations
        /// with no USN or Patent on the form get a message about 2021. Otherwise any choice passes.
        /// Example: registered 2020 with only Envd on the form passes the second check but fails
        /// the third.
        /// </summary>
        private ValidationResult IsFilledRequisites(bool isTaxChoosed)
        {
            if (IsTaxFilled)
                return ValidationResult.Success();
            if (NotSelectedAnyTaxFormOnScreenOpening && Organization.RegistrationDate < Year2021 && !isTaxChoosed)
                return ValidationResult.Error("Выберите систему налогообложения");
            if (Organization.RegistrationDate < Year2021 && !taxData.Usn6 && !taxData.Usn15 && !taxData.Patent)
                return ValidationResult.Error((NotSelectedAnyTaxFormOnScreenOpening ? "Выберите систему налогообложения, которую применяете с 01.01.2021, потому что ЕНВД с\u00A0этой даты уже не действует" : "Выберите систему налогообложения с 2021 года"));
            if (isTaxChoosed)
                return ValidationResult.Success();
            return ValidationResult.Error("Выберите систему налогообложения");
        }

        /// <summary>
        /// Passes when a date is stored, when the lookup succeeded, when the typed INN fails and
        /// none is stored (so only the INN error shows), or when a date was picked.
        /// </summary>
        private ValidationResult IsFilledRegistrationDate(DateTime? registrationDate)
        {
            if (IsRegistrationDateFilled)
                return ValidationResult.Success();
            if (fromFocus)
                return ValidationResult.Success();
            if (IsValidInn(Inn).IsError && !IsInnFilled)
                return ValidationResult.Success();
            if (registrationDate.ToString().IsFilled())
                return ValidationResult.Success();
            return ValidationResult.Error("Укажите дату регистрации");
        }

        /// <summary>
        /// After a lookup, Organization is replaced before IsTaxFilled is read, so the tax check
        /// applies to the merged organization. In manual mode only the missing fields are filled
        /// in, and HasEmployees is copied only for an IP not already registered as an employer.
        /// Returns false without saving when any rule fails.
        /// </summary>
        public bool Save()
        {
            if (validation.ValidateAll().IsError)
                return false;
            if (fromFocus)
            {
                Organization = tempOrganization;
                organizationLocalDataRepository.UpdateLocalData(data => data.FromFocus = true);
                if (!IsTaxFilled)
                    Organization.TaxData = taxData;
            }
            else
            {
                if (!IsInnFilled)
                    Organization.Inn = Inn.TrimTextField();
                if (!IsRegistrationDateFilled)
                    Organization.RegistrationDate = RegistrationDate;
                if (!IsTaxFilled)
                    Organization.TaxData = taxData;
                if (IsIp && !IsRegisteredAsEmployer)
                    Organization.HasEmployees = HasEmployees;
            }
            organizationRepository.Save(Organization);
            uiUpdatedMarker.SetNeedToUpdate();
            return true;
        }

        /// <summary>
        /// The picked date goes only into RegistrationDate; Save copies it when the organization
        /// has none.
        /// </summary>
        public async Task<IActionResult> ChangeDate()
        {
            return await dialogs.NewDatePicker().SetInitialDate(RegistrationDate)
                .SetAction(date =>
                {
                    RegistrationDate = date;
                }).ShowAsync();
        }

        /// <summary>
        /// Like Envd, the setter clears shown validation so a new choice is not judged against old
        /// messages.
        /// </summary>
        public bool Patent
        {
            get => taxData.Patent;
            set
            {
                taxData.Patent = value;
                OnClearValidation?.Invoke();
            }
        }

        public bool Envd
        {
            get => taxData.Envd;
            set
            {
                taxData.Envd = value;
                OnClearValidation?.Invoke();
            }
        }

        /// <summary>
        /// Turning USN on always selects USN 6 at a fixed rate of 6, not the regional rate, and
        /// reports the rate. Turning it off clears both subtypes but keeps the last rate.
        /// </summary>
        public bool Usn
        {
            get => usn;
            set
            {
                const int defaultRate = 6;
                usn = value;
                if (value)
                {
                    taxData.Usn15 = false;
                    taxData.Usn6 = true;
                    UsnTaxRate = defaultRate;
                    OnResetUsnTaxRate?.Invoke(UsnTaxRate);
                }
                else
                {
                    taxData.Usn15 = false;
                    taxData.Usn6 = false;
                }

                OnClearValidation?.Invoke();
            }
        }

        private decimal? usnTaxRate { get; set; }

        /// <summary>
        /// A null value clears only the backing field; taxData keeps its previous rate.
        /// </summary>
        public decimal? UsnTaxRate
        {
            get => usnTaxRate;
            set
            {
                usnTaxRate = value;
                if (value.HasValue)
                    taxData.UsnTaxRate = value.Value;
            }
        }

        /// <summary>
        /// Usn6 and Usn15 are exclusive: setting either one sets the other to the opposite value.
        /// When Usn is on, the regional rate replaces the current one. When Usn is off, the rate
        /// becomes null and taxData keeps its old rate.
        /// </summary>
        public bool Usn6
        {
            get => taxData.Usn6;
            set
            {
                taxData.Usn6 = value;
                taxData.Usn15 = !value;
                if (value)
                {
                    UsnTaxRate = GetUsnRateForCurrentRegionOrDefault();
                    OnResetUsnTaxRate?.Invoke(UsnTaxRate);
                }
            }
        }

        public bool Usn15
        {
            get => taxData.Usn15;
            set
            {
                taxData.Usn6 = !value;
                taxData.Usn15 = value;
                if (value)
                {
                    UsnTaxRate = GetUsnRateForCurrentRegionOrDefault();
                    OnResetUsnTaxRate?.Invoke(UsnTaxRate);
                }
            }
        }

        /// <summary>
        /// Example: with Usn on and Usn15 set, the region data's Usn15 rate is returned; with Usn
        /// off, null.
        /// </summary>
        private decimal? GetUsnRateForCurrentRegionOrDefault()
        {
            if (!Usn)
            {
                return null;
            }

            return usnRegionData.GetRate(Usn15 ? UsnType.Usn15 : UsnType.Usn6);
        }

        /// <summary>
        /// Sets ReturnedFromBrowser so the next pull-to-refresh syncs before reloading.
        /// </summary>
        public IActionResult GoToConfigurationOfRequisites()
        {
            ReturnedFromBrowser = true;
            return RequisitesHelpers.GoToConfigurationOfRequisites(elbaWebLinkHelper, deviceInfo, elbaEndpoint, "");
        }

        public string UsnRateCommentTextAndroid => RequisitesHelpers.UsnRateCommentTextAndroid(Organization, usnRegionData, taxData);
        public string UsnRateCommentText => RequisitesHelpers.UsnRateCommentText(Organization, usnRegionData, taxData);
        public bool IsRegisteredAsEmployer => Organization.HasEmployees;
        public bool HasEmployees { get; set; }
        public bool HolidaysAllowed => usnRegionData.IsTaxHolidaysAreAllowed;
        /// <summary>
        /// Null when USN is off; otherwise the selected subtype.
        /// </summary>
        private UsnType? getUsnType => !Usn ? null : Usn6 ? UsnType.Usn6 : UsnType.Usn15;

        /// <summary>
        /// Empty when USN is off. On iOS the lower-cased description gets a prefix.
        /// </summary>
        public string GetUsnTypeTitle()
        {
            var usnType = getUsnType;
            var result = !usnType.HasValue ? String.Empty : usnType.Value.GetDescription();

            if (result.IsFilled() && currentPlatformDetector.GetPlatform() == MobilePlatform.Ios)
                result = $"УСН {result.ToLowerInvariant()}";

            return result;
        }

        /// <summary>
        /// Cancelled or empty selections change nothing. Usn is set first, which resets to USN 6 at
        /// 6, and then the chosen subtype setter applies the regional rate.
        /// </summary>
        public async Task<IActionResult> ChangeUsnType()
        {
            return await comboboxHelper.GoToCombobox(RequisitesHelpers.GetUsnComboboxData(getUsnType), data =>
            {
                if (!data.NeedSave)
                    return;
                if (data.SelectedValue != null)
                {
                    var isUsn6 = data.SelectedValue.Value == UsnType.Usn6;
                    Usn = true;
                    if (isUsn6)
                        Usn6 = true;
                    else
                        Usn15 = true;
                    OnClearValidation?.Invoke();
                }
            });
        }

        /// <summary>
        /// Stores the token for every later load, then loads only the actual tasks, whichever tab
        /// is selected.
        /// </summary>
        public async Task<IActionResult> LoadDataAsync(CancellationToken? cancellationToken)
        {
            loadingCancellationToken = cancellationToken;
            try
            {
                await LoadActualTasksFromServer();
            }
            catch (Exception e)
            {
                exceptionsHandler.Handle(e);
            }

            return NoActionResult.Instance;
        }

        /// <summary>
        /// Carries the identity of the task that StartScrollTaskIndex scrolls to.
        /// </summary>
        public class TasksListViewModelInput
        {
            public MobileTaskIdentity ScrollToMobileTaskIdentity { get; set; }
        }
    }
}
