/*
 * Backs the password recovery form. The email is checked locally, then sent to the authentication
 * API. A server rejection is shown on the Email field through AllFieldsError. Success sets
 * RecoverCompleted and SuccessText.
 */
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.UI.Validators;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.Api.Authentication;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Api.Exceptions;

namespace Kontur.Elba.Mobile.Core.Business.Login
{
	public class RecoverPasswordViewModel : ElbaViewModel
		, IInitableModel<string>
	    , IDefineValidation
	{
		private readonly IAuthenticationApi authenticationApi;
		public override string Title
		{
			get { return "Восстановить пароль"; }
		}

		public string Email { get; set; }
		public string SuccessText { get; private set; }
		public bool RecoverCompleted { get; private set; }
		public bool RecoverInProgress { get; private set; }
				
		public bool RecoverPasswordButtonEnabled
		{
			// A whitespace-only email keeps the button disabled.
			get { return (Email.TrimSafe()).IsFilled(); }
		}

		public string AllFieldsError { get; private set; }

        public override bool CanPinCoded => false;

        public RecoverPasswordViewModel(IAuthenticationApi authenticationApi)
		{
			this.authenticationApi = authenticationApi;
		}

		public void Init(string email)
		{
			Email = email;
			RecoverInProgress = false;
		}

		/// <summary>
		/// Two rules on Email: address format, and any server error held in AllFieldsError. The
		/// second rule fails whenever that text is filled, whatever the email.
		/// </summary>
		public void Define(ValidationRules validationRules)
		{
			validationRules.Add(() => Email, new EmailValidator());
            validationRules.Add(() => Email, text => AllFieldsError.IsFilled() ? ValidationResult.Error(AllFieldsError) : ValidationResult.Success());			
		}

		/// <summary>
		/// Errors are cleared first so a stale server error does not block AssertValidation. On an
		/// API error, ValidateAll shows the server text through the second rule. RecoverInProgress
		/// is reset in every case.
		/// </summary>
		public async Task<IActionResult> RecoverPassword()
		{
            validation.ClearErrors();
            validation.AssertValidation();

			try
			{
				RecoverInProgress = true;
                await authenticationApi.RecoverPassword(Email);

                RecoverCompleted = true;

                SuccessText = "Мы отправили вам письмо\nна " + Email;
            }
            catch (ApiMobileException exeption)
			{
				AllFieldsError = exeption.UserExceptionText;
				validation.ValidateAll();
			}
			finally
			{
				RecoverInProgress = false;
			}

			return new NoActionResult();
		}

		/// <summary>
		/// Clears a stored server error and revalidates so it disappears from the field. Returns
		/// without revalidating when no error is stored.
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
	}
}
