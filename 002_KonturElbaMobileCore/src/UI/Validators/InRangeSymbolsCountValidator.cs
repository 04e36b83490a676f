/*
 * Passes strings whose length is one of the listed values, not any length between them. With
 * lengths {10, 12}, an 11-character string fails.
 */
using System.Linq;

using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;

namespace Kontur.Elba.Mobile.Core.UI.Validators
{
    public class InRangeSymbolsCountValidator : IValidator<string>
    {
        private readonly int[] lengths;
        private readonly string failMessage;

        public InRangeSymbolsCountValidator(int[] lengths, string failMessage)
        {
            this.lengths = lengths;
            this.failMessage = failMessage;
        }

        public ValidationResult Validate(string value)
        {
            // Null counts as length 0, and an empty lengths array rejects every value.
            if (lengths.Count(x => x == value.EmptyIfNull().Length) == 0)
                return ValidationResult.Error(failMessage);
            return ValidationResult.Success();
        }
    }
}
