/*
 * Backs the screen on an already logged-in device where the user approves or declines a login
 * started elsewhere, identified by the saga token from Init. LoadDataAsync waits, checks that the
 * session is still alive, and either moves to Start or logs out and resets to the login screen
 * with the push data attached. Approve and Decline report the answer to the push API and move
 * State through the Phase values that the view reads. ChangePassword opens the web settings page.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Api.Authentication;
using Kontur.Elba.Mobile.Core.Api.Exceptions;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.UI.Validators;
using Kontur.Elba.Mobile.Core.Api;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using System.Threading;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Login;

namespace Kontur.Elba.Mobile.Core.Business.Login
{
    public class PushLoginViewModel : ElbaViewModel
       , IInitableModel<PushLoginViewModel.InputData>
       , ISingleTopCopyOfScreen
       , IAsynchronousModel
    {
        private readonly IMobilePushAuthenticationApi mobilePushAuthenticationApi;
        private readonly ElbaEndpoint elbaEndpoint;
        private readonly IUrlOpener urlOpener;
        private readonly ILog log;
        private readonly IMobileAuthenticationTestApi mobileAuthenticationTestApi;
        private readonly LogoutHelper logoutHelper;

        public class InputData
        {
            public string SagaToken { get; set; }
            public string Question { get; set; }
        }

        /// <summary>
        /// The Code*, Cancelled and PushTimeout names share values with the base phases, so either
        /// name matches the same State.
        /// </summary>
        public enum Phase
        {
            None,
            Start,
            InProgress,
            Complete,
            Error,
            Decline,
            Timeout,
            CodeShows = Start,
            CodeFollow = InProgress,
            CodeCorrect = Complete,
            CodeWrong = Error,
            Cancelled = Decline,
            PushTimeout = Timeout,
        }
        /// <summary>
        /// Starts as InProgress, so ShowDialogBackground is false while LoadDataAsync runs.
        /// </summary>
        public Phase State { get; private set; } = Phase.InProgress;

        public bool ShowPinCodeWindowIfNeed { get; set; } = true;        

        private InputData SavedData;
        /// <summary>
        /// Appended to server error texts, which is why it begins with a space. Non-breaking spaces
        /// keep words and the phone number together.
        /// </summary>
        private const string StandartText = " Разрешите вход снова или\u00A0позвоните в\u00A0техподдержку 8\u00A0800\u00A0555-01-00";

        public string Question { get { return SavedData.Question; } }
        /// <summary>
        /// True for None, Start, Error, Decline and Timeout; false only while a request runs or
        /// after success.
        /// </summary>
        public bool ShowDialogBackground { get { return State != Phase.Complete && State != Phase.InProgress; } }

        public string ErrorText { get; set; }        

        public PushLoginViewModel(
            IMobilePushAuthenticationApi mobilePushAuthenticationApi,
            ElbaEndpoint elbaEndpoint,
            IUrlOpener urlOpener,
            ILog log,
            IMobileAuthenticationTestApi mobileAuthenticationTestApi,
            LogoutHelper logoutHelper)
        {
            this.mobilePushAuthenticationApi = mobilePushAuthenticationApi;
            this.elbaEndpoint = elbaEndpoint;
            this.urlOpener = urlOpener;
            this.log = log;
            this.mobileAuthenticationTestApi = mobileAuthenticationTestApi;
            this.logoutHelper = logoutHelper;
        }

        public void Init(InputData data)
        {
            SavedData = data;
        }

        public async Task<IActionResult> LoadDataAsync(CancellationToken? cancelation)
        {
            await Task.Delay(5000);

            //если приложение в pin-кодом открылось в первый раз и за 5 секунд мы не успели выполнить кука аус
            var isAliveSession = await mobileAuthenticationTestApi.SessionIsAlive();
            if (!isAliveSession)
            {
                logoutHelper.LogoutWithoutPushClearing();
                //делаем кука аус и показываем на логин без пуша - нам нужно очистить куки (битый пуш в куках)
                return GoToFullscreen<LoginViewModel, LoginViewModel.InputData>(
                    new LoginViewModel.InputData
                    {
                        ErrorText = "Пожалуйста, введите пароль заново",
                        PushInputData = SavedData
                    },
                    ScreenHistory.Reset);
            }

            // Reached only when the session check passed; the approve and decline controls now
            // apply.
            State = Phase.Start;
            return new NoActionResult();
        }

        /// <summary>
        /// Any approve result other than Timeout counts as success. The screen shows Complete for 3
        /// seconds, then closes. Server errors show their user text plus StandartText; other
        /// exceptions show a generic text and are logged. In every error case the screen stays open
        /// in Error.
        /// </summary>
        public async Task<IActionResult> Approve()
        {
            try
            {
                State = Phase.InProgress;
                MobilePushApproveResult approveResult = await mobilePushAuthenticationApi.ApprovePushAuthentication(SavedData.SagaToken, true);

                if (approveResult == MobilePushApproveResult.Timeout)
                {
                    State = Phase.Timeout;
                    return new NoActionResult();
                }

                State = Phase.Complete;
                await Task.Delay(3000);
                return Close();
            }
            catch (ApiMobileException e)
            {
                ErrorText = e.UserExceptionText + StandartText;
                State = Phase.Error;
                return new NoActionResult();
            }
            catch (Exception e)
            {
                ErrorText = "Что-то пошло не\u00A0так. Разрешите вход снова или\u00A0позвоните в\u00A0техподдержку 8\u00A0800\u00A0555-01-00";
                State = Phase.Error;
                log.Error("PushLoginViewModel -> Approve", e);
                return new NoActionResult();
            }
            
        }

        public IActionResult Decline()
        {
            // The returned task is not awaited, so State becomes Decline without waiting for the
            // server's answer.
            mobilePushAuthenticationApi.ApprovePushAuthentication(SavedData.SagaToken, false);
            State = Phase.Decline;
            return new NoActionResult();
        }

        public IActionResult CloseScreen()
        {
            return Close();
        }

        public IActionResult ChangePassword()
        {
            // Same settings URL as OnlyCancelPushLoginViewModel, but the first flag is false here.
            urlOpener.OpenUrl(elbaEndpoint.GetBaseServerUrl() + "/AccessControl/Login?name=Settings", false, true, false);
            return CloseScreen();
        }
    }
}
