/*
 * Fails null or empty strings with the optional message and passes everything else, including
 * strings made only of whitespace.
 */
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;

namespace Kontur.Elba.Mobile.Core.UI.Validators
{
    public class NonEmptyValidator : IValidator<string>
    {
        private readonly string failMessage;

        public NonEmptyValidator(string failMessage = null)
        {
            this.failMessage = failMessage;
        }

        public ValidationResult Validate(string value)
        {
            return string.IsNullOrEmpty(value) ? ValidationResult.Error(failMessage) : ValidationResult.Success();
        }
    }
}
