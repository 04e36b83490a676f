/*
 * Base view model for a document operation the user confirms in the external myDSS app. It turns
 * server saga steps into a DssState, and every State assignment calls ReloadView so the Show*
 * flags and the animation are read again. Once StartPolling is called, a loop asks the derived
 * GetStatus for progress every two seconds, racing each request against a five-second timeout. The
 * static ProcessMyDSSResult reads the app's callback URL, sets a shared success flag and cancels
 * the current timeout so that loop pass ends at once. Derived classes supply texts, status
 * retrieval, retry, cancel, back navigation and error display, and the button handlers dispatch on
 * State.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Chat;
using Kontur.Elba.Mobile.Core.Infrastructure;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.DSS;

namespace Kontur.Elba.Mobile.Core.Business.DSS
{
    public abstract class DssViewModel : ElbaViewModel
    {
        public enum DssState
        {
            Initiation,
            Timeout,
            InProgress,
            Completed,
            Canceled,
            UnconfirmedOperationInQueue,
            UnknownError,
            NoInternet,
            HardwareCertificateError,
            CloudCertificateError,
            RequireAdditionalDecryption
        }

        /// <summary>
        /// Guards TimeoutCancellationTokenSource, which the polling loop replaces on each pass
        /// while the static callback handler may cancel it from another call path.
        /// </summary>
        private static readonly object timeoutCancellationTokenSourceLock = new object();
        public Action ReloadView;
        /// <summary>
        /// Static so the static ProcessMyDSSResult can report errors; every constructor overwrites
        /// it, so the latest instance's appender is used.
        /// </summary>
        protected static ISentryAppender SentryAppender;
        protected readonly ChatScreenNavigationHelper ChatScreenNavigationHelper;
        /// <summary>
        /// Set by ProcessMyDSSResult, cleared in CompleteButtonClick before myDSS is opened, and
        /// read by SetState and the polling loop to treat signing as in progress before the server
        /// reports it.
        /// </summary>
        protected static bool SuccessFromMyDss;
        protected readonly IDialogs Dialogs;
        protected readonly INetworkAvailability NetworkAvailability;
        protected readonly WaitWindowHelper WaitWindowHelper;
        private readonly IApplicationsDetector applicationsDetector;
        private readonly SynchronizationTimestamp synchronizationTimestamp;
        private readonly DssHelper dssHelper;
        /// <summary>
        /// Replaced on each StatusPollingTask start; StopPolling cancels whichever source is
        /// current.
        /// </summary>
        private CancellationTokenSource pollingCancellationTokenSource;
        private Task statusPollingTask;
        private DssState state;

        protected DssViewModel
        (
            IDialogs dialogs,
            WaitWindowHelper waitWindowHelper,
            INetworkAvailability networkAvailability,
            ISentryAppender sentryAppender,
            IApplicationsDetector applicationsDetector,
            SynchronizationTimestamp synchronizationTimestamp, 
            DssHelper dssHelper, 
            ChatScreenNavigationHelper chatScreenNavigationHelper
        )
        {
            Dialogs = dialogs;
            WaitWindowHelper = waitWindowHelper;
            NetworkAvailability = networkAvailability;
            SentryAppender = sentryAppender;
            ChatScreenNavigationHelper = chatScreenNavigationHelper;
            this.applicationsDetector = applicationsDetector;
            this.synchronizationTimestamp = synchronizationTimestamp;
            this.dssHelper = dssHelper;
        }

        public abstract string CompleteButtonTitle { get; }

        /// <summary>
        /// Loop while waiting or offline, Check on success, grey fail on cancel, Warning for a
        /// queued unconfirmed operation, Fail for unknown errors; every other state (such as
        /// Initiation, Timeout or the certificate errors) shows no animation.
        /// </summary>
        public virtual DssAnimationState AnimationState
        {
            get
            {
                switch (State)
                {
                    case DssState.InProgress:
                    case DssState.NoInternet:
                        return DssAnimationState.Loop;
                    case DssState.Completed:
                        return DssAnimationState.Check;
                    case DssState.Canceled:
                        return DssAnimationState.FailGrey;
                    case DssState.UnconfirmedOperationInQueue:
                        return DssAnimationState.Warning;
                    case DssState.UnknownError:
                        return DssAnimationState.Fail;
                    default:
                        return DssAnimationState.None;
                }
            }
        }

        public bool ShowAnimation => AnimationState != DssAnimationState.None;

        /// <summary>
        /// Also gates BackButtonClick, which does nothing when this is false.
        /// </summary>
        public bool ShowBackButton
        {
            get
            {
                switch (State)
                {
                    case DssState.Initiation:
                    case DssState.Timeout:
                    case DssState.Canceled:
                    case DssState.UnconfirmedOperationInQueue:
                    case DssState.UnknownError:
                    case DssState.HardwareCertificateError:
                    case DssState.CloudCertificateError:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Hidden only while the operation is in progress.
        /// </summary>
        public virtual bool ShowButtons => State != DssState.InProgress;

        public bool ShowDssDisabledLogo => State == DssState.Timeout;

        public bool ShowDssLogo => State == DssState.Initiation || State == DssState.RequireAdditionalDecryption;

        public bool ShowDssLogoUnderText => ShowDssLogo || ShowDssDisabledLogo;

        /// <summary>
        /// Offered while the user can still act on the operation: before confirming, after timeout,
        /// with a queued unconfirmed operation, or when more decryption is required.
        /// </summary>
        public bool ShowNeedHelpButton
        {
            get
            {
                switch (State)
                {
                    case DssState.Initiation:
                    case DssState.Timeout:
                    case DssState.UnconfirmedOperationInQueue:
                    case DssState.RequireAdditionalDecryption:
                        return true;
                    default:
                        return false;
                }
            }
        }

        public abstract string ScreenTitle { get; }

        public virtual string AdditionalText => null;

        public override string Title => "";

        public abstract bool ShowGotoToTaskListCompleteButton { get; }

        /// <summary>
        /// True only after the user opens myDSS from the UnconfirmedOperationInQueue state; cleared
        /// by the back and complete handlers.
        /// </summary>
        public bool UserMovedToDssFromUnconfirmedOperationInQueue { get; protected set; }

        public abstract string Text { get; }

        protected abstract string TimeoutErrorText { get; }
        /// <summary>
        /// Set after a retry; GoToNeedHelp reads its CertificateInfo, so it must be set before that
        /// call.
        /// </summary>
        protected MobileBeginDssOperationResult BeginDssOperationResult { get; set; }
        /// <summary>
        /// Updated from each status poll and each retry.
        /// </summary>
        protected int RemainingMinutes { get; set; }
        /// <summary>
        /// Set from RemainingMinutes only when a retry succeeds, not by ordinary polling.
        /// </summary>
        protected int SessionConfirmationWaitTime { get; set; }

        /// <summary>
        /// Every assignment, even of the same value, invokes ReloadView, including the assignments
        /// made from the polling loop.
        /// </summary>
        protected DssState State
        {
            get { return state; }
            set
            {
                state = value;
                ReloadView?.Invoke();
            }
        }

        /// <summary>
        /// Static and shared by every instance; the polling loop installs a new source on each pass
        /// under the lock.
        /// </summary>
        private static CancellationTokenSource TimeoutCancellationTokenSource { get; set; }

        /// <summary>
        /// Only a query parameter mydss_result equal to "success" sets the flag and cancels the
        /// pending timeout; other values leave everything as is, and a URL the Uri constructor
        /// rejects is reported to Sentry and swallowed.
        /// </summary>
        public static void ProcessMyDSSResult(string url)
        {
            try
            {
                var uri = new Uri(url);
                NameValueCollection queryParams = HttpUtility.ParseQueryString(uri.Query);
                if (queryParams.AllKeys.Contains("mydss_result") && queryParams["mydss_result"] == "success")
                {
                    SuccessFromMyDss = true;
                    lock (timeoutCancellationTokenSourceLock)
                    {
                        // Cancelling ends the five-second delay in the current poll pass, so the
                        // loop handles the success on that pass instead of waiting out the
                        // timeout.
                        TimeoutCancellationTokenSource?.Cancel(false);
                    }
                }
            }
            catch (Exception exception)
            {
                SentryAppender?.Send("DSS -> ProcessMyDSSResult", exception);
            }
        }

        public async Task<IActionResult> BackButtonClick()
        {
            if (!ShowBackButton)
            {
                return new NoActionResult();
            }

            // Here an alert from GoBack is replaced by closing the screen; any other result is
            // returned as given.
            if (State == DssState.UnconfirmedOperationInQueue)
            {
                UserMovedToDssFromUnconfirmedOperationInQueue = false;
                var goBackResult = await GoBack();
                if (goBackResult is AlertActionResult)
                {
                    return Close();
                }

                return goBackResult;
            }

            // Before confirmation, going back cancels the operation; the other back-enabled states
            // just close.
            switch (State)
            {
                case DssState.Initiation:
                    return await CancelDssOperation();
                default:
                    return Close();
            }
        }

        /// <summary>
        /// Dispatches on State: open myDSS, retry after timeout, close, or go back after a failure.
        /// </summary>
        public async Task<IActionResult> CompleteButtonClick()
        {
            switch (State)
            {
                case DssState.Initiation:
                case DssState.UnconfirmedOperationInQueue:
                case DssState.RequireAdditionalDecryption:
                {
                    UserMovedToDssFromUnconfirmedOperationInQueue = false;
                    // Without myDSS installed, an alert offers the download instead of the deep
                    // link.
                    var applicationIsInstalled = applicationsDetector.HaveApplication(Applications.MyDSS);
                    if (!applicationIsInstalled)
                    {
                        return await Dialogs
                            .NewAlert()
                            .SetMessage("У вас не установлено приложение myDSS")
                            .SetMainButton(new ButtonForAlert(dssHelper.DownloadApplicationText(), dssHelper.DownloadApplication))
                            .SetHideButton(new ButtonForAlert("Закрыть"))
                            .ShowAsync();
                    }

                    // Cleared so a success from an earlier confirmation cannot move this one to
                    // InProgress.
                    SuccessFromMyDss = false;
                    if (State == DssState.UnconfirmedOperationInQueue)
                    {
                        UserMovedToDssFromUnconfirmedOperationInQueue = true;
                    }

                    // Opens myDSS with a URL-encoded callback address that leads back into this
                    // app.
                    return new GoToUrlActionResult("mydss://start_confirmation?callback=konturelbadss%3A%2F%2Fmydss_callback", true, false);
                }

                // Retries behind a wait window; a null result shows the timeout error, otherwise
                // the new status sets the minutes and the state.
                case DssState.Timeout:
                {
                    MobileBeginDssOperationResult beginDssSendOperationResult = null;
                    await WaitWindowHelper.Wait(async () =>
                    {
                        beginDssSendOperationResult = await RetryDssOperation();
                        return new NoActionResult();
                    }, "Отправляем");
                    if (beginDssSendOperationResult == null)
                    {
                        return ShowError(DssErrorState.Error, "Что-то пошло не так", TimeoutErrorText);
                    }

                    BeginDssOperationResult = beginDssSendOperationResult;
                    RemainingMinutes = beginDssSendOperationResult.Status.RemainingMinutes;
                    // Both counters start from the same server value.
                    SessionConfirmationWaitTime = beginDssSendOperationResult.Status.RemainingMinutes;
                    SetState(beginDssSendOperationResult.Status.Step);
                    return new NoActionResult();
                }

                case DssState.NoInternet:
                    return Close();
                // Forces a synchronization so the completed operation shows up, then closes.
                case DssState.Completed:
                    synchronizationTimestamp.ForceSynchronzation();
                    return Close();
                case DssState.Canceled:
                case DssState.UnknownError:
                case DssState.HardwareCertificateError:
                case DssState.CloudCertificateError:
                    return await GoBack();
                case DssState.InProgress:
                    return new NoActionResult();
                default:
                    // Every DssState value has a case, so only a value outside the enum reaches
                    // this.
                    throw new ArgumentOutOfRangeException();
            }
        }

        public IActionResult GoToNeedHelp()
        {
            return GoTo<DssHelpViewModel, MobileCertificateInfoViewData>(BeginDssOperationResult.CertificateInfo);
        }

        public virtual IActionResult GoToSupport()
        {
            // Chat support is offered only in the UnknownError state.
            return State == DssState.UnknownError ? ChatScreenNavigationHelper.GoToChat() : new NoActionResult();
        }

        public IActionResult GotoToTaskListCompleteButtonClick()
        {
            return Close();
        }

        public void StopPolling()
        {
            // The pending Task.Delay in StatusPollingTask then throws, which ends the loop.
            pollingCancellationTokenSource?.Cancel();
        }

        public void StartPolling()
        {
            // A new loop starts only if the helper reports the previous one isn't running, so
            // repeated calls do not start parallel loops.
            if (!statusPollingTask.IsCurrentlyRunning())
            {
                statusPollingTask = StatusPollingTask();
            }
        }

        /// <summary>
        /// Each pass waits two seconds and then acts on State: retry when more decryption is
        /// required, call OnCompleted when completed, or request the status unless the state is
        /// terminal or waiting on the user.
        /// </summary>
        public async Task StatusPollingTask()
        {
            pollingCancellationTokenSource = new CancellationTokenSource();
            while (!pollingCancellationTokenSource.IsCancellationRequested)
            {
                await Task.Delay(2000, pollingCancellationTokenSource.Token);

                // Stores the retry result but leaves State unchanged, so the status request later
                // in this same pass sets the next state.
                if (State == DssState.RequireAdditionalDecryption)
                {
                    var retreyDssOperationResult = await RetryDssOperation();
                    if (retreyDssOperationResult != null)
                    {
                        BeginDssOperationResult = retreyDssOperationResult;
                        RemainingMinutes = retreyDssOperationResult.Status.RemainingMinutes;
                        SessionConfirmationWaitTime = retreyDssOperationResult.Status.RemainingMinutes;
                    }
                }

                if (State == DssState.Completed)
                {
                    // Runs on every pass while State stays Completed, that is about every two
                    // seconds until polling stops.
                    await OnCompleted();
                }
                else if (
                    State != DssState.Timeout
                    && State != DssState.Completed
                    && State != DssState.Canceled
                    && State != DssState.UnconfirmedOperationInQueue
                    && State != DssState.UnknownError
                    && State != DssState.CloudCertificateError
                    && State != DssState.HardwareCertificateError
                )
                {
                    try
                    {
                        // Going offline only marks NoInternet; the next pass checks again.
                        if (!NetworkAvailability.IsAvailable())
                        {
                            State = DssState.NoInternet;
                            continue;
                        }

                        // Back online: returns to Initiation and waits three more seconds before
                        // the next status request.
                        if (State == DssState.NoInternet)
                        {
                            State = DssState.Initiation;
                            await Task.Delay(3000, pollingCancellationTokenSource.Token);
                            continue;
                        }

                        MobileDssOperationStatus result = null;
                        CancellationToken timeoutToken;
                        // A fresh source per pass, so a callback cancels only the timeout of the
                        // pass now waiting.
                        lock (timeoutCancellationTokenSourceLock)
                        {
                            TimeoutCancellationTokenSource = new CancellationTokenSource();
                            timeoutToken = TimeoutCancellationTokenSource.Token;
                        }

                        // Example: if GetStatus takes 7 s, the 5 s delay wins and the pass is
                        // skipped with the request left unobserved; if the myDSS callback arrives
                        // after 1 s, the cancelled delay completes first.
                        Task timeoutTask = Task.Delay(5000, timeoutToken);
                        Task<MobileDssOperationStatus> resultTask = GetStatus();
                        Task completedTask = await Task.WhenAny(timeoutTask, resultTask);
                        // The token check also catches a callback that arrived while the status
                        // request was finishing; the status result is then discarded.
                        if (completedTask == timeoutTask || timeoutToken.IsCancellationRequested)
                        {
                            // The app reported success, so the screen shows InProgress before the
                            // server confirms it.
                            if (SuccessFromMyDss)
                            {
                                SetState(MobileDssSagaStep.DocumentSigningConfirmation);
                            }

                            continue;
                        }

                        if (completedTask == resultTask)
                        {
                            // The task has already completed, so Result does not block; a failure
                            // inside GetStatus surfaces here and goes to the catch below.
                            result = resultTask.Result;
                        }

                        if (result != null)
                        {
                            RemainingMinutes = result.RemainingMinutes;
                            SetState(result.Step);
                        }
                        else
                        {
                            // A null status from the server is treated as an unknown error.
                            State = DssState.UnknownError;
                        }

                        result = null;
                    }
                    catch (Exception exception)
                    {
                        // A failure while the network is down is shown as NoInternet and not
                        // reported.
                        if (!NetworkAvailability.IsAvailable())
                        {
                            State = DssState.NoInternet;
                            continue;
                        }

                        State = DssState.UnknownError;
                        // Any other failure is shown as UnknownError and sent to Sentry.
                        SentryAppender.Send("DSS -> LoadDataAsync", exception);
                    }
                }
            }
        }

        protected abstract Task<IActionResult> CancelDssOperation();

        protected abstract Task<MobileDssOperationStatus> GetStatus();

        protected abstract Task<IActionResult> GoBack();

        protected abstract Task<MobileBeginDssOperationResult> RetryDssOperation();

        protected abstract IActionResult ShowError(DssErrorState errorState, string title, string message);

        public virtual IActionResult AdditionalTextLongClick()
        {
            return NoActionResult.Instance;
        }

        /// <summary>
        /// 1 gives "1 минуты", 5 gives "5 минут"; no other forms are produced.
        /// </summary>
        protected static string GetMinutesText(int minutes)
        {
            return minutes == 1 ? "1 минуты" : $"{minutes} минут";
        }

        /// <summary>
        /// Default does nothing and returns a finished task; derived classes override it to react
        /// to completion.
        /// </summary>
        protected virtual Task OnCompleted()
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Maps each server saga step to one screen state; DocumentSigning becomes InProgress if
        /// myDSS already reported success, otherwise Initiation, and an unknown step throws.
        /// </summary>
        protected void SetState(MobileDssSagaStep cancelResultSendingStep)
        {
            switch (cancelResultSendingStep)
            {
                case MobileDssSagaStep.DocumentSigning:
                    State = SuccessFromMyDss ? DssState.InProgress : DssState.Initiation;
                    break;
                case MobileDssSagaStep.DocumentSigningConfirmation:
                    State = DssState.InProgress;
                    break;
                case MobileDssSagaStep.CreateCancelRequestInternalId:
                    State = DssState.Completed;
                    break;
                case MobileDssSagaStep.CancelDocumentSignedByDss:
                    State = DssState.Canceled;
                    break;
                case MobileDssSagaStep.CancelDocumentSignedByDssButNotConfirmed:
                    State = DssState.UnconfirmedOperationInQueue;
                    break;
                case MobileDssSagaStep.SessionExpired:
                    State = DssState.Timeout;
                    break;
                case MobileDssSagaStep.UnknownError:
                    State = DssState.UnknownError;
                    break;
                case MobileDssSagaStep.RequireAdditionalDecryption:
                    State = DssState.RequireAdditionalDecryption;
                    break;
                case MobileDssSagaStep.HardwareCertificateError:
                    State = DssState.HardwareCertificateError;
                    break;
                case MobileDssSagaStep.CloudCertificateError:
                    State = DssState.CloudCertificateError;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(cancelResultSendingStep), cancelResultSendingStep, null);
            }
        }
    }
}
