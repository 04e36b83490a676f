/*
 * Stores validation rules, each pairing a value accessor, a key and a validator, plus the latest
 * combined result for each validated key. Validating a key first drops that key's old result. It
 * then folds every rule with that key into one result, starting from Success, and stores it.
 * Validate and ValidateAll then raise updateErrorList with the distinct non-empty messages from
 * every stored result. ClearErrors and ManualErrorTrigger raise the same event with given messages
 * and leave the stored results alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Helpers.MemberAccessor;
using Kontur.Elba.Mobile.Core.UI.Validators;

namespace Kontur.Elba.Mobile.Core.ModelBinding.Validation
{
    public class ValidationRules
    {
        private readonly IList<IValidationRule> rules = new List<IValidationRule>();
        private readonly List<ErrorResults> errorsList = new List<ErrorResults>();
        public event Action<List<string>> updateErrorList;

        public void Add<TValue>(Expression<Func<TValue>> expression, IValidator<TValue> validator)
        {
            var memberAccessor = ObjectsMemberAccessor<TValue>.Parse(expression);
            // The key comes from the same expression as the accessor, so the extension
            // Validate(expression) finds this rule.
            CreateValidationRule(memberAccessor, ValidationKey.FromExpression(expression), validator);
        }

        public void Add<TValue>(IValueAccessor<TValue> accessor, ValidationKey key, IValidator<TValue> validator)
        {
            CreateValidationRule(accessor, key, validator);
        }

        public ValidationResult Validate(ValidationKey propertyKey)
        {
            var result = ValidateProperty(propertyKey);

            CallUpdateErrorList();

            return result;
        }

        public ValidationResult ValidateProperty(ValidationKey propertyKey)
        {
            // Uses ValidationKey's value equality. ToList takes a copy so entries can be removed
            // while iterating.
            foreach(var e in errorsList.Where(x => x.key == propertyKey).ToList())
            {
                errorsList.Remove(e);
            }

            // A key with no rules gives Success, which is still stored below.
            var validateProperty = rules
                .Where(x => x.PropertyKey == propertyKey)
                .Aggregate(ValidationResult.Success(), (result, next) => result.Combine(next.Validate()));

            // Successful results are stored as well. HaveAnyErrors therefore checks IsError
            // instead of whether any entries exist.
            errorsList.Add(new ErrorResults(){validationResult = validateProperty, key = propertyKey});

            return validateProperty;
        }

        public ValidationResult ValidateAll()
        {
            // Each rule revalidates its entire key, so a key with several rules is validated once
            // per rule. E.g. a key with two rules failing "X" and "Y" adds X,Y twice to the total;
            // the event list is deduplicated.
            var validationResult = rules.Aggregate(
                ValidationResult.Success(),
                (result, next) =>
                {
                    var propertyResult = ValidateProperty(next.PropertyKey);
                    return result.Combine(propertyResult);
                });

            CallUpdateErrorList();
            return validationResult;
        }

        public void Add(IValueAccessor accessor, ValidationKey key, IValidator validator)
        {
            // Finds the closed IValidator<T> interface to learn T. Single throws if the validator
            // implements none or more than one.
            var type = validator.GetType().GetInterfaces()
                .Single(i => i.GetTypeInfo().IsGenericType && i.GetGenericTypeDefinition() == typeof(IValidator<>))
                .GetGenericArguments()[0];

            // Calls the private generic CreateValidationRule for that T by reflection. The
            // accessor must be an IValueAccessor of the same T, or Invoke throws.
            GetType()
                .GetMethod("CreateValidationRule", BindingFlags.NonPublic | BindingFlags.Instance)
                .MakeGenericMethod(type)
                .Invoke(this, new object[] { accessor, key, validator });
        }

        private void CreateValidationRule<TValue>(IValueAccessor<TValue> accessor, ValidationKey key, IValidator<TValue> validator)
        {
            var validationRule = new ValidationRule<TValue>
            {
                Accessor = accessor,
                PropertyKey = key,
                Validator = validator
            };

            rules.Add(validationRule);
        }

        private void CallUpdateErrorList()
        {
            // With no subscribers, building the message list is skipped.
            if(updateErrorList == null) return;

            var list = new List<string>();
            foreach(var val in errorsList.ToArray())
            {
                // Empty messages are filtered out through the IsEmpty helper.
                list.AddRange(val.validationResult.Descriptions.Where(x => !x.IsEmpty()).ToArray());
            }
            updateErrorList?.Invoke(list.Distinct().ToList());
        }

        public bool HaveAnyErrors
        {
            // Reflects stored results only. Manual triggers and ClearErrors do not change it.
            get{ return errorsList.Any(x => x.validationResult.IsError);}
        }

        public void ClearErrors()
        {
            // Clears only the displayed list. Stored results remain, so HaveAnyErrors can still be
            // true.
            ManualErrorTrigger(new List<string>(0));
        }

        public void ManualErrorTrigger(string error)
        {
            ManualErrorTrigger(new List<string>{error});
        }

        public void ManualErrorTrigger(List<string> errors)
        {
            updateErrorList?.Invoke(errors.Distinct().ToList());
        }

        private class ErrorResults
        {
            public ValidationResult validationResult;
            public ValidationKey key;
        }

        private class ValidationRule<TValue> : IValidationRule
        {
            public IValueAccessor<TValue> Accessor;
            public IValidator<TValue> Validator;

            public ValidationKey PropertyKey { get; set; }

            public ValidationResult Validate()
            {
                var value = Accessor.Get();
                return Validator.Validate(value);
            }
        }

        private interface IValidationRule
        {
            ValidationKey PropertyKey { get; }

            ValidationResult Validate();
        }
    }
}
