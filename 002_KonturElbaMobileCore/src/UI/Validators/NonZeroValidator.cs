/*
 * Fails a missing or zero amount with the optional message; any other value passes, negative
 * amounts included.
 */
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;

namespace Kontur.Elba.Mobile.Core.UI.Validators
{
    public class NonZeroValidator : IValidator<decimal?>
    {
        private readonly string failMessage;

        public NonZeroValidator(string failMessage = null)
        {
            this.failMessage = failMessage;
        }

        public ValidationResult Validate(decimal? value)
        {
            return value != null && value!=0 ? ValidationResult.Success() : ValidationResult.Error(failMessage);
        }
    }
}
