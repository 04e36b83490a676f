/*
 * Accepts strings made only of Cyrillic letters, spaces, slashes and the listed dash characters;
 * the anchored pattern with * must cover the whole string. The static ValidateValue allows
 * checking without an instance. Null or empty input passes, so this validator alone does not make
 * a field required.
 */
using System.Text.RegularExpressions;

using Kontur.Elba.Mobile.Core.ModelBinding.Validation;

namespace Kontur.Elba.Mobile.Core.UI.Validators
{
    public class OnlyRussianCharactersValidator : IValidator<string>
    {
        private readonly string failMessage;

        public static readonly Regex validationRegexp = new Regex(@"^[\p{IsCyrillic} /-/-/‐/−/‒/–/—/―]*$");

        public OnlyRussianCharactersValidator(string failMessage)
        {
            this.failMessage = failMessage;
        }

        public ValidationResult Validate(string value)
        {
            return ValidateValue(value, failMessage);
        }

        public static ValidationResult ValidateValue(string value, string failMessage)
        {
            if (string.IsNullOrEmpty(value))
            {
                return ValidationResult.Success();
            }
            if (!validationRegexp.Match(value).Success)
            {
                return ValidationResult.Error(failMessage);
            }
            return ValidationResult.Success();
        }
    }
}
