/*
 * Requires a payment deadline in working days. A missing or negative count fails with the same
 * message, while zero and any positive value, fractions included, pass.
 */
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;

namespace Kontur.Elba.Mobile.Core.UI.Validators
{
    public class DeadlineValidator : IValidator<decimal?>
    {
        private const string errorText = "Укажите количество рабочих дней или отключите срок оплаты";
        public ValidationResult Validate(decimal? days)
        {
            if (days == null)
                return ValidationResult.Error(errorText);
            if (days < 0)
                return ValidationResult.Error(errorText);
            return ValidationResult.Success();
        }
    }
}
