/*
 * Drives a modal screen that shows the income parts (USN, ENVD, patents, USN excess) behind the
 * yearly income figure and lets the user replace the automatically calculated total with their
 * own. Init must run first: it stores the task information, task and list view it is given and
 * loads the organization from the local database, and most properties read those fields. Each
 * Change action opens a full-screen modal whose callback either swaps in returned task information
 * or calls Reload, which waits for the server pull, fetches fresh information from the API and
 * asks the view to redraw. Output hands the information object back to the caller, writing
 * ManualSum into it only when EditableSum is true.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api.Reports;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.Business.Tasks;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting;

namespace Kontur.Elba.Mobile.Core.Business.SelfInsurance
{
    public class SelfInsurancePfrViewModel : ElbaViewModel, IInitableModel<SelfInsuranceViewModelInitInformationFull>, IModalPage
    {
        private readonly IServer server;
        private readonly WaitWindowHelper waitWindowHelper;
        private readonly ISelfInsuranceApi selfInsuranceApi;
        private readonly TaskNavigator taskNavigator;
        private readonly KdrLineUpdatedMarker kdrLineUpdatedMarker;
        private readonly IDatabase database;
        private readonly IOrganizationContext organizationContext;
        private readonly SelfInsuranceAnalitics selfInsuranceAnalitics;
        private readonly ICurrentPlatformDetector currentPlatformDetector;
        /// <summary>
        /// Replaced as a whole by Reload and by the patents modal callback; Output mutates this
        /// same object before returning it.
        /// </summary>
        private MobileSelfInsuranceTaskInfo information;
        private MobileTaskIdentity taskIdentity;
        private ReportingTask task;
        private ReportingTaskListView taskListView;
        private Organization organization;
        public override string Title => "1% от дохода свыше 300 000 ₽";
        /// <summary>
        /// User-editable total; Init seeds it from the stored manual income, falling back to the
        /// automatic one.
        /// </summary>
        public decimal? ManualSum { get; set; }
        /// <summary>
        /// For example, with an automatic income of 500 000 and a manual sum of 450 000 this is
        /// true, and ReturnElbaSum puts the automatic value back.
        /// </summary>
        public bool ShowReturnElbaSum => ManualSum != information.AutoYearIncome;
        public bool EditableSum => !information.CanEditSum;
        public string Sum => MoneyHelpers.FormatMoneyWithCopecksAndSpaces(information.AutoYearIncome, false);
        public string Usn => MoneyHelpers.FormatMoneyWithCopecksAndSpaces(information.UsnIncome, false, false);
        /// <summary>
        /// The "income and expenses" label is used only for USN 15% organizations with a task year
        /// of 2021 or later.
        /// </summary>
        public string UsnTitle => organization.IsUsn15() && taskIdentity.Year >= 2021 ? "Доходы и расходы по УСН" : "Доход по УСН";
        public string Envd => MoneyHelpers.FormatMoneyWithCopecksAndSpaces(information.EnvdTotalIncome, false, false);
        public string Patent => MoneyHelpers.FormatMoneyWithCopecksAndSpaces(information.MobilePatents.IncomeSumSafe(), false);
        /// <summary>
        /// A manual excess value takes precedence over the automatically calculated one.
        /// </summary>
        public string UsnExcess => MoneyHelpers.FormatMoneyWithCopecksAndSpaces(information.UsnExcess.ManualSum ?? information.UsnExcess.AutoSum, false);
        public bool ShowUsnExcessValue => information.UsnExcess.HasExcess;
        public bool ShowUsnExcessBlock => information.ShowUsnExcessBlock;
        /// <summary>
        /// iOS gets the full wording and other platforms a shorter one; both name the year before
        /// the task year, so task year 2022 reads 2021.
        /// </summary>
        public string UsnExcessHint => currentPlatformDetector.GetPlatform() == MobilePlatform.Ios
            ? $"Превышение минимального налога над исчисленным за {taskIdentity.Year - 1} год"
            : $"Над исчисленным за {taskIdentity.Year - 1} год";
        /// <summary>
        /// Zero patents gives a generic label; otherwise the count is shown and Plural picks the
        /// Russian word form from it, so 2 gives the plural form.
        /// </summary>
        public string PatentHint => information.MobilePatents.Count() == 0
            ? "Доход по патенту"
            : $"Доход по {information.MobilePatents.Count()} {((decimal)information.MobilePatents.Count()).Plural("патенту", "патентам")}";
        /// <summary>
        /// The null-conditional makes this null when the organization or its closing date is
        /// missing, and ShowOrgCloseWarningText depends on that null.
        /// </summary>
        public string OrgCloseWarningText => organization?.ClosingDate == null ? null : "Потенциальный доход на патенте Эльба рассчитывает с учётом даты закрытия ИП — " + DateTimeHelpers.GetDDMMYYYY(organization.ClosingDate);
        public bool ShowOrgCloseWarningText => OrgCloseWarningText.IsFilled();
        public Action ReloadView { get; set; }
        public bool ShowUsn => organization.IsUsn();
        /// <summary>
        /// The ENVD block is shown only for task years before 2021.
        /// </summary>
        public bool ShowEnvd => organization.IsEnvd() && taskIdentity.Year < 2021;
        /// <summary>
        /// Patents are shown for a patent organization, or for any organization whose information
        /// already lists at least one patent.
        /// </summary>
        public bool ShowPatent => organization.IsPatent() || (information.MobilePatents != null && information.MobilePatents.Count() > 0);
        public SelfInsurancePfrViewModel(IServer server, WaitWindowHelper waitWindowHelper, ISelfInsuranceApi selfInsuranceApi, TaskNavigator taskNavigator, KdrLineUpdatedMarker kdrLineUpdatedMarker, IDatabase database, IOrganizationContext organizationContext, SelfInsuranceAnalitics selfInsuranceAnalitics, ICurrentPlatformDetector currentPlatformDetector)
        {
            this.server = server;
            this.waitWindowHelper = waitWindowHelper;
            this.selfInsuranceApi = selfInsuranceApi;
            this.taskNavigator = taskNavigator;
            this.kdrLineUpdatedMarker = kdrLineUpdatedMarker;
            this.database = database;
            this.organizationContext = organizationContext;
            this.selfInsuranceAnalitics = selfInsuranceAnalitics;
            this.currentPlatformDetector = currentPlatformDetector;
            // Sets the analytics place at construction, so every later Send on this object is
            // attributed to this screen until the place changes.
            selfInsuranceAnalitics.SetPlace("PfrMore300k");
        }
        public IActionResult ReturnElbaSum()
        {
            // Returns NoActionResult, so resetting the sum does not navigate anywhere.
            ManualSum = information.AutoYearIncome;
            return new NoActionResult();
        }
        public void Init(SelfInsuranceViewModelInitInformationFull data)
        {
            information = data.Information;
            taskIdentity = data.Task.Identity;
            task = data.Task;
            taskListView = data.TaskListView;
            // The organization id comes from the current context; GetByIdOrDefault can give null,
            // which only OrgCloseWarningText checks for.
            organization = database.GetByIdOrDefault<Organization>(organizationContext.Require());
            // A stored manual income wins over the automatic one.
            ManualSum = information.ManualYearIncome ?? information.AutoYearIncome;
        }
        public object Output()
        {
            // When EditableSum is false the information goes back unchanged apart from what Reload
            // or the patents modal put into it.
            if (EditableSum)
                information.ManualYearIncome = ManualSum;
            return information;
        }
        public IActionResult GoToEnvdInWeb()
        {
            selfInsuranceAnalitics.Send("пошли менять доходы по ЕНВД в вебе");
            return taskNavigator.GoToWebTask(task, false);
        }
        public async Task Reload()
        {
            // The whole refresh runs inside the wait window.
            await waitWindowHelper.Load(async () =>
            {
                // The task information is fetched only after any running pull has finished.
                await server.WaitPullEnds();
                var newInformation = await selfInsuranceApi.GetTaskInfo(taskIdentity);
                var oldAutoIncome = information.AutoYearIncome;
                information = newInformation;
                // A sum the user never changed keeps following the automatic value: with an old
                // automatic income of 400 000, a manual sum of 400 000 and a new automatic income
                // of 420 000, the manual sum becomes 420 000, whereas a manual sum of 350 000
                // stays as it is.
                if (oldAutoIncome == ManualSum)
                    ManualSum = information.AutoYearIncome;
                // The view redraws only if it has set ReloadView; otherwise nothing is notified.
                ReloadView?.Invoke();
            });
        }
        public IActionResult ChangeUsn()
        {
            var filter = KdrLineListFilterData.CreateEmpty();
            // For organizations registered in December 2017 or later, in the year before the task
            // year, the period starts on the registration day of the previous December. For
            // example, registration on 15 Dec 2017 with task year 2018 gives 15 Dec 2017 to 31 Dec
            // 2018. Everyone else gets the calendar year.
            if (organization.RegistrationDate.HasValue && organization.RegistrationDate.Value.Month == 12 && organization.RegistrationDate.Value.Year >= 2017 && organization.RegistrationDate.Value.Year == taskIdentity.Year - 1)
                filter = filter.ChangePeriod(new MobileNullablePeriod(
                    new DateTime(taskIdentity.Year - 1, 12, organization.RegistrationDate.Value.Day),
                    new DateTime(taskIdentity.Year, 12, 31)), false);
            else
                filter = filter.ChangePeriod(new MobileNullablePeriod(
                    new DateTime(taskIdentity.Year, 1, 1),
                    new DateTime(taskIdentity.Year, 12, 31)), false);
            selfInsuranceAnalitics.Send("пошли менять доходы по УСН");
            return GoToModalFullScreen<PaymentsFilteredListViewModel, KdrLineListFilterData>(filter, async data =>
            {
                // The marker tells whether any payment line changed while the list was open, and
                // only then is the information reloaded; it is reset every time so the next visit
                // starts clean.
                if (kdrLineUpdatedMarker.IsUpdated())
                {
                    selfInsuranceAnalitics.Send("изменили доходы по УСН");
                    await Reload();
                }
                kdrLineUpdatedMarker.SetNotUpdated();
            });
        }
        public IActionResult ChangePatents()
        {
            selfInsuranceAnalitics.Send("пошли менять доходы по патентам");
            // The modal gets the current information; in its callback only a returned
            // MobileSelfInsuranceTaskInfo replaces it, and any other result keeps the old one, but
            // the view is redrawn in both cases.
            return GoToModalFullScreen<SelfInsurancePatentsListViewModel, SelfInsurancePatentsListViewModel.InitData>(new SelfInsurancePatentsListViewModel.InitData(information, taskListView, false), x =>
            {
                if (x is MobileSelfInsuranceTaskInfo taskInfo)
                    information = taskInfo;
                ReloadView?.Invoke();
            });
        }
        public IActionResult ChangeUsnExcess()
        {
            selfInsuranceAnalitics.Send("пошли менять превышение минимального налога над исчисленным");
            return GoToModalFullScreen<SelfInsuranceUsnExcessViewModel, SelfInsuranceUsnExcessViewModel.InitData>(new SelfInsuranceUsnExcessViewModel.InitData(taskIdentity, information.UsnExcess), async data =>
            {
                // The modal's result is cast to bool, and true means the excess was changed and a
                // reload is needed.
                if ((bool)data)
                    await Reload();
            });
        }
    }
}
