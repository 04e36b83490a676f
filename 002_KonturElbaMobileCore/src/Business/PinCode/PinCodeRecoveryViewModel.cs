/*
 * Resets a forgotten PIN by requiring a fresh sign-in. The entered login must match the last login
 * used on this installation, and the server must accept the credentials. The PIN is then turned
 * off and the user is sent to create a new one. Failures set one shared error that Define attaches
 * to both fields, and RemoveValidation clears it. InRecoveringProgress disables CanRecover while a
 * request runs.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api.Authentication;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Business.Login;
using Kontur.Elba.Mobile.Core.Business.Welcome;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Infrastructure.PinCode;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Validators;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Login;


namespace Kontur.Elba.Mobile.Core.Business.Requisites
{
    public class PinCodeRecoveryViewModel : ElbaViewModel, IDefineValidation
    {
        public override bool CanPinCoded
        {
            get { return false; }
        }

        private readonly IAuthenticationApi authenticationApi;
        private readonly PinCodeSettingsStore pinCodeSettingsStore;
        private readonly IInstallationHistory installationHistory;
        private readonly PasswordLengthValidator passwordLengthValidator;

        public PinCodeRecoveryViewModel(
            IAuthenticationApi authenticationApi,
            PinCodeSettingsStore pinCodeSettingsStore,
            IInstallationHistory installationHistory, 
            PasswordLengthValidator passwordLengthValidator)
        {
            this.authenticationApi = authenticationApi;
            this.pinCodeSettingsStore = pinCodeSettingsStore;
            this.installationHistory = installationHistory;
            this.passwordLengthValidator = passwordLengthValidator;
        }

        public override string Title { get { return "Сброс кода"; } }
        public string Password { get; private set; }

        public string Login { get; private set; }

        public bool InRecoveringProgress { get; private set; }

        public bool CanRecover
        {
            // TrimSafe makes whitespace-only values count as empty, and the action stays
            // unavailable while a request is in flight.
            get { return !InRecoveringProgress && Login.TrimSafe().IsFilled() && Password.TrimSafe().IsFilled(); }
        }

        /// <summary>
        /// A single message shown on both Login and Password; an empty or null value means no
        /// shared error.
        /// </summary>
        private String AllFieldsError { get; set; }

        public IActionResult RecoverPassword()
        {
            // Passes the current login as the init data of the password recovery screen.
            return GoTo<RecoverPasswordViewModel, String>(Login, ScreenHistory.Push);
        }

        public async Task<IActionResult> RecoverCode()
        {
            Password = Password.TrimSafe();
            this.Login = this.Login.TrimSafe();
            validation.AssertValidation();

            InRecoveringProgress = true;

            // The comparison ignores case and spaces in the entered login, so "A b@x" is compared
            // as "ab@x". A mismatch fails locally without calling the server.
            if (installationHistory.LastAccessLogin.ToLowerInvariant() != this.Login.Replace(" ", "").ToLowerInvariant().TrimSafe())
            {
                InRecoveringProgress = false;
                AllFieldsError = "Неверная почта или пароль";
                validation.ValidateAll();
                return new NoActionResult();
            }

            AuthenticationResult loginResult;
            try
            {
                loginResult = await authenticationApi.Login(this.Login.Replace(" ", ""), Password);
            }
            catch
            {
                // The progress flag is cleared before rethrowing, so CanRecover becomes true again
                // after a failed call.
                InRecoveringProgress = false;
                throw;
            }
            // Both Success and NoAccess lead on to the reset; any other result is reported as
            // wrong email or password on both fields.
            if (loginResult.Result != MobileLoginResponse.Result.Success && loginResult.Result != MobileLoginResponse.Result.NoAccess)
            {
                InRecoveringProgress = false;
                AllFieldsError = "Неверная почта или пароль";
                validation.ValidateAll();
                return new NoActionResult();
            }

            // The old PIN is turned off before navigating, with history reset, to first-time PIN
            // creation. The new InitData carries only the user type from the login result.
            pinCodeSettingsStore.TurnOff();
            return GoToFullscreen<PinCodeFirstSetViewModel, FirstLoginCompleteViewModel.InitData>(new FirstLoginCompleteViewModel.InitData(false, loginResult.Authentication.UserType, null, null, null), ScreenHistory.Reset);
        }

        /// <summary>
        /// Each field gets the shared-error rule first and then its own validator: an email check
        /// for Login and the injected length check for Password.
        /// </summary>
        public void Define(ValidationRules validationRules)
        {
            validationRules.Add(() => Login, text => AllFieldsError.IsFilled() ? ValidationResult.Error(AllFieldsError) : ValidationResult.Success());
            validationRules.Add(() => Password, text => AllFieldsError.IsFilled() ? ValidationResult.Error(AllFieldsError) : ValidationResult.Success());
            validationRules.Add(() => Login, new EmailValidator());
            validationRules.Add(() => Password, passwordLengthValidator);
        }

        /// <summary>
        /// Clears the shared error and revalidates so both fields drop it; nothing happens when no
        /// shared error is set.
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

        public String TopText
        {
            get { return "Войдите в Эльбу,\nи мы сбросим код на вход"; }
        }
    }
}
