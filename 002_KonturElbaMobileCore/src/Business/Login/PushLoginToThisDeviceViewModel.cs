/*
 * Drives the waiting screen after a login that needs approval by push on the user's other devices.
 * Init stores the saga token, login and device names. LoadDataAsync polls the server until the
 * saga leaves the Error state, and HandleAuthenticationResult maps the outcome to Success, Timeout
 * or another screen. The countdown in WaitTimer gates SendPushAgain. NotGetPush hands the counter
 * to a modal and takes it back. Once a success is stored, JustLogin or TurnOnPushToThisDevice
 * completes the login through LoginCompleter.
 */
using Kontur.Elba.Mobile.Core.Api.Authentication;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Business.OrganizationSelection;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Storage.DatabaseUpgrade;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Login;
using System;
using System.Linq;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.PushNotifications;
using Kontur.Elba.Mobile.Core.Exceptions;
using System.Threading;

namespace Kontur.Elba.Mobile.Core.Business.Login
{
    public class PushLoginToThisDeviceViewModel : ElbaViewModel
            , IInitableModel<PushLoginToThisDeviceViewModel.InitData>
            , IAsynchronousModel
            , IModalPage
    {
        private readonly IAuthenticationApi authenticationApi;
        private readonly Session session;
        private readonly IInstallationHistory installationHistory;
        private readonly OrganizationSelectionService organizationSelectionService;
        private readonly IDatabase database;
        private readonly IDatabaseUpgradeService databaseUpgradeService;
        private readonly Gateway gateway;
        private readonly PushNotificationsSettingsStore pushSettingsStore;
        private readonly LoginCompleter loginCompleter;
        private readonly DomainExceptionAlertProcessor domainExceptionAlertProcessor;

        /// <summary>
        /// Input from the screen that started the push login. PushSagaToken identifies the pending
        /// authentication in every server call here.
        /// </summary>
        public class InitData
        {
            public string[] OtherPhonesNames { get; set; }
            public string PushSagaToken { get; set; }
            public string Login { get; set; }
        }

        /// <summary>
        /// NoPush and JustAsk are aliases with the same values as Success and Process, so a check
        /// against either name matches both.
        /// </summary>
        public enum Phase
        {
            None,
            Process,
            Success,
            Timeout,
            NoPush = Success,
            JustAsk = Process,
        }

        public AuthenticationResult SuccessResult { get; private set; }

        /// <summary>
        /// Starts in Process, so the screen shows the waiting state before any server answer
        /// arrives.
        /// </summary>
        public Phase State { get; set; } = Phase.Process;
        /// <summary>
        /// Seconds left before a push may be resent. It starts at 20, is counted down by WaitTimer,
        /// and is set to 0 on success.
        /// </summary>
        public int Counter { get; private set; }
        private string Login { get; set; }
        public string DevicesList { get; private set; }
        public bool ResendingInProgress { get; private set; }
        public string CounterText { get; private set; }
        private string pushSagaToken;
        /// <summary>
        /// Guards only the check-and-set of SendPushAgainInProgress.
        /// </summary>
        private object SendPushAgainLockObject = new object();
        private bool SendPushAgainInProgress;

        public PushLoginToThisDeviceViewModel(
            IAuthenticationApi authenticationApi,
            Session session,
            IInstallationHistory installationHistory,
            OrganizationSelectionService organizationSelectionService,
            IDatabase database,
            IDatabaseUpgradeService databaseUpgradeService,
            Gateway gateway,
            PushNotificationsSettingsStore pushSettingsStore,
            LoginCompleter loginCompleter,
            DomainExceptionAlertProcessor domainExceptionAlertProcessor)
        {
            this.authenticationApi = authenticationApi;
            this.session = session;
            this.installationHistory = installationHistory;
            this.organizationSelectionService = organizationSelectionService;
            this.database = database;
            this.databaseUpgradeService = databaseUpgradeService;
            this.gateway = gateway;
            this.pushSettingsStore = pushSettingsStore;
            this.loginCompleter = loginCompleter;
            this.domainExceptionAlertProcessor = domainExceptionAlertProcessor;

            Counter = 20;
            // Matches the initial Counter of 20 until WaitTimer rewrites it.
            CounterText = "через 20 секунд";
        }

        public void Init(InitData data)
        {
            // One device name per line; OtherPhonesNames passes through EmptyIfNull before
            // joining.
            DevicesList = string.Join("\n", data.OtherPhonesNames.EmptyIfNull());
            pushSagaToken = data.PushSagaToken;
            Login = data.Login;
        }

        /// <summary>
        /// Polls CompletePushAuthentication, waiting 2000 ms after each Error result, and stops at
        /// the first non-Error result. The token is checked only at the top of each pass, so a
        /// running request or delay is not interrupted. A null token never cancels.
        /// </summary>
        public async Task<IActionResult> LoadDataAsync(CancellationToken? cancelation)
        {
            AuthenticationResult result = null;
            while (result == null || result.Result == MobileLoginResponse.Result.Error)
            {
                if (cancelation.HasValue && cancelation.Value.IsCancellationRequested)
                {
                    return new NoActionResult();
                }

                result = await authenticationApi.CompletePushAuthentication(pushSagaToken);

                if (result.Result == MobileLoginResponse.Result.Error)
                {
                    await Task.Delay(2000);
                }
            }

            return HandleAuthenticationResult(result);
        }

        /// <summary>
        /// Ok stores the result for LoginInApplication and zeroes Counter. Timeout only changes
        /// State, so the screen stays open. TrustedPushNotAcceptedError resets history to a
        /// dedicated screen. Every other value closes with a server-error alert.
        /// </summary>
        private IActionResult HandleAuthenticationResult(AuthenticationResult result)
        {
            switch (result.Result)
            {
                case MobileLoginResponse.Result.Ok:
                    SuccessResult = result;
                    State = Phase.Success;
                    Counter = 0;
                    return new NoActionResult();
                case MobileLoginResponse.Result.TrustedPushNotAcceptedError:
                    return GoToFullscreen<PushNotAcceptedFromTrustedDeviceViewModel>(ScreenHistory.Reset);
                case MobileLoginResponse.Result.TimeoutError:
                    State = Phase.Timeout;
					return new NoActionResult();
                default:
                    return new CloseScreenAndShowAlertResult(
                        "Сервер не смог обработать запрос. Попробуйте позже или напишите нам об ошибке.",
                        domainExceptionAlertProcessor.GetCloseButton(),
                        domainExceptionAlertProcessor.GetChatButton());
            }
        }

        /// <summary>
        /// Opens the "didn't get the push" modal with the saga token and the current counter. Its
        /// callback writes back an int as the new Counter, or handles an AuthenticationResult. The
        /// action result returned in that branch is discarded, so only the state changes take
        /// effect.
        /// </summary>
        public IActionResult NotGetPush()
        {
            return GoToModalFullScreen<CantGetPushLoginToThisDeviceViewModel, CantGetPushLoginToThisDeviceViewModel.InitData>(
                new CantGetPushLoginToThisDeviceViewModel.InitData()
                {
                    SagaToken = pushSagaToken,
                    TimerCounter = Counter
                },
                obj =>
                {
                    if (obj is int)
                    {
                        Counter = (int)obj;
                    }
                    else if (obj is AuthenticationResult)
                    {
                        HandleAuthenticationResult(obj as AuthenticationResult);
                    }
                });
        }

        /// <summary>
        /// Runs one countdown at a time; ResendingInProgress makes a second call return at once.
        /// Starting from 20 it takes about 20 one-second steps. The text is updated before each
        /// decrement, so the last text shown is for 1 second when the loop ends at 0.
        /// </summary>
        public async Task<IActionResult> WaitTimer()
        {
            if (Counter > 0 && !ResendingInProgress)
            {
                ResendingInProgress = true;

                while (Counter > 0)
                {
                    CounterText = $"через {Counter} {StringHelpers.Plural(Counter, "секунду", "секунды", "секунд")}";

                    await Task.Delay(1000);

                    Counter--;
                }

                ResendingInProgress = false;
            }

            return new NoActionResult();
        }

        public async Task<IActionResult> SendPushAgain()
        {
            // A lock cannot span an await, so the flag is set inside the lock and the request runs
            // outside it. A second tap while a resend is running returns with no action.
            lock (SendPushAgainLockObject)
            {
                if (SendPushAgainInProgress)
                {
                    return new NoActionResult();
                }
                else
                {
                    SendPushAgainInProgress = true;
                }
            }

            try
            {
                await authenticationApi.ResendPush(pushSagaToken);
                // Counter is reset only if ResendPush completed. If it threw, the finally still
                // clears the flag and the exception reaches the caller.
                Counter = 20;
            }
            finally
            {
                SendPushAgainInProgress = false;
            }

            // If a countdown is already running, this call returns at once; the running loop picks
            // up the reset Counter of 20.
            return await WaitTimer();
        }

        public async Task<IActionResult> JustLogin()
        {
            return await LoginInApplication();
        }

        /// <summary>
        /// Records the choice to enable push login for this device before finishing the same login
        /// as JustLogin.
        /// </summary>
        public async Task<IActionResult> TurnOnPushToThisDevice()
        {
            pushSettingsStore.Modify(settings =>
            {
                settings.OnceShowedFirstTurnOnWindow = true;
                settings.PushUserDeclined = false;
                settings.OnStartTurnOnPushLoginForThisDevice = true;
            });

            return await LoginInApplication();
        }

        private async Task<IActionResult> LoginInApplication()
        {
            // Uses SuccessResult, which only an Ok result sets. A failed completion closes the
            // screen with the error text and no extra buttons.
            var result = await loginCompleter.Complete(SuccessResult.Authentication, Login);
            return result.Success
                ? result.ActionResult
                : new CloseScreenAndShowAlertResult(result.Error, buttonForClose: null, buttonForChat: null);
        }

        /// <summary>
        /// Hands the remaining seconds back to whoever opened this screen.
        /// </summary>
        public object Output()
        {
            return Counter;
        }

        public IActionResult CloseScreen()
        {
            return Close();
        }
    }
}
