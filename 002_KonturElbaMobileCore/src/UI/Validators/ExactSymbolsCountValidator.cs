/*
 * Passes only strings whose length equals the configured count, and reports the caller's message
 * otherwise.
 */
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;

namespace Kontur.Elba.Mobile.Core.UI.Validators
{
    public class ExactSymbolsCountValidator : IValidator<string>
    {
        private readonly int length;
        private readonly string failMessage;

        public ExactSymbolsCountValidator(int length, string failMessage)
        {
            this.length = length;
            this.failMessage = failMessage;
        }


        public ValidationResult Validate(string value)
        {
            // Null counts as length 0, so with a configured length of 0 both null and empty
            // strings pass.
            if (length != value.EmptyIfNull().Length)
                return ValidationResult.Error(failMessage);
            return ValidationResult.Success();
        }
    }
}
