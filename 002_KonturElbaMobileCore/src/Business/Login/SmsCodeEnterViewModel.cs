/*
 * Handles the SMS step of login: the user enters a code tied to a saga token from the previous
 * step. A correct code is passed with the login to LoginCompleter, and its action result is
 * returned. Every failure, whether from the API, the completer or an exception, goes into
 * ErrorText and is shown on the code field by the single validation rule. Resending is locked for
 * two minutes, both when the screen loads and after each resend.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.UI.Validators;
using Kontur.Elba.Mobile.Core.Business;
using Kontur.Elba.Mobile.Core.Api.Authentication;
using Kontur.Elba.Mobile.Core.Api.Exceptions;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Login;

namespace Kontur.Elba.Mobile.Core.Business.Login
{
    public class SmsCodeEnterViewModel : ElbaViewModel, IInitableModel<SmsCodeEnterViewModel.Input>, IAsynchronousModel, IDefineValidation
    {
        private readonly IAuthenticationApi authenticationApi;
        private readonly LoginCompleter loginCompleter;

        public class Input
        {
            public string SagaToken { get; }
            public string Login { get; }

            public Input(string sagaToken, string login)
            {
                SagaToken = sagaToken;
                Login = login;
            }
        }
        public override string Title => "";
        private Input InputData { get; set; }

        #region StateVariables

        public string SmsCode { get; set; }

        public bool FormDisabled { get; set; }

        public bool CantSendNewSMS { get; private set; }

        public string ErrorText { get; private set; }

        #endregion
        public SmsCodeEnterViewModel(IAuthenticationApi authenticationApi, LoginCompleter loginCompleter)
        {
            this.authenticationApi = authenticationApi;
            this.loginCompleter = loginCompleter;
        }

        public void Init(Input inputData)
        {
            InputData = inputData;
            CantSendNewSMS = false;
        }

        public async Task<IActionResult> EnterSMSCode()
        {
            FormDisabled = true;
            try
            {
                // ConfigureAwait(true) resumes on the captured context, so the bound properties
                // below are set back on that context.
                var result = await authenticationApi.CompleteSmsAuthentication(InputData.SagaToken, SmsCode).ConfigureAwait(true);
                if (result.Result == MobileLoginResponse.Result.Success)
                {
                    // A valid code can still fail at completion. That error goes to the same field
                    // and the method returns early, while finally still re-enables the form.
                    var completionResult = await loginCompleter.Complete(result.Authentication, InputData.Login);
                    if (completionResult.Success)
                        return completionResult.ActionResult;

                    ErrorText = completionResult.Error;
                    validation.ValidateAll();
                    return new NoActionResult();
                }

                // A non-success login answer carries its own message, which is shown unchanged.
                ErrorText = result.ErrorMessage;
                validation.ValidateAll();
            }
            catch (ApiMobileException e)
            {
                ErrorText = e.UserExceptionText;
                validation.ValidateAll();
            }
            catch (Exception e)
            {
                // Any other exception shows its raw message instead of escaping the screen.
                ErrorText = e.Message;
                validation.ValidateAll();
            }
            finally
            {
                FormDisabled = false;
            }

            return new NoActionResult();
        }

        public async Task<IActionResult> ResendSMSCode()
        {
            FormDisabled = true;
            try
            {
                // Old errors are cleared before sending, so a stale message does not stay next to
                // a new code.
                validation.ClearErrors();
                await authenticationApi.ResendSms(InputData.SagaToken).ConfigureAwait(true);
                CantSendNewSMS = true;
                // The form is unlocked as soon as the SMS is sent; only resending stays locked
                // while the 120 000 ms delay runs, and this task completes only after that delay.
                FormDisabled = false;
                // Кнопка разлочивается через 2 минуты
                await Task.Delay(120_000).ConfigureAwait(true);
                CantSendNewSMS = false;
            }
            catch (ApiMobileException e)
            {
                ErrorText = e.UserExceptionText;
                validation.ValidateAll();
            }
            catch (Exception e)
            {
                ErrorText = e.Message;
                validation.ValidateAll();
            }
            finally
            {
                FormDisabled = false;
            }

            return new NoActionResult();
        }

        public async Task<IActionResult> LoadDataAsync(CancellationToken? cancelation)
        {
            // A default token can never be cancelled, so without a caller token the full
            // two-minute wait always runs.
            cancelation = cancelation ?? new CancellationToken();
            CantSendNewSMS = true;
            try
            {
                // A cancelled wait ends quietly, and finally unlocks resending whether the wait
                // ran out or was cancelled.
                await Task.Delay(120_000, cancelation.Value).ConfigureAwait(true);
            }
            catch (TaskCanceledException)
            {
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                CantSendNewSMS = false;
            }

            return new NoActionResult();
        }

        public IActionResult ClearErrors()
        {
            if (ErrorText.IsFilled())
            {
                ErrorText = "";
                validation.ValidateAll();
            }

            return new NoActionResult();
        }

        public void Define(ValidationRules validationRules)
        {
            // This rule ignores the typed code and fails while ErrorText is set, so it only shows
            // errors set elsewhere; ClearErrors empties ErrorText and runs validation again.
            validationRules.Add(() => SmsCode, text => ErrorText.IsFilled()? ValidationResult.Error(ErrorText): ValidationResult.Success());
        }
    }
}
