/*
 * Validates a surname against a pattern of allowed characters; a null or empty value passes.
 */
using System;
using System.Text.RegularExpressions;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;

namespace Kontur.Elba.Mobile.Core.UI.Validators
{
    public class SurnameValidator : IValidator<string>
    {
        private readonly string failMessage;

        public SurnameValidator(string failMessage)
        {
            this.failMessage = failMessage;
        }

        public ValidationResult Validate(string value)
        {
            if (String.IsNullOrEmpty(value)) 
                return ValidationResult.Success();
            if (!validationRegexp.Match(value).Success)
                return ValidationResult.Error(failMessage);
            return ValidationResult.Success();
        }

        /// <summary>
        /// Anchored at both ends, the pattern accepts any run of Cyrillic-block letters, spaces and
        /// the listed punctuation, so Latin letters or digits fail it.
        /// </summary>
        public static readonly Regex validationRegexp = new Regex(@"^[\p{IsCyrillic} /,/-/-/‐/−/‒/–/—/―]*$");
    }
}
