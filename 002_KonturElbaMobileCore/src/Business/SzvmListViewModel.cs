/*
 * Drives the employee list screen for a monthly SZV-M reporting task and the two ways to send it:
 * a DSS signing flow or the web version. Init stores the reporting task, builds the employee lists
 * and the title, so it must run before Send, GoToBrowser or Reload, which all read ReportingTask.
 * Send starts a DSS send behind a wait window and, depending on the outcome, returns an alert, an
 * error screen or the DSS screen. GoToBrowser sets ReturnFromWeb before opening the task in the
 * web, and Reload clears it, refetches the task info and either rebuilds both employee lists or
 * navigates to an error screen.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api.Reports;
using Kontur.Elba.Mobile.Core.Business.DSS;
using Kontur.Elba.Mobile.Core.Business.Szvm;
using Kontur.Elba.Mobile.Core.Business.Tasks;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.DSS;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Szvm;

namespace Kontur.Elba.Mobile.Core.Business
{
	/// <summary>
	/// Employees and AndroidEmployees are only assigned together in ReinitEmployees, so they stay
	/// in step after Init and after a successful Reload.
	/// </summary>
	public class SzvmListViewModel : ElbaViewModel, IInitableModel<SzvmListViewModel.InitData>
	{
		private readonly IWaitWindow waitWindow;
		private readonly TaskNavigator taskNavigator;
		private readonly WaitWindowHelper waitWindowHelper;
		private readonly IDssSendReportApi dssApi;
		private readonly ISzvmApi szvmApi;
		private readonly IScreenNavigator screenNavigator;
		private readonly ISentryAppender sentryAppender;
		private readonly INetworkAvailability networkAvailability;

		public InitData.Employee[] Employees { get; private set; }
		public InitData.Employee[] AndroidEmployees { get; private set; }
		public bool ReturnFromWeb { get; set; }
		private ReportingTask ReportingTask { get; set; }

		public SzvmListViewModel(
			IWaitWindow waitWindow,
			TaskNavigator taskNavigator,
			WaitWindowHelper waitWindowHelper,
			IDssSendReportApi dssApi,
			ISzvmApi szvmApi,
			IScreenNavigator screenNavigator,
			ISentryAppender sentryAppender,
			INetworkAvailability networkAvailability)
		{
			this.waitWindow = waitWindow;
			this.taskNavigator = taskNavigator;
			this.waitWindowHelper = waitWindowHelper;
			this.dssApi = dssApi;
			this.szvmApi = szvmApi;
			this.screenNavigator = screenNavigator;
			this.sentryAppender = sentryAppender;
			this.networkAvailability = networkAvailability;
		}
		
		public void Init(InitData data)
		{
			ReportingTask = data.ReportingTask;

			ReinitEmployees(data.Employees);
			// Month is 1-based while MonthName is indexed from 0, hence the minus one: Month 3
			// reads MonthName[2].
			Title = $"СЗВ-М за {DateTimeHelpers.MonthName[ReportingTask.Identity.Month - 1]} {ReportingTask.Identity.Year} года";
		}

		private void ReinitEmployees(InitData.Employee[] employees)
		{
			// Keeps only employees whose Name passes IsFilled, so unnamed entries from either Init
			// or Reload never reach the lists.
			Employees = employees.Where(x => x.Name.IsFilled()).ToArray();
			// Same employees plus one blank Employee appended at the end, so three named employees
			// give four entries here.
			AndroidEmployees = Employees.Append(new InitData.Employee()).ToArray();
		}

		public async Task<IActionResult> Send()
		{
			// Stays null if BeginSend throws, because the exception is only reported and swallowed
			// inside the wait callback; the null check below relies on this.
			MobileBeginDssOperationResult beginDssSendReportResult = null;
			await waitWindowHelper.Wait(async () =>
			{
				try
				{
					beginDssSendReportResult = await dssApi.BeginSend(MobileDCType.PFR, ReportingTask.Identity);
				}
				catch (Exception e)
				{
					sentryAppender.Send("Подписывали СЗВ-М с DSS", e);
				}

				return new NoActionResult();
			}, "Отправляем");
			// Separates a lost connection, which gets an alert, from any other failure, which
			// opens a fullscreen error pushed onto the screen history.
			if (beginDssSendReportResult == null)
			{
				if (!networkAvailability.IsAvailable())
				{
					return new AlertActionResult(new AlertData
					{
						Message = "Попробуйте позже, когда связь восстановится",
						Title = "Нет соединения с интернетом"
					});
				}

				return GoToFullscreen<SzvmDssErrorViewModel, SzvmDssErrorViewModel.InitData>(new SzvmDssErrorViewModel.InitData
				{
					State = DssErrorState.Error,
					Title = "Что-то пошло не так",
					Message = "Попробуйте отправить отчёт снова через 30 минут"
				}, ScreenHistory.Push);
			}

			// Reached only when BeginSend returned a result, which is handed on together with the
			// task and the PFR document type.
			return GoTo<SzvmDssViewModel, SzvmDssViewModel.InitData>(
				new SzvmDssViewModel.InitData(beginDssSendReportResult, ReportingTask, MobileDCType.PFR),
				ScreenHistory.SkipMyself);
		}

		public IActionResult GoToBrowser()
		{
			ReturnFromWeb = true;
			return taskNavigator.GoToWebTask(ReportingTask, false);
		}

		public async Task Reload()
		{
			// Stays null when GetTaskInfoDSS throws, since the catch only reports to Sentry; the
			// null check below uses that to choose the generic error screen.
			MobileSzvmTaskInfoDss dssTaskInfoResult = null;
			await waitWindow.ShowAsync(async token =>
			{
				try
				{
					dssTaskInfoResult = await szvmApi.GetTaskInfoDSS(ReportingTask.Identity);
				}
				catch (Exception e)
				{
					sentryAppender.Send("Перезагружали данные по СЗВ-М с DSS после похода в браузер", e);
				}
				
				return new NoActionResult();
			}, "Загружаем данные", "Отменить", false);
			// Cleared whether or not the reload succeeded, so a failed reload does not leave the
			// flag set.
			ReturnFromWeb = false;

			if (dssTaskInfoResult == null)
			{
				screenNavigator.GoTo(typeof(SzvmDssErrorViewModel), ScreenHistory.SkipMyself, new SzvmDssErrorViewModel.InitData
				{
					State = DssErrorState.Error,
					Title = "Что-то пошло не так",
					Message = "Попробуйте отправить отчёт снова через 30 минут",
					ReportingTask = ReportingTask
				}, null, true, false, false, true);
				return;
			}

			// Any status other than Done opens the error screen with a state converted from that
			// status and the server-supplied error title and description.
			if (dssTaskInfoResult.Status != MobileSzvmTaskInfoDss.TaskStatus.Done)
			{
				screenNavigator.GoTo(typeof(SzvmDssErrorViewModel), ScreenHistory.SkipMyself, new SzvmDssErrorViewModel.InitData
				{
					State = DssHelper.ConvertSzvmErrorStateToDSS(dssTaskInfoResult.Status),
					Title = dssTaskInfoResult.Error.Title,
					Message = dssTaskInfoResult.Error.AdditionalDescription,
					ReportingTask = ReportingTask
				}, null, true, false, false, true);
				return;
			}
			
			// Only a Done result reaches this point; server employees are mapped from Fio and
			// PolicyNumber and pass through the same name filter as in Init.
			ReinitEmployees(dssTaskInfoResult.Employees.Select(x => new InitData.Employee
			{
				Name = x.Fio,
				PolicyNumber = x.PolicyNumber
			}).ToArray());
		}

		public class InitData
		{
			public Employee[] Employees { get; }
			public ReportingTask ReportingTask { get; }

			public InitData(ReportingTask reportingTask, Employee[] employees)
			{
				Employees = employees;
				ReportingTask = reportingTask;
			}

			public class Employee
			{
				public string Name;
				public string PolicyNumber;

				/// <summary>
				/// Only a null PolicyNumber is replaced by the placeholder text; an empty string is
				/// returned as it is.
				/// </summary>
				public string GetPolicyNumber() => PolicyNumber ?? "СНИЛС не указан";
			}
		}
	}
}
