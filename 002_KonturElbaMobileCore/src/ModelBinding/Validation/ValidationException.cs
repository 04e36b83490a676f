/*
 * Exception that carries the descriptions of a failed validation result, with duplicates removed
 * and first-seen order kept.
 */
using System;
using System.Linq;

namespace Kontur.Elba.Mobile.Core.ModelBinding.Validation
{
    public class ValidationException : Exception
    {
        public string[] ValidationDescriptions { get; private set; }

        public ValidationException(ValidationResult validationResult)
        {
            ValidationDescriptions = validationResult.Descriptions.Distinct().ToArray();
        }
    }
}
