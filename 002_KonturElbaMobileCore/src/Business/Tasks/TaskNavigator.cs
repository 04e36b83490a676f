/*
 * Routes a tapped reporting task to the screen or action that handles it. GoToTask checks the
 * task's reporting mode and the abonent's enabled features in turn. SZVM tasks go to DSS or
 * processing screens. Self-insurance tasks are pulled from the server and checked for requisites.
 * Anything else opens a "can't be done in mobile" screen or the web viewer. A follow-up step that
 * must run after the wait window's work is kept in NextAction, which GoToTask and
 * GoToSelfInsuranceOutside clear first and which only GoToTask invokes itself.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Business.DSS;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.Requisites;
using Kontur.Elba.Mobile.Core.Business.SelfInsurance;
using Kontur.Elba.Mobile.Core.Business.Szvm;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.DSS;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Szvm;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.Api.Reports;
using Kontur.Elba.Mobile.Core.Common;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Storage.ApplicationStorage;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting;

namespace Kontur.Elba.Mobile.Core.Business.Tasks
{
	public class TaskNavigator
	{
		private readonly INetworkAvailability networkAvailability;
		private readonly IOrganizationContext organizationContext;
		private readonly IDatabase database;
		private readonly IDialogs dialogs;
		private readonly ElbaWebLinkHelper elbaWebLinkHelper;
		private readonly ISelfInsuranceApi selfInsuranceApi;
		private readonly AbonentState abonentState;
		private readonly IServer server;
		private readonly WaitWindowHelper waitWindowHelper;
		private readonly SelfInsuranceAnalitics selfInsuranceAnalitics;
		private readonly AnalyticsWrapper analytics;
		private readonly ISzvmApi szvmApi;
		private readonly IDssSendReportApi dssApi;
		private readonly IDeviceInfo deviceInfo;

		public TaskNavigator(INetworkAvailability networkAvailability,
			IOrganizationContext organizationContext,
			IDatabase database,
			IDialogs dialogs,
			ElbaWebLinkHelper elbaWebLinkHelper,
			ISelfInsuranceApi selfInsuranceApi,
			AbonentState abonentState,
			IServer server,
			WaitWindowHelper waitWindowHelper,
			SelfInsuranceAnalitics selfInsuranceAnalitics,
			AnalyticsWrapper analytics,
			ISzvmApi szvmApi,
			IDssSendReportApi dssApi,
			IDeviceInfo deviceInfo)
		{
			this.networkAvailability = networkAvailability;
			this.organizationContext = organizationContext;
			this.database = database;
			this.dialogs = dialogs;
			this.elbaWebLinkHelper = elbaWebLinkHelper;
			this.selfInsuranceApi = selfInsuranceApi;
			this.abonentState = abonentState;
			this.server = server;
			this.waitWindowHelper = waitWindowHelper;
			this.selfInsuranceAnalitics = selfInsuranceAnalitics;
			this.analytics = analytics;
			this.szvmApi = szvmApi;
			this.dssApi = dssApi;
			this.deviceInfo = deviceInfo;
			// SetPlace runs once here, before any Send call made by the methods below.
			selfInsuranceAnalitics.SetPlace("TaskNavigator");
		}

		/// <summary>
		/// Set inside the wait-window lambda, or by GoToSelfInsurance on MISSING_SERVER_REQUISITES,
		/// together with a NoActionResult return; callers of GoToSelfInsuranceOutside must check
		/// and invoke it themselves.
		/// </summary>
		public Func<Task<IActionResult>> NextAction { get; private set; }

		public async Task<IActionResult> GoToTask(ReportingTaskListView reportingTask, string fromScreen = "")
		{
			// Cleared first so a step left by an earlier call is not run by the check after Load.
			NextAction = null;
			// Future tasks open nothing, and this check comes before the network check, so no
			// connection alert is shown for them.
			if (reportingTask.Task.Future)
				return new NoActionResult();

			if (!networkAvailability.IsAvailable())
				return new AlertActionResult(new AlertData("Нет соединения с интернетом", "Попробуйте открыть задачу позже"));

			// The SZVM branch needs all three conditions: mode MobileOrEmployers, the Szvm feature
			// turned on, and the task available; otherwise control falls through to the
			// self-insurance check.
			if (reportingTask.Task.ReportingMode == MobileTaskReportingMode.MobileOrEmployers &&
			    abonentState.TurnedOnFeatures.Contains(MobileToggledFeature.Szvm) &&
			    reportingTask.Task.TaskIsAvailable())
			{
				//Кейс 1
				if (database.GetByIdOrDefault<Organization>(organizationContext.Require()).SelectedCertificateType == MobileCertificateType.Dss)
				{
					// Assigned through the closure because the Load lambda returns no value; it
					// stays null if the call inside never assigns it, which the check below turns
					// into an alert.
					MobileSzvmTaskInfoDss dssTaskInfoResult = null;
					await waitWindowHelper.Load(async () =>
					{
						dssTaskInfoResult = await szvmApi.GetTaskInfoDSS(reportingTask.Task.Identity);
					});

					if (dssTaskInfoResult == null)
					{
						return new AlertActionResult("Ошибка загрузки даных");
					}

					// Any non-Ok status opens the error screen, with the status converted to a DSS
					// state and the title and description taken from Error.
					if (dssTaskInfoResult.Status != MobileSzvmTaskInfoDss.TaskStatus.Ok)
					{
						return ViewModelsGotoHelpes.GoToFullscreen(new SzvmDssErrorViewModel.InitData
						{
							State = DssHelper.ConvertSzvmErrorStateToDSS(dssTaskInfoResult.Status),
							Title = dssTaskInfoResult.Error.Title,
							Message = dssTaskInfoResult.Error.AdditionalDescription,
							ReportingTask = reportingTask.Task,
						}, ScreenHistory.Push);
					}

					//Проверяем, не запущен ли уже сценарий
					var startedSaga = await dssApi.GetAlreadyStartedSaga(MobileDCType.Szvm, reportingTask.Task.Identity);

					// An already started saga resumes the DSS flow instead of showing the employee
					// list again.
					if (startedSaga != null)
					{
						return ViewModelsGotoHelpes.GoToFullscreen(new SzvmDssViewModel.InitData(startedSaga, reportingTask.Task, MobileDCType.Szvm), ScreenHistory.Push);
					}

					// Otherwise each employee from the task info is mapped Fio to Name and
					// PolicyNumber as is.
					return ViewModelsGotoHelpes.GoToFullscreen(new SzvmListViewModel.InitData(reportingTask.Task,
							dssTaskInfoResult.Employees.Select(x => new SzvmListViewModel.InitData.Employee
							{
								Name = x.Fio,
								PolicyNumber = x.PolicyNumber
							}).ToArray()
						)
						, ScreenHistory.Push);
				}
				
				//Кейс 2
				return ViewModelsGotoHelpes.GoToFullscreen<SzvmProcessingViewStep1Model, MobileTaskIdentity>(reportingTask.Task.Identity, ScreenHistory.Push);
			}

			//Показать единый классик для мобильного
			if (reportingTask.Task.ReportingMode == MobileTaskReportingMode.Mobile &&
			    abonentState.TurnedOnFeatures.Contains(MobileToggledFeature.OnlineSelfInsurance))
			{
				// The source screen is appended to the event name; with the default fromScreen the
				// event is just "From_".
				selfInsuranceAnalitics.Send("From_"+fromScreen);
				// Load returns the lambda's result. Pull runs first, so the organization read from
				// the local database reflects the server before requisites are checked.
				var result = await waitWindowHelper.Load(async () =>
				{
					await server.Pull();
					var organization = database.GetByIdOrDefault<Organization>(organizationContext.Require());
					// Missing server-side requisites cannot be filled in the app, so the alert is
					// deferred to NextAction and a NoActionResult marks that it should run.
					if (GoToWebForRequisitesForSelfInsurance(organization))
					{
						NextAction = () => MissingServerRequisites(reportingTask);
						return new NoActionResult();
					}

					// Client-side requisites that the app can edit; if any is missing, the edit
					// screen opens in self-insurance mode with the task, so filling them can lead
					// back to it.
					if (organization.Name.IsNotFilled() ||
					    organization.Surname.IsNotFilled() ||
					    organization.Inn.IsNotFilled() ||
					    !organization.RegistrationDate.HasValue ||
					    !OrganizationHelpers.HaveAnyTaxData(organization))
					{
						selfInsuranceAnalitics.Send("не указаны клиентские реквизиты");
						return ViewModelsGotoHelpes.GoToFullscreen<EditRequisitesViewModel, EditRequisitesViewModel.InputData>(new EditRequisitesViewModel.InputData(organization,
								EditRequisitesViewModel.InputMode.Normal,
								EditRequisitesViewModel.EditingMode.SelfInsurance,
								null,
								"Заполните реквизиты, и Эльба подготовит задачу",
								reportingTask),
							ScreenHistory.Push);
					}

					// GoToSelfInsurance may itself set NextAction and return NoActionResult, which
					// the check below handles the same way.
					return await GoToSelfInsurance(reportingTask, ScreenHistory.Push);
				});

				// An exact type match is used, so a subclass of NoActionResult would not trigger
				// NextAction; both conditions must hold.
				if (result.GetType() == typeof(NoActionResult) && NextAction != null)
					return await NextAction();

				return result;
			}

			//Иначе - просто открыть в вебовом просмотрщике
			if (!reportingTask.Task.Completed)
			{
				// Only tasks outside both mobile branches reach here; unfinished ones get the
				// explanation screen, completed ones open on the web.
				return new GoToFullscreenActionResult(typeof(TaskCantBeDoneInMobileViewModel), ScreenHistory.Push, reportingTask);
			}

			return GoToWebTask(reportingTask.Task);
		}

		/// <summary>
		/// discardOtherTasksOnBack: back from the web task does not come to the screen that opened
		/// it, which the web task replaces, as with skipCurrentScreen.
		/// </summary>
		public IActionResult GoToWebTask(ReportingTask reportingTask, bool skipCurrentScreen = false, bool discardOtherTasksOnBack = false)
		{
			// On this device path the raw task Url opens directly, without analytics, link lookup
			// or the skip flag.
			if (deviceInfo.IsOldUrlAndroid())
			{
				return new GoToUrlActionResult(reportingTask.Url);
			}

			Guid orgId;
			// The event is sent only when an organization is in context; the URL opens either way.
			if (organizationContext.TryGet(out orgId))
			{
				analytics.SendEvent("GoToWebTask", reportingTask.Caption, orgId.ToString());
			}

			// The URL is passed as a factory, so GetTaskUrl runs when the result is executed, not
			// here. Both back-navigation flags collapse into one argument.
			return new GoToUrlActionResult(() => GetTaskUrl(reportingTask), true, skipCurrentScreen || discardOtherTasksOnBack);
		}

		private async Task<string> GetTaskUrl(ReportingTask reportingTask)
		{
			// Looks up a web link by the query string of the task URL.
			var elbaWebLink = await elbaWebLinkHelper.Get(reportingTask.Url.GetQueryString()); //На всякий случай. Но если не найдет, то переведет как есть
			// An empty lookup falls back to the task URL unchanged.
			if (!elbaWebLink.IsFilled())
				elbaWebLink = reportingTask.Url;
			return elbaWebLink;
		}

		private async Task<IActionResult> GoToSelfInsurance(ReportingTaskListView reportingTask, ScreenHistory screenHistory = ScreenHistory.Push)
		{
			// No wait window here; GoToTask wraps this call in Load, while
			// GoToSelfInsuranceOutside calls it directly.
			var result = await selfInsuranceApi.GetTaskInfo(reportingTask.Task.Identity);

			return GoToSelfInsurance(reportingTask, result, screenHistory);
		}

		public async Task<IActionResult> GoToSelfInsuranceOutside(ReportingTaskListView reportingTask, ScreenHistory screenHistory = ScreenHistory.Push)
		{
			// Cleared here too, but not invoked: a NoActionResult from this method means the
			// caller should run NextAction.
			NextAction = null;
			return await GoToSelfInsurance(reportingTask, screenHistory);
		}

		private IActionResult GoToSelfInsurance(ReportingTaskListView reportingTask, MobileSelfInsuranceTaskInfo result, ScreenHistory screenHistory = ScreenHistory.Push)
		{
			// Maps the server status to a screen, an alert, or a deferred step.
			switch (result.Status)
			{
				case MobileSelfInsuranceTaskInfo.TaskStatus.FAILED:
					return new AlertActionResult(new AlertData("Ошибка", result.ErrorText));
				case MobileSelfInsuranceTaskInfo.TaskStatus.HAS_PROMISES:
					selfInsuranceAnalitics.Send("промисы");
					return ViewModelsGotoHelpes.GoToFullscreen<SelfInsurancePromisedContributionsWelcomeViewModel, SelfInsuranceViewModelInitInformationFull>(new SelfInsuranceViewModelInitInformationFull(result, reportingTask), screenHistory);
				case MobileSelfInsuranceTaskInfo.TaskStatus.NORMAL:
					selfInsuranceAnalitics.Send("оплата");
					return ViewModelsGotoHelpes.GoToFullscreen<SelfInsuranceViewModel, SelfInsuranceViewModelInitInformationFull>(new SelfInsuranceViewModelInitInformationFull(result, reportingTask), screenHistory);
				case MobileSelfInsuranceTaskInfo.TaskStatus.MISSING_SERVER_REQUISITES:
					// Same deferral as in GoToTask: nothing is shown now, and the alert waits in
					// NextAction.
					NextAction = () => MissingServerRequisites(reportingTask);

					return new NoActionResult();
				case MobileSelfInsuranceTaskInfo.TaskStatus.COVID:
					return ViewModelsGotoHelpes.GoToFullscreen<CovidTaskViewModel, CovidTaskViewModel.InitData>(new CovidTaskViewModel.InitData
					{
						Task = reportingTask,
						Suffered = result.SufferedFfromCovid,
						Title = "Страховые взносы"
					}, screenHistory);
				case MobileSelfInsuranceTaskInfo.TaskStatus.PATENTS:
					return ViewModelsGotoHelpes.GoToFullscreen(new SelfInsurancePatentsListViewModel.InitData(result, reportingTask, true), screenHistory);
				// Any status not listed above, including future ones, shows a generic error.
				default:
					return new AlertActionResult("Неизвестная ошибка");
			}
		}

		/// <summary>
		/// Sends its analytics event, then shows an alert with one button that opens the task on
		/// the web, and returns what ShowAsync yields.
		/// </summary>
		private async Task<IActionResult> MissingServerRequisites(ReportingTaskListView reportingTask)
		{
			selfInsuranceAnalitics.Send("не указаны серверные реквизиты");
			return await dialogs.NewAlert()
				.SetTitle("Не хватает реквизитов")
				.SetMessage("Зайдите в Эльбу через браузер, чтобы заполнить реквизиты")
				.SetBoldOnMainButtonOnIos(true)
				.SetMainButton(new ButtonForAlert("Открыть Эльбу в браузере", () =>
				{
					selfInsuranceAnalitics.Send("пошли в веб за серверными реквизитами");
					return this.GoToWebTask(reportingTask.Task);
				}))
				.ShowAsync();
		}

		/// <summary>
		/// True when any server-side requisite is missing; for example, with an address assigned
		/// and Okved filled but IfnsCode empty, the result is true.
		/// </summary>
		private bool GoToWebForRequisitesForSelfInsurance(Organization organization)
		{
			return !OrganizationHelpers.AddressIsAssigned(organization) ||
				organization.Okved.IsNotFilled() ||
				organization.IfnsCode.IsNotFilled();
		}
	}
}
