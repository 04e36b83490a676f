/*
 * Requires a date on or after the configured minimum, with the time of day included in the
 * comparison. A missing date fails with the same message as an earlier one, and a date equal to
 * the minimum passes.
 */
using System;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;

namespace Kontur.Elba.Mobile.Core.UI.Validators
{
    public class MinimumDateValidator : IValidator<DateTime?>
    {
        private readonly string failMessage;
        private readonly DateTime minimalDate;

        public MinimumDateValidator(string failMessage, DateTime minimalDate)
        {
            this.failMessage = failMessage;
            this.minimalDate = minimalDate;
        }

        public ValidationResult Validate(DateTime? value)
        {
            if (value == null)
                return ValidationResult.Error(failMessage);
            if (value < minimalDate)
                return ValidationResult.Error(failMessage);
            return ValidationResult.Success();
        }
    }
}
