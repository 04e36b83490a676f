/*
 * Backs the first registration form, which collects an email and password. It checks them against
 * local rules and asks the server whether the email is already taken before moving on to the legal
 * form choice, where the account is actually created. Server-side errors are kept in
 * AllFieldsError, which two validation rules show on both fields. Setting it therefore needs a
 * ValidateAll call, and RemoveValidation clears it.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.UI.Validators;
using Kontur.Elba.Mobile.Core.Business;
using Kontur.Elba.Mobile.Core.Common;
using Kontur.Elba.Mobile.Core.Api.Authentication;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Business.Requisites;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Logging;
using System.Linq.Expressions;

namespace Kontur.Elba.Mobile.Core.Business.Login
{
    public class RegistrationViewModel : ElbaViewModel, IInitableModel<string>, IDefineValidation
    {
        private readonly IAuthenticationApi authenticationApi;

        private string password;
        private string login;


        public override DemoRegistrationBlockMode DemoRegistrationBlockMode => DemoRegistrationBlockMode.Hidden;

        public override string Title => "Регистрация";
        public override bool CanPinCoded => false;

        public string Login
        {
            get => login;
            set => login = value.TrimSafe();
        }

        public string Password
        {
            get => password;
            set => password = value.TrimSafe();
        }

        public string AllFieldsError { get; private set; }

        /// <summary>
        /// Both fields must be filled to enable the button; format and length are left to the
        /// validation rules.
        /// </summary>
        public bool RegistrationButtonEnable => Login.IsFilled() && Password.IsFilled();
        public bool RegisterInProgress { get; set; }

        #region Размеметка

        /// <summary>
        /// Non-breaking spaces keep the link text and the company name from wrapping. The variant
        /// for older iPhones uses ordinary spaces in the license link text.
        /// </summary>
        public readonly string BottomHtml =
            "Регистрируясь в сервисе, вы принимаете <a href='https://app.vendor.example/About/License'>условия\u00A0лицензионного\u00A0договора</a>, соглашаетесь на <a href='https://vendor.example/about/policy'>обработку персональных данных</a> и получение информационных сообщений от компании ООО\u00A0Поставщик.";


        public readonly string BottomHtmlForOldIphones =
            "Регистрируясь в сервисе, вы принимаете <a href='https://app.vendor.example/About/License'>условия лицензионного договора</a>, соглашаетесь на <a href='https://vendor.example/about/policy'>обработку персональных данных</a> и получение информационных сообщений от компании ООО\u00A0Поставщик.";

        #endregion

        public RegistrationViewModel(IAuthenticationApi authenticationApi, IInstallationHistory installationHistory)
        {
            this.authenticationApi = authenticationApi;
            
            // A remembered demo login is never offered for a real registration, and a missing
            // login becomes an empty string, so the field starts blank rather than null.
            Login = installationHistory.LastAccessLogin;
            if (Login == DemoLoginService.DemoEmail)
                Login = string.Empty;

            Password = string.Empty;
            
            if (Login.IsNotFilled())
                Login = string.Empty;
        }

        public async Task<IActionResult> Register()
        {
            AssertValidation();
            RegisterInProgress = true;
            try
            {
                // An existing account blocks registration: the message goes into AllFieldsError,
                // ValidateAll shows it on both fields, and the user stays on this screen.
                if (await authenticationApi.DoesUserExist(Login))
                {
                    RegisterInProgress = false;
                    AllFieldsError = "Пользователь с таким email\nуже существует";
                    validation.ValidateAll();
                    return new NoActionResult();
                }

                RegisterInProgress = false;
                // Login and password are only handed on here. The account is created on the next
                // screen, which is pushed onto the screen history.
                return GoTo<SelectLegalFormAndRegisterUserViewModel, SelectLegalFormAndRegisterUserViewModel.Input>(new SelectLegalFormAndRegisterUserViewModel.Input
                {
                    Login = Login,
                    Password = Password
                }, ScreenHistory.Push);
            }
            catch (NetworkUnavailableException e)
            {
                // Only loss of network is turned into a field error. Other exceptions leave the
                // method once finally has cleared the progress flag.
                AllFieldsError = e.UserExceptionText;
                validation.ValidateAll();
            }
            finally
            {
                RegisterInProgress = false;
            }

            return new NoActionResult();
        }

        public void Init(string userLogin)
        {
            // An empty argument keeps the login chosen in the constructor.
            if (userLogin.IsFilled())
                Login = userLogin;
        }

        public void Define(ValidationRules validationRules)
        {
            // The first two rules ignore the entered text and fail while AllFieldsError is set,
            // which is how server errors reach the fields. The last two rules check the email
            // format and a minimum length of 6, so "abc12" is rejected.
            validationRules.Add(() => Login, text => AllFieldsError.IsFilled() ? ValidationResult.Error(AllFieldsError) : ValidationResult.Success());
            validationRules.Add(() => Password, text => AllFieldsError.IsFilled() ? ValidationResult.Error(AllFieldsError) : ValidationResult.Success());

            validationRules.Add(() => Login, new EmailValidator());
            
            validationRules.Add(() => Password, new MinimumSymbolsCountValidator(6, "Пароль должен быть не короче 6 символов"));
        }

        public IActionResult RemoveValidation()
        {
            // Validation runs again only when there was an error to drop, so a call with no error
            // does nothing.
            if (AllFieldsError.IsFilled())
            {
                AllFieldsError = "";
                validation.ValidateAll();
            }

            return new NoActionResult();
        }
    }
}
