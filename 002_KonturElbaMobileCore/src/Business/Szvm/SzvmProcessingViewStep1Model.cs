/*
 * Loads the Szvm task info for one reporting period, then either lists the employees whose names
 * go into the report or replaces the screen with a full-screen error. Init saves the task identity
 * and marks the screen as loading. LoadDataAsync then fills the texts and enables the next button
 * only for the ReadyToSend status. SendReport hands the loaded info and identity to step 2. ReInit
 * reruns the load after the error screen has set its static restart flag.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api;
using Kontur.Elba.Mobile.Core.Api.Reports;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Szvm;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting;

namespace Kontur.Elba.Mobile.Core.Business.Szvm
{
    public class SzvmProcessingViewStep1Model : ElbaViewModel, IInitableModel<MobileTaskIdentity>, IAsynchronousModel
    {
        public override string Title => "Отчётность";

        public string EmployersText { get; private set; }

        public string EmployersCountText { get; private set; }

        public bool LoadingInProgress { get; private set; }

        /// <summary>
        /// Month is treated as 1-based: Month 3 reads MonthName[2], and Month 0 would index -1 and
        /// throw.
        /// </summary>
        public string DateText => string.Format("за {0} {1} года", DateTimeHelpers.MonthName[mobileTaskIdentity.Month - 1], mobileTaskIdentity.Year);
        
        public bool GoToNextButtonEnabled { get; private set; }

        private readonly ElbaEndpoint elbaEndpoint;
        private readonly ISzvmApi szvmApi;
        private readonly ExceptionsHandler exceptionsHandler;
        private readonly ICurrentPlatformDetector currentPlatformDetector;

        public SzvmProcessingViewStep1Model(ElbaEndpoint elbaEndpoint, ISzvmApi szvmApi, ExceptionsHandler exceptionsHandler, ICurrentPlatformDetector currentPlatformDetector)
        {
            this.elbaEndpoint = elbaEndpoint;
            this.szvmApi = szvmApi;
            this.exceptionsHandler = exceptionsHandler;
            this.currentPlatformDetector = currentPlatformDetector;
        }

        /// <summary>
        /// Filled by LoadDataAsync and read by GetEmployeesText and SendReport; it stays null until
        /// a load returns.
        /// </summary>
        private MobileSzvmTaskInfo mobileSzvmTaskInfo;

        private MobileTaskIdentity mobileTaskIdentity;
        public void Init(MobileTaskIdentity theMobileTaskIdentity)
        {
            mobileTaskIdentity = theMobileTaskIdentity;
            // Set here so the screen shows loading before LoadDataAsync starts.
            LoadingInProgress = true;
        }

        public IActionResult ChangeEmployers()
        {
            // The address is the endpoint's current base URL plus a fixed login path.
            return new GoToUrlActionResult($"{elbaEndpoint.GetBaseServerUrl()}/AccessControl/Login?name=StaffEvrikaHost");
        }

        public async Task<IActionResult> LoadDataAsync(CancellationToken? cancelation)
        {
            try
            {
                LoadingInProgress = true;
                // Disabled first so a reload cannot leave the button enabled while the new status
                // is still unknown.
                GoToNextButtonEnabled = false;
                mobileSzvmTaskInfo = await szvmApi.GetTaskInfo(mobileTaskIdentity);

                // Checked after the await, so a cancelled screen neither updates texts nor
                // navigates; a null token is never treated as cancelled.
                if (cancelation != null && cancelation.Value.IsCancellationRequested)
                    return new NoActionResult();

                // Only ReadyToSend keeps this screen. Every other status replaces it with an error
                // screen that skips this one in history.
                switch (mobileSzvmTaskInfo.Status)
                {
                    case MobileSzvmTaskInfo.TaskStatus.ReadyToSend:
                        GoToNextButtonEnabled = true;
                        var employeesCount = mobileSzvmTaskInfo.Employees.Count();
                        // Zero employees gives the zero-report message. For 3 the sentence uses
                        // the word for three, the plural noun form and the plural pronoun; for
                        // exactly 1 it uses the singular pronoun.
                        EmployersCountText = employeesCount == 0 
                            ? "У вас нет сотрудников, но нужно сдать нулевой отчёт" 
                            : "В отчёт попадёт ФИО "
                            + GetEmployessCount(employeesCount)
                            + " "
                            + StringHelpers.Plural(employeesCount, "сотрудника", "сотрудников") + " и "
                            + (employeesCount == 1 ? "его" : "их") + " СНИЛС:";
                        EmployersText = GetEmployeesText();
                        return new NoActionResult();
                    case MobileSzvmTaskInfo.TaskStatus.TaskHasNoEmployees:
                        // An empty employee list reported as this status is shown as a restartable
                        // error telling the user to retry in 30 minutes, unlike a ReadyToSend task
                        // with zero employees.
                        return GoToFullscreen<SzvmProcessingErrorModel, SzvmProcessingErrorModelInputData>
                            (
                                new SzvmProcessingErrorModelInputData
                                {
                                    Heading = "Что-то пошло не&nbsp;так.\nПопробуйте ещё раз\nчерез 30&nbsp;минут",
                                    Behavior = SzvmProcessingErrorBehavior.RestartError
                                },
                                ScreenHistory.SkipMyself
                            );
                    case MobileSzvmTaskInfo.TaskStatus.SzvmProcessError:
                        return GoToFullscreen<SzvmProcessingErrorModel, SzvmProcessingErrorModelInputData>
                            (
                                new SzvmProcessingErrorModelInputData
                                {
                                    Heading = mobileSzvmTaskInfo.Error.Title,
                                    Text = mobileSzvmTaskInfo.Error.AdditionalDescription,
                                    Behavior = SzvmProcessingErrorBehavior.CommonError
                                },
                                ScreenHistory.SkipMyself
                            );
                    default:
                        return GoToFullscreen<SzvmProcessingErrorModel, SzvmProcessingErrorModelInputData>
                            (
                                new SzvmProcessingErrorModelInputData
                                {
                                    Heading = "Что-то пошло не&nbsp;так",
                                    Text = "Попробуйте позже или обратитесь в&nbsp;техническую поддержку",
                                    Behavior = SzvmProcessingErrorBehavior.CommonError
                                },
                                ScreenHistory.SkipMyself
                            );
                }
            }
            catch (Exception exc)
            {
                // The exception is reported even when cancelled; only the result differs: a
                // cancelled load returns no action, otherwise the screen closes.
                exceptionsHandler.Handle(exc);

                if (cancelation != null && cancelation.Value.IsCancellationRequested)
                    return new NoActionResult();

                return Close();
            }
            finally
            {
                // Runs on every exit, including the early returns inside the switch, so loading
                // never stays on.
                LoadingInProgress = false;
            }
        }

        private string GetEmployeesText()
        {
            // Each employee becomes surname plus initials from trimmed, null-safe parts. For
            // example, surname "X", name "yan" and no patronymic give "X y.". With only a surname
            // a trailing space is left, which the second Select trims.
            var allNames = mobileSzvmTaskInfo.Employees.Select(employee =>
                                                               {
                                                                   var patronymic = StringHelpers.EmptyIfNull(employee.Patronymic).Trim();
                                                                   var surname = StringHelpers.EmptyIfNull(employee.Surname).Trim();
                                                                   var name = StringHelpers.EmptyIfNull(employee.Name).Trim();

                                                                   return
                                                                       (StringHelpers.IsFilled(surname) ? surname + " " : "") +
                                                                       (StringHelpers.IsFilled(name) ? name[0] + "." : "") +
                                                                       (StringHelpers.IsFilled(patronymic) ? patronymic[0] + "." : "");
                                                               })
                                  .Select(name => name.Trim())
                                  .ToList();
            // Names are joined one per line.
            return StringHelpers.JoinStrings(allNames, "\n");
        }


        public IActionResult SendReport()
        {
            // Both branches open step 2 with the same data. On Android this screen is skipped in
            // history, and elsewhere it is pushed so that going back returns to it.
            if (currentPlatformDetector.GetPlatform() == MobilePlatform.Android)
                return GoTo<SzvmProcessingViewStep2Model, SzvmProcessingViewStep2ModelInputData>(
                                                                                                 new SzvmProcessingViewStep2ModelInputData(mobileSzvmTaskInfo, mobileTaskIdentity),
                                                                                                 ScreenHistory.SkipMyself);
                
            return GoTo<SzvmProcessingViewStep2Model, SzvmProcessingViewStep2ModelInputData>(
                new SzvmProcessingViewStep2ModelInputData(mobileSzvmTaskInfo, mobileTaskIdentity),
                ScreenHistory.Push);
        }

        /// <summary>
        /// Returns the genitive word for 1 to 10 and plain digits otherwise, so 12 gives "12". The
        /// caller never passes 0, because it handles an empty list separately.
        /// </summary>
        private static string GetEmployessCount(int employeesCount)
        {
            switch (employeesCount)
            {
                case 1: return "одного";
                case 2: return "двух";
                case 3: return "трёх";
                case 4: return "четырёх";
                case 5: return "пяти";
                case 6: return "шести";
                case 7: return "семи";
                case 8: return "восьми";
                case 9: return "девяти";
                case 10: return "десяти";
                default: return employeesCount.ToString();
            }
        }

        public Task ReInit()
        {
            // Does nothing unless the error screen asked for a restart, and does nothing while a
            // load is running, so two loads never overlap through this path.
            if (!SzvmProcessingErrorModel.NeedRestartSzvmProcess || LoadingInProgress)
                return Task.FromResult(0);
            
            // Cleared before loading so a second ReInit does not restart again.
            SzvmProcessingErrorModel.NeedRestartSzvmProcess = false;
            LoadingInProgress = true;
            // No token is passed, so this reload is never treated as cancelled.
            return LoadDataAsync(null);
        }
    }
}
