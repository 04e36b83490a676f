/*
 * Accepts a single email address exactly when EmailHelpers.IsValidEmail does, and otherwise
 * returns a fixed error message.
 */
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;

namespace Kontur.Elba.Mobile.Core.UI.Validators
{
    public class EmailValidator : IValidator<string>
    {
        public ValidationResult Validate(string value)
        {
            if (!EmailHelpers.IsValidEmail(value))
                return ValidationResult.Error("Некорректный Email");
            return ValidationResult.Success();
        }
    }
}
