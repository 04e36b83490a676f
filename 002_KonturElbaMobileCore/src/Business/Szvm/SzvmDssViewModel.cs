/*
 * Drives the screen shown while a report is sent with confirmation in the myDSS app, for one
 * reporting task. Init takes the result of starting the send, copies its remaining minutes,
 * confirmation wait time and step into the DssViewModel base, and then sets State from that step.
 * The title, body text and button label each switch on that State. The protected overrides supply
 * the operations for a report send: retry starts a new send, status polls by saga id, cancel asks
 * the user first and then cancels the saga, back returns to the task, and errors open
 * SzvmDssErrorViewModel. Init must run before any of these, because they read the stored task,
 * document type and begin result.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api.Reports;
using Kontur.Elba.Mobile.Core.Business.DSS;
using Kontur.Elba.Mobile.Core.Business.Tasks;
using Kontur.Elba.Mobile.Core.Chat;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.Infrastructure;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Mobile.Core.Storage.ApplicationStorage;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.DSS;

namespace Kontur.Elba.Mobile.Core.Business.Szvm
{
    public class SzvmDssViewModel : DssViewModel, IInitableModel<SzvmDssViewModel.InitData>
    {
		private readonly AbonentState abonentState;
		private readonly IDssSendReportApi dssSendReportApi;
		private readonly TaskNavigator taskNavigator;
		/// <summary>
		/// A non-breaking space keeps a short word on the same line as the word after it.
		/// </summary>
		private static string UTFNbsp => "\u00A0";
		private ReportingTask ReportingTask { get; set; }
		private MobileDCType DcType { get; set; }

		public SzvmDssViewModel(
            IDialogs dialogs, 
            WaitWindowHelper waitWindowHelper,
            INetworkAvailability networkAvailability, 
            ISentryAppender sentryAppender,
            IApplicationsDetector applicationsDetector, 
            SynchronizationTimestamp synchronizationTimestamp, 
            DssHelper dssHelper,
			TaskNavigator taskNavigator, 
            AbonentState abonentState, 
            IDssSendReportApi dssSendReportApi,
			ChatScreenNavigationHelper chatScreenNavigationHelper) 
            : base(dialogs, waitWindowHelper, networkAvailability, sentryAppender, applicationsDetector, synchronizationTimestamp, dssHelper, chatScreenNavigationHelper)
        {
			this.taskNavigator = taskNavigator;
			this.abonentState = abonentState;
			this.dssSendReportApi = dssSendReportApi;
		}

        /// <summary>
        /// Initiation and an unconfirmed queued operation send the user to myDSS, Timeout offers a
        /// resend, Canceled and UnknownError go back to the task, and every other state goes to the
        /// task list.
        /// </summary>
        public override string CompleteButtonTitle
        {
            get
            {
                switch (State)
                {
                    case DssState.Initiation:
                    case DssState.UnconfirmedOperationInQueue:
                        return "Перейти в приложение myDSS";
                    case DssState.Timeout:
                        return "Отправить отчёт заново";
                    case DssState.Canceled:
                    case DssState.UnknownError:
                        return "Вернуться в задачу";
                    default:
                        return "Перейти на список задач";
                }
            }
        }

        public override string ScreenTitle
        {
            get
            {
                switch (State)
                {
                    case DssState.Initiation:
                        return "Подтвердите отправку";
                    case DssState.Timeout:
                        return "Время истекло";
                    case DssState.InProgress:
                        return "Отправляем отчёт";
                    case DssState.Completed:
                        return "Отчёт отправлен";
                    case DssState.Canceled:
                        return "Вы отменили отправку";
                    case DssState.UnconfirmedOperationInQueue:
                        return $"Неподтвержденная операция в{UTFNbsp}приложении myDSS";
                    case DssState.UnknownError:
                        return "Не получилось отправить";
                    case DssState.NoInternet:
                        return "Нет интернета";
                    default:
                        return string.Empty;
                }
            }
        }

        protected override string TimeoutErrorText => "Попробуйте отправить отчёт снова через 30 минут";

        public override string Text
        {
            get
            {
                switch (State)
                {
                    case DssState.Initiation:
                        // RemainingMinutes comes from the begin result that Init stored.
                        return $"Подтвердите операцию в{UTFNbsp}мобильном приложении myDSS в{UTFNbsp}течение {GetMinutesText(RemainingMinutes)}";
                    case DssState.Timeout:
                        // This uses the full confirmation wait time, not the remaining minutes,
                        // because the whole window has passed.
                        return $"Вы не подтвердили отправку в{UTFNbsp}приложении в{UTFNbsp}течение {GetMinutesText(SessionConfirmationWaitTime)}. Отправьте документ заново";
                    case DssState.InProgress:
                    case DssState.Completed:
                        return "Когда налоговая примет отчёт, задача автоматически завершится";
                    case DssState.Canceled:
                        return "Вы отклонили операцию в приложении myDSS";
                    case DssState.UnconfirmedOperationInQueue:
                        return "Подтвердите её или откажитесь, затем отправьте документ заново";
                    case DssState.UnknownError:
                        // The string holds an HTML anchor around the support words, so it is meant
                        // for markup rendering.
                        return "Попробуйте позже. Если ошибка повторится, <a href='#'>напишите в" + UTFNbsp + "поддержку</a>";
                    case DssState.NoInternet:
                        return $"Когда интернет появится, мы расскажем о{UTFNbsp}судьбе вашего отчёта, а{UTFNbsp}пока можно выйти из{UTFNbsp}задачи";
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// The extra task-list button appears in exactly the two states where the main button says
        /// to go back to the task.
        /// </summary>
        public override bool ShowGotoToTaskListCompleteButton => State == DssState.Canceled || State == DssState.UnknownError;

        protected override async Task<MobileBeginDssOperationResult> RetryDssOperation()
        {
            // Starts a fresh send with the document type and task identity saved in Init.
            return await this.dssSendReportApi.BeginSend(DcType, ReportingTask.Identity);
        }

		protected override async Task<IActionResult> CancelDssOperation()
		{
			// Only the main button's callback sets this, so the hide button or a dismissed alert
			// leaves it false and the method ends with NoActionResult.Instance.
			var needCancel = false;
			const string notCancelButtonText = "Отправить отчёт";
			await Dialogs.NewAlert()
				.SetData("Отмена отправки", $"После отмены документ не{UTFNbsp}отправится, даже если вы подтвердите операцию в{UTFNbsp}приложении myDSS")
				.SetMainButton(new ButtonForAlert("Отменить отправку", () =>
				{
					needCancel = true;
					return new NoActionResult();
				}))
				.SetHideButton(new ButtonForAlert(notCancelButtonText, () => new NoActionResult()))
				.ShowAsync();

			if (needCancel)
			{
				MobileDssOperationCancellationResult cancelResult = null;
				// The cancel call runs under a wait window. Any exception is sent to Sentry and
				// swallowed, so cancelResult stays null on failure.
				await WaitWindowHelper.Wait(async () =>
				{
					try
					{
						var tempCancelResult = await this.dssSendReportApi.CancelSaga(BeginDssOperationResult.DssSagaId.Value);
						cancelResult = tempCancelResult;
					}
					catch (Exception e)
					{
						SentryAppender.Send("DSS -> CancelOperation", e);
					}

					return new NoActionResult();
				}, "Отменяем");

				// A failed call becomes the NoInternet state if the network is down, and a generic
				// alert otherwise.
				if (cancelResult == null)
				{
					if (!NetworkAvailability.IsAvailable())
					{
						State = DssState.NoInternet;
						return new NoActionResult();
					}
					return new AlertActionResult("Ошибка отмены операции");
				}

				// Cancelled closes the screen, and NotCancelled moves the screen to the step the
				// server reports and then falls through to NoActionResult.Instance. Any other
				// status shows the alert.
				switch (cancelResult.CancellationStatus)
				{
					case MobileDssOperationCancellationStatus.Cancelled:
						return ElbaViewModel.Close();
					case MobileDssOperationCancellationStatus.NotCancelled:
						SetState(cancelResult.Step);
						break;
					default:
						return new AlertActionResult("Ошибка отмены операции");
				}
			}

			return NoActionResult.Instance;
		}
        protected override Task<MobileDssOperationStatus> GetStatus()
        {
            // With no saga id there is no network call, and a status with step InputNeeded is
            // returned.
            return this.BeginDssOperationResult?.DssSagaId != null ? this.dssSendReportApi.GetSendingStatus(this.BeginDssOperationResult.DssSagaId.Value) : Task.FromResult(new MobileDssOperationStatus {Step = MobileDssSagaStep.InputNeeded});
        }

        public void Init(InitData data)
        {
            // Both base flags start false on every Init.
            UserMovedToDssFromUnconfirmedOperationInQueue = false;
            SuccessFromMyDss = false;

            BeginDssOperationResult = data.BeginDssSendReportResult;
            // Status is read without a null check, so a null begin result or a null Status throws
            // here.
            RemainingMinutes = data.BeginDssSendReportResult.Status.RemainingMinutes;
            SessionConfirmationWaitTime = data.BeginDssSendReportResult.Status.SessionConfirmationWaitTime;

            this.DcType = data.DcType;
            this.ReportingTask = data.ReportingTask;

            // State is set last, after the minute values that Text reads are already stored.
            SetState(data.BeginDssSendReportResult.Status.Step);
        }

        protected override async Task<IActionResult> GoBack()
        {
            // The task view is built with the abonent's turned-on features.
            var result = await taskNavigator.GoToTask(new ReportingTaskListView(ReportingTask, abonentState.TurnedOnFeatures));
            if (result is GoToActionResult temp)
            {
                // Both navigation result kinds get SkipMyself, the same history mode ShowError
                // uses, and any other result passes through unchanged.
                temp.ScreenHistory = ScreenHistory.SkipMyself;
            }

            if (result is GoToFullscreenActionResult temp1)
            {
                temp1.ScreenHistory = ScreenHistory.SkipMyself;
            }

            return result;
        }

        protected override IActionResult ShowError(DssErrorState errorState, string title, string message)
        {
            // The error screen gets the state, title and message only, and it opens full screen
            // with SkipMyself.
            return ElbaViewModel.GoToFullscreen<SzvmDssErrorViewModel, SzvmDssErrorViewModel.InitData>(new SzvmDssErrorViewModel.InitData {State = errorState, Title = title, Message = message}, ScreenHistory.SkipMyself);
        }

        /// <summary>
        /// Read-only after construction, so all three values are fixed when Init reads them.
        /// </summary>
        public class InitData
        {
            public MobileBeginDssOperationResult BeginDssSendReportResult { get; }
            public MobileDCType DcType { get; }
            public ReportingTask ReportingTask { get; }

            public InitData(MobileBeginDssOperationResult beginDssSendReportResult, ReportingTask reportingTask, MobileDCType dcType)
            {
                DcType = dcType;
                BeginDssSendReportResult = beginDssSendReportResult;
                ReportingTask = reportingTask;
            }
        }
    }
}
