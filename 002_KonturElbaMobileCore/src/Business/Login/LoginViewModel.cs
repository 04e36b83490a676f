/*
 * Runs the email and password login screen. It prefills the last login and dispatches on the
 * server's answer. DoLogin ends any current session, sends the credentials and then opens the SMS
 * code screen, opens a modal push-confirmation screen, or hands success to LoginCompleter.
 * Failures are shown on both fields through the validation rules. An int returned by the push
 * modal becomes a resend countdown that WaitTimer runs. LoginInProgress is reset on every outcome
 * except a completed login.
 */
using System; 
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api.Authentication;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.PushNotifications;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Mobile.Core.UI.Validators;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Login;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;

namespace Kontur.Elba.Mobile.Core.Business.Login
{
    public class LoginViewModel : ElbaViewModel, IInitableModel<LoginViewModel.InputData>, IDefineValidation
    {
        /// <summary>
        /// A non-null PushInputData makes a successful login open PushLoginViewModel instead of the
        /// screen LoginCompleter chose.
        /// </summary>
        public class InputData
        {
            public string ErrorText { get; set; }
            public PushLoginViewModel.InputData PushInputData { get; set; }
        }

        private readonly IAuthenticationApi authenticationApi;
        private readonly Session session;
        private readonly IInstallationHistory installationHistory;
        private readonly IDialogs dialogs;
        private readonly IAndroidOldVersionLoginProvider androidOldVersionLoginProvider;
        private readonly PushNotificationsSettingsStore settingsStore;
        private readonly LoginCompleter loginCompleter;
        private readonly PasswordLengthValidator passwordLengthValidator;

        public LoginViewModel(IAuthenticationApi authenticationApi, 
            Session session,
            IInstallationHistory installationHistory, IDialogs dialogs, IAndroidOldVersionLoginProvider androidOldVersionLoginProvider,
            PushNotificationsSettingsStore settingsStore, LoginCompleter loginCompleter, PasswordLengthValidator passwordLengthValidator)
        {
            this.installationHistory = installationHistory;
            this.dialogs = dialogs;
            this.androidOldVersionLoginProvider = androidOldVersionLoginProvider;
            this.settingsStore = settingsStore;
            this.loginCompleter = loginCompleter;
            this.passwordLengthValidator = passwordLengthValidator;
            this.session = session;
            this.authenticationApi = authenticationApi;
            // DemoLoginService clears this value when leaving demo mode, so the demo address is
            // not prefilled here.
            this.Login = installationHistory.LastAccessLogin;
            this.Password = ""; // пароль не храним и нам его нельзя работать (если вдруг он там есть, то его нужно удалить!!)

            // Falls back to the login kept by the older storage mechanism when no last login is
            // recorded.
            if (this.Login.IsNotFilled())
            {
                this.Login = androidOldVersionLoginProvider.GetLogin();
            }
            // Stays null unless Init supplies data.
            initInputData = null;
        }

        public override string Title => "Вход";

        /// <summary>
        /// Both fields must be non-empty; the setters trim each value before it is stored.
        /// </summary>
        public bool LoginButtonsEnabled => Login.IsFilled() && Password.IsFilled();
        public bool LoginInProgress { get; set; }
        public bool CountingInProgress { get; set; }
        public string CounterText { get; private set; }
        /// <summary>
        /// Holds the server's error message. The rules in Define show it on both fields, and
        /// RemoveValidation clears it.
        /// </summary>
        public string AllFieldsError { get; private set; }
        public override bool CanPinCoded => false;
        public string CustomError { get; set; }

        public IActionResult RecoverPassword()
        {
            return GoTo<RecoverPasswordViewModel, string>(Login, ScreenHistory.Push);
        }

        public IActionResult Register()
        {
            return GoTo<RegistrationViewModel, string>(Login, ScreenHistory.Push);
        }

        public async Task<IActionResult> DoLogin()
        {

            // Demo mode is switched off before anything else, even if validation then fails.
            installationHistory.DemoMode = false;

            AssertValidation();
            LoginInProgress = true;
            AuthenticationResult result;
            try
            {
                // The old session is ended before the new credentials are sent, so a failed
                // attempt leaves no session behind.
                session.End();
                // With ConfigureAwait(false) the rest of the method may run off the original
                // context, including the property updates.
                result = await authenticationApi.Login(Login, Password).ConfigureAwait(false);
                // Any answer other than Success clears the flag here, including the SMS and push
                // branches.
                if (result == null || result.Result != MobileLoginResponse.Result.Success)
                {
                    LoginInProgress = false;
                }
            }
            catch (NetworkUnavailableException e)
            {
                LoginInProgress = false;
                dialogs.NewAlert().SetMessage(e.UserExceptionText).Show();
                return new NoActionResult();
            }
            catch (Api.Exceptions.ApiMobileException e)
            {
                LoginInProgress = false;
                dialogs.NewAlert().SetMessage(e.UserExceptionText).Show();
                validation.ValidateAll();
                return new NoActionResult();
            }
            catch (Exception)
            {
                LoginInProgress = false;
                throw;
            }


            if (result == null) return new NoActionResult();
            if (result.Result == MobileLoginResponse.Result.NeedCodeSms)
            {
                androidOldVersionLoginProvider.ClearLogin(); // старый механизм сохранения логина (пароля уже нет структуре)
                return GoTo<SmsCodeEnterViewModel, SmsCodeEnterViewModel.Input>(
                    new SmsCodeEnterViewModel.Input(result.SagaToken, Login),
                    ScreenHistory.Push
                );
            }

            // The modal's output reaches the callback below; an int becomes the resend countdown
            // for WaitTimer.
            if (result.Result == MobileLoginResponse.Result.NeedToWaitPushAnswer)
            {
                androidOldVersionLoginProvider.ClearLogin(); // старый механизм сохранения логина (пароля уже нет структуре)
                return GoToModalFullScreen<PushLoginToThisDeviceViewModel, PushLoginToThisDeviceViewModel.InitData>(new PushLoginToThisDeviceViewModel.InitData()
                {
                    Login = Login,
                    OtherPhonesNames = result.OtherPhonesNames,
                    PushSagaToken = result.SagaToken
                }, obj =>
                {
                    // Non-int outputs, such as an authentication result, are ignored.
                    if (obj is int)
                    {
                        this.counter = (int)obj;
                    }
                });
            }
            if (result.Result == MobileLoginResponse.Result.Success)
            {
                try
                {
                    var completionResult = await loginCompleter.Complete(result.Authentication, Login);
                    if (!completionResult.Success)
                        LoginInProgress = false;
                    if (completionResult.Success)
                    {
                        // When Init supplied push data, a successful completion navigates there
                        // instead, dropping LoginCompleter's chosen screen.
                        if (initInputData?.PushInputData != null)
                        {
                            return GoToFullscreen<PushLoginViewModel, PushLoginViewModel.InputData>(initInputData.PushInputData,
                                ScreenHistory.Reset);
                        }
                    }
                    // An unsuccessful completion is shown as an alert containing LoginCompleter's
                    // error text.
                    return completionResult.Success ? completionResult.ActionResult : new AlertActionResult(completionResult.Error);
                }
                catch (Exception)
                {
                    LoginInProgress = false;
                    throw;
                }
            }
            // Failure gets the fixed "wrong email or password" text; any other result uses the
            // server's message. ValidateAll then shows it on both fields.
            AllFieldsError = result.Result == MobileLoginResponse.Result.Failure ? "Неверная почта или пароль" : result.ErrorMessage;
            validation.ValidateAll();
            return new NoActionResult();
        }

        /// <summary>
        /// Counts down the value the push modal returned, one second per step; for example, 5 shows
        /// texts for 5 through 1 and stops at 0. CountingInProgress turns away a second concurrent
        /// loop.
        /// </summary>
        public async Task<IActionResult> WaitTimer()
        {
            if (counter > 0 && !CountingInProgress)
            {
                CountingInProgress = true;
                while (counter > 0)
                {
                    CounterText = String.Format("через {0} {1}", counter,
                        StringHelpers.Plural((decimal) counter, "секунду", "секунды", "секунд"));
                    await Task.Delay(1000);
                    counter--;
                }
                CountingInProgress = false;
            }
            return new NoActionResult();
        }

        #region Validation

        /// <summary>
        /// The first two rules show AllFieldsError on both fields whenever it is set. The other two
        /// check the email format and the password length.
        /// </summary>
        public void Define(ValidationRules validationRules)
        {
            validationRules.Add(() => Login, (text => { return AllFieldsError.IsFilled() ? ValidationResult.Error(AllFieldsError) : ValidationResult.Success(); }));
            validationRules.Add(() => Password, (text => { return AllFieldsError.IsFilled() ? ValidationResult.Error(AllFieldsError) : ValidationResult.Success(); }));
            validationRules.Add(() => Login, new EmailValidator());
            validationRules.Add(() => Password, passwordLengthValidator);
        }

        /// <summary>
        /// Re-runs validation only when a server error is actually being cleared.
        /// </summary>
        public IActionResult RemoveValidation()
        {
            if (AllFieldsError.IsFilled())
            {
                AllFieldsError = "";
                validation.ValidateAll();
            }
            return new NoActionResult();
        }
        #endregion

        private string password;

        public string Login
        {
            get { return login; }
            set { login = value.TrimSafe(); }
        }

        public string Password
        {
            get { return password; }
            set { password = value.TrimSafe(); }
        }

        #region Demo

        public IActionResult LoginToDemo()
        {
            return GoTo<LoginToDemoViewModel>(ScreenHistory.Push);
        }

        #endregion

        /// <summary>
        /// Remaining resend cooldown seconds, set by the push modal's callback and counted down by
        /// WaitTimer.
        /// </summary>
        private int counter;
        private string login;
        private InputData initInputData;

        /// <summary>
        /// Accepts null input. The stored GcmToken is emptied on every call, whatever the input.
        /// </summary>
        public void Init(InputData inputData)
        {

            initInputData = inputData;
            if (inputData != null)
            {
                if (inputData.ErrorText.IsFilled())
                    CustomError = inputData.ErrorText;
            }
            settingsStore.Modify(settings =>
            {
                settings.GcmToken = string.Empty;
            });
        }
    }
}
