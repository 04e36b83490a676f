/*
 * Holds the outcome of validation: an error flag plus messages. It is created only through the
 * Error and Success factories. Combine makes a new result without changing either input.
 */
using System.Collections.Generic;
using System.Linq;

namespace Kontur.Elba.Mobile.Core.ModelBinding.Validation
{
    public class ValidationResult
    {
        public bool IsError { get; private set; }
        public IEnumerable<string> Descriptions { get; private set; }

        private ValidationResult()
        {
        }

        public static ValidationResult Error(string errorText)
        {
            return new ValidationResult
            {
                IsError = true,
                Descriptions = new List<string> { errorText }
            };
        }

        public static ValidationResult Success()
        {
            return new ValidationResult
            {
                IsError = false,
                Descriptions = Enumerable.Empty<string>()
            };
        }

        public ValidationResult Combine(ValidationResult another)
        {
            // The flag is the OR of both flags, and the messages are a lazy concatenation. E.g.
            // Error("A").Combine(Success()) gives IsError true and messages ["A"].
            return new ValidationResult
            {
                IsError = IsError || another.IsError,
                Descriptions = Descriptions.Concat(another.Descriptions)
            };
        }

        public override string ToString()
        {
            // Multiple messages are joined with newlines after the ERROR prefix.
            return IsError ? $"ERROR: {string.Join("\n", Descriptions)}" : "SUCCESS";
        }
    }
}
