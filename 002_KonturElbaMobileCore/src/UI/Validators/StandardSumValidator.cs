/*
 * Checks an optional money sum: a null sum passes, a sum above the maximum or below zero fails
 * with a message naming the sum, and zero passes.
 */
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;

namespace Kontur.Elba.Mobile.Core.UI.Validators
{
    public class StandardSumValidator : IValidator<decimal?>
    {
        private readonly string sumName;
        private readonly decimal sumMax;

        public StandardSumValidator(string sumName = "Сумма", double sumMax = 99999999999.99)
        {
            this.sumName = sumName;
            // The double default is cast to decimal. Example: 100000000000 is above the default
            // maximum, so the error shows that maximum formatted with kopecks and spaces.
            this.sumMax = (decimal)sumMax;
        }
        public ValidationResult Validate(decimal? sum)
        {
            if (!sum.HasValue)
                return ValidationResult.Success();
            var operationSum = sum.Value;
            if (operationSum > sumMax)
                return ValidationResult.Error($"{sumName} не может превышать\n{MoneyHelpers.FormatMoneyWithCopecksAndSpaces(sumMax,true)}");
            if (operationSum < 0.00m)
                return ValidationResult.Error($"{sumName} может содержать только неотрицательное значение");
            return ValidationResult.Success();
        }
    }
}
