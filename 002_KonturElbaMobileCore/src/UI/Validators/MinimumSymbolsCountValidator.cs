/*
 * Passes strings at least the configured number of characters long. Null is treated as empty, so
 * any positive minimum rejects it, and whitespace counts as characters.
 */
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;

namespace Kontur.Elba.Mobile.Core.UI.Validators
{
    public class MinimumSymbolsCountValidator : IValidator<string>
    {
        private readonly int length;
        private readonly string failMessage;

        public MinimumSymbolsCountValidator(int length, string failMessage)
        {
            this.length = length;
            this.failMessage = failMessage;
        }

        public ValidationResult Validate(string value)
        {
            if (value.EmptyIfNull().Length < length)
                return ValidationResult.Error(failMessage);
            return ValidationResult.Success();
        }
    }
}
