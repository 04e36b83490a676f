/*
 * Confirms the Szvm report send with an SMS code. LoadDataAsync begins the send on the server and
 * stores the returned saga. OnSmsCodeChanged finishes the send with that saga, the task identity
 * and the six-character code the user typed. ResendSms requests a new code, replaces the saga and
 * runs a 59-second countdown. On success the task list is flagged for update, step 1 is flagged to
 * close and step 3 opens with the sent report's URL; the failure statuses lead to error screens.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api.Reports;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Infrastructure;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Szvm;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting;

namespace Kontur.Elba.Mobile.Core.Business.Szvm
{
    public class SzvmProcessingViewStep2Model : ElbaViewModel, IInitableModel<SzvmProcessingViewStep2ModelInputData>, IAsynchronousModel
    {
        public override string Title => "Отчётность";

        public string SmsCode { get; set; }

        public bool IsCodeError { get; private set; }

        public bool SendingInProgress { get; private set; }

        public bool ResendingInProgress { get; private set; }

        public string SmsResendingText { get; private set; }

        /// <summary>
        /// Reads the phone from the step 1 data, so Init must run first.
        /// </summary>
        public string PhoneLabelText => "Код подтверждения отправлен\nна номер " + PhoneNumberHelpers.PrettyPrint(data.MobileSzvmTaskInfo.Phone);

        private readonly ISzvmApi szvmApi;
        private readonly ExceptionsHandler exceptionsHandler;
        private readonly IWaiterService iWaiterService;
        private readonly TaskListUpdateMarker taskListUpdateMarker;

        /// <summary>
        /// Set by BeginSend and replaced on each successful resend; EndSend is always given the
        /// latest value.
        /// </summary>
        public string Saga { get; private set; }

        /// <summary>
        /// False until the first LoadDataAsync ends, whether it succeeded or failed.
        /// </summary>
        public bool Inited { get; private set; }

        public string CodeCheckingText
        {
            get
            {
                // Before the first BeginSend finishes, the progress text says the code is being
                // sent; afterwards it says the code is being checked.
                if (!Inited)
                {
                    return "Отправляем код";
                }
                return "Проверяем код"; // потому что Инициализируется отправка, а не код
            }
        }

        public SzvmProcessingViewStep2Model(ISzvmApi szvmApi, ExceptionsHandler exceptionsHandler, IWaiterService iWaiterService, TaskListUpdateMarker taskListUpdateMarker)
        {
            this.szvmApi = szvmApi;
            this.exceptionsHandler = exceptionsHandler;
            this.iWaiterService = iWaiterService;
            this.taskListUpdateMarker = taskListUpdateMarker;
        }

        private SzvmProcessingViewStep2ModelInputData data;
        public void Init(SzvmProcessingViewStep2ModelInputData inputData)
        {
            data = inputData;
            // Cleared so OnSmsCodeChanged ignores events until six characters are typed.
            SmsCode = "";
        }

        public async Task<IActionResult> ResendSms()
        {
            // Stays true through the whole countdown, so resending counts as in progress for about
            // 59 seconds after a successful request.
            ResendingInProgress = true;
            int secondCount = 59;
            try
            {
                SmsResendingText = "Перезапрашиваем новую СМС...";
                var resendResult = await szvmApi.ResendCode(Saga);
                SmsResendingText = "Новую СМС можно будет выслать через через 59 секунд";

                switch (resendResult.Status)
                {
                    case MobileBeginSendReportResult.BeginSendStatus.Success:
                        // Later EndSend calls use this new saga.
                        Saga = resendResult.Saga;
                        break;
                    case MobileBeginSendReportResult.BeginSendStatus.SzvmError:
                    case MobileBeginSendReportResult.BeginSendStatus.TaskRejectedOrNotExists:
                        return GoToFullscreen<SzvmProcessingErrorModel, SzvmProcessingErrorModelInputData>(
                            new SzvmProcessingErrorModelInputData
                            {
                                Heading = "Что-то пошло не&nbsp;так.\nПопробуйте ещё раз\nчерез 30&nbsp;минут",
                                Behavior = SzvmProcessingErrorBehavior.RestartError
                            },
                            ScreenHistory.SkipMyself);
                    default:
                        return GoToFullscreen<SzvmProcessingErrorModel, SzvmProcessingErrorModelInputData>(
                            new SzvmProcessingErrorModelInputData
                            {
                                Heading = "Что-то пошло не&nbsp;так",
                                Text = "Попробуйте позже или обратитесь в&nbsp;техническую поддержку",
                                Behavior = SzvmProcessingErrorBehavior.CommonError
                            },
                            ScreenHistory.SkipMyself);
                }

                // Counts from 59 down to 0 with one-second waits: the text shows 58 after the
                // first wait and 0 after the last.
                while (secondCount > 0)
                {
                    secondCount = secondCount - 1;
                    await iWaiterService.WaitSeconds(1);
                    SmsResendingText = $"Новую СМС можно будет выслать через через {secondCount} {StringHelpers.Plural(secondCount, "секунду", "секунды", "секунд")}";
                }
            }
            catch (Exception exc)
            {
                exceptionsHandler.Handle(exc);
                // A failure in the request or the countdown is reported and then closes the
                // screen.
                return Close();
            }
            finally
            {
                ResendingInProgress = false;
            }

            return new NoActionResult();
        }

        /// <summary>
        /// Last code passed to EndSend.
        /// </summary>
        private string OldCode;

        public async Task<IActionResult> OnSmsCodeChanged()
        {
            // Only a code of exactly six characters that differs from the last one sent starts a
            // request, so retyping the same wrong code sends nothing until the text changes.
            if (StringHelpers.EmptyIfNull(SmsCode).Length != 6 || SmsCode == OldCode)
                return new NoActionResult();

            // Remembered before the call, so change events during the request don't send the same
            // code twice.
            OldCode = SmsCode;
            try
            {
                IsCodeError = false;
                SendingInProgress = true;
                var sendResult = await szvmApi.EndSend(Saga, data.TaskIdentity, SmsCode);
                switch (sendResult.Result)
                {
                    case MobileEndSendReportResult.ResultType.Success:
                        {
                            // Flags the task list for reload and step 1 for closing before this
                            // screen is left.
                            taskListUpdateMarker.SetNeedUpdate(true);
                            SzvmProcessingViewStep3Model.NeedCloseStep1Screen = true;
                            return GoTo<SzvmProcessingViewStep3Model, string>(sendResult.SentReportUrl, ScreenHistory.SkipMyself); // пошло!
                        }
                    case MobileEndSendReportResult.ResultType.SzvmExceptionBeforeSmsSent:
                        return GoTo<SzvmProcessingErrorModel, SzvmProcessingErrorModelInputData>(
                            new SzvmProcessingErrorModelInputData
                            {
                                Heading = "Что-то пошло не&nbsp;так.\nПопробуйте ещё раз\nчерез 30&nbsp;минут",
                                Behavior = SzvmProcessingErrorBehavior.RestartError
                            },
                            ScreenHistory.SkipMyself);
                    case MobileEndSendReportResult.ResultType.WrongCode:
                        // Stays on this screen with the error shown, and the finally block clears
                        // the progress flag.
                        IsCodeError = true;
                        break;
                    case MobileEndSendReportResult.ResultType.SmsExpired:
                        // Opens the error modally. Its callback calls BeginSend again through
                        // LoadDataAsync, which stores a new saga on success.
                        return GoToModalFullScreen<SzvmProcessingErrorModel, SzvmProcessingErrorModelInputData>(
                            new SzvmProcessingErrorModelInputData
                            {
                                Heading = "Время действия кода истекло",
                                Behavior = SzvmProcessingErrorBehavior.ResendSms
                            },
                            async dataObject =>
                            {
                                await LoadDataAsync(null);
                            });
                    default:
                        return GoToFullscreen<SzvmProcessingErrorModel, SzvmProcessingErrorModelInputData>(
                            new SzvmProcessingErrorModelInputData
                            {
                                Heading = "Что-то пошло не&nbsp;так",
                                Text = "Попробуйте позже или обратитесь в&nbsp;техническую поддержку",
                                Behavior = SzvmProcessingErrorBehavior.CommonError
                            },
                            ScreenHistory.SkipMyself);
                }
            }
            catch (Exception exc)
            {
                // Any exception from EndSend is reported and then closes the screen.
                exceptionsHandler.Handle(exc);
                return Close();
            }
            finally
            {
                SendingInProgress = false;
            }

            return new NoActionResult();
        }


        public async Task<IActionResult> LoadDataAsync(CancellationToken? cancelation)
        {
            SendingInProgress = true;
            ResendingInProgress = false;
            try
            {
                MobileBeginSendReportResult startSendResult;
                try
                {
                    startSendResult = await szvmApi.BeginSend(data.TaskIdentity);

                    // Checked after the await, so a cancelled screen gets no navigation even for
                    // error statuses.
                    if (cancelation != null && cancelation.Value.IsCancellationRequested)
                        return new NoActionResult();

                    switch (startSendResult.Status)
                    {
                        case MobileBeginSendReportResult.BeginSendStatus.Success:
                            Saga = startSendResult.Saga;
                            return new NoActionResult();
                        case MobileBeginSendReportResult.BeginSendStatus.SzvmError:
                        case MobileBeginSendReportResult.BeginSendStatus.TaskRejectedOrNotExists:
                            return GoTo<SzvmProcessingErrorModel, SzvmProcessingErrorModelInputData>(
                                new SzvmProcessingErrorModelInputData
                                {
                                    Heading = "Что-то пошло не&nbsp;так.\nПопробуйте ещё раз\nчерез 30&nbsp;минут",
                                    Behavior = SzvmProcessingErrorBehavior.RestartError
                                },
                                ScreenHistory.SkipMyself);
                        default:
                            return GoTo<SzvmProcessingErrorModel, SzvmProcessingErrorModelInputData>(
                                new SzvmProcessingErrorModelInputData
                                {
                                    Heading = "Что-то пошло не&nbsp;так",
                                    Text = "Попробуйте позже или обратитесь в&nbsp;техническую поддержку",
                                    Behavior = SzvmProcessingErrorBehavior.CommonError
                                },
                                ScreenHistory.SkipMyself);
                    }
                }
                catch (Exception exc)
                {
                    exceptionsHandler.Handle(exc);

                    if (cancelation != null && cancelation.Value.IsCancellationRequested)
                        return new NoActionResult();

                    return Close();
                }
            }
            finally
            {
                SendingInProgress = false;
                // Set on every outcome, which switches CodeCheckingText from the sending message
                // to the checking message.
                Inited = true;
            }
        }
    }
}
