/*
 * Validates a field holding one or more email addresses by delegating to
 * EmailHelpers.IsValidEmailList.
 */
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;

namespace Kontur.Elba.Mobile.Core.UI.Validators
{
    public class EmailListValidator : IValidator<string>
    {
        private readonly bool allowEmpty;

        public EmailListValidator(bool allowEmpty = false)
        {
            this.allowEmpty = allowEmpty;
        }

        public ValidationResult Validate(string value)
        {
            // With allowEmpty set, an unfilled value passes without reaching the list check.
            // Without it, an empty value is judged by IsValidEmailList alone.
            if (allowEmpty && (value.IsNotFilled()))
            {
                return ValidationResult.Success();
            }
            if (!EmailHelpers.IsValidEmailList(value))
            {
                return ValidationResult.Error("Проверьте, что ввели почту правильно. Можно указать несколько адресов, разделённых пробелом");
            }
            return ValidationResult.Success();
        }
    }
}
