/*
 * Convenience wrappers over ValidationRules. They register a lambda as a validator, validate a
 * property by expression, throw when full validation fails, and rerun validation once errors have
 * been recorded.
 */
using System;
using System.Linq.Expressions;
using Kontur.Elba.Mobile.Core.UI.Validators;

namespace Kontur.Elba.Mobile.Core.ModelBinding.Validation
{
    public static class ValidationRulesExtensions
    {
        public static ValidationRules Add<TValue>(
            this ValidationRules rules,
            Expression<Func<TValue>> expression,
            Func<TValue, ValidationResult> validation)
        {
            rules.Add(expression, new DelegateValidator<TValue>(validation));
            // Returning the rules lets several Add calls be chained.
            return rules;
        }

        public static ValidationResult Validate<TValue>(
            this ValidationRules rules,
            Expression<Func<TValue>> expression)
        {
            // The key is built exactly as Add builds it, so rules added by expression are found.
            return rules.Validate(ValidationKey.FromExpression(expression));
        }

        public static void AssertValidation(this ValidationRules rules)
        {
            var validationResult = rules.ValidateAll();
            if (validationResult.IsError)
                throw new ValidationException(validationResult);
        }

        public static void RevalidateIfValidated(this ValidationRules rules)
        {
            // A null rules object is allowed. Validation reruns only when a stored result is an
            // error, so fields that were never validated stay quiet.
            if (rules != null && rules.HaveAnyErrors)
                rules.ValidateAll();
        }

        private class DelegateValidator<TValue> : IValidator<TValue>
        {
            private readonly Func<TValue, ValidationResult> validation;

            public DelegateValidator(Func<TValue, ValidationResult> validation)
            {
                this.validation = validation;
            }

            public ValidationResult Validate(TValue value) => validation.Invoke(value);
        }
    }
}
