/*
 * Connects controls to model properties for showing validation. Each binding pairs the validatable
 * objects found along a control's member path with the validation key of a model property. A
 * binding is stored only when that path yields at least one validatable. The binding provider's
 * hooks then clear the binding's display when the control changes and validate it on the control's
 * validate event. ValidateAll and SetAllAsError first reset every stored binding to success and
 * then mark only the bindings whose rules report an error. ClearUIValidation only resets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Helpers.MemberAccessor;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;

namespace Kontur.Elba.Mobile.Core.ModelBinding.Validation
{
    public class ModelValidatorBinder
    {
        /// <summary>
        /// One control-to-property pair. It holds the validatables to paint and the key used to
        /// look up the property's rules.
        /// </summary>
        public class ValidateBinding
        {
            public string ModelPropertyName;

            /// <summary>
            /// This is false until ClearValidation runs from the control's change hook. Until then,
            /// validate events for this binding are ignored, so an untouched field shows no error.
            /// </summary>
            public bool ChangedByUser { get; set; }
            public IEnumerable<IValidatable> Validatables { get; set; }
            public ValidationKey PropertyKey { get; set; }

            public void ClearValidation()
            {
                UIValidate(ValidationResult.Success());
                ChangedByUser = true;
            }

            public void UIValidate(ValidationResult result)
            {
                foreach (var validatable in Validatables)
                    validatable.SetValidationResult(result);
            }
        }

        readonly ValidationRules validationRules;
        readonly IBindingProvider bindingProvider;

        readonly List<ValidateBinding> bindings = new List<ValidateBinding>();

        public ModelValidatorBinder(ValidationRules validationRules, IBindingProvider bindingProvider)
        {
            this.validationRules = validationRules;
            this.bindingProvider = bindingProvider;
        }

        /// <summary>
        /// Both expressions must end in a member of the same type. The control path supplies the
        /// instance and property whose events are hooked, and the model path supplies the
        /// validation key. Either hook may be null, in which case that event is simply not
        /// subscribed.
        /// </summary>
        public void CreateAddStoreBinding<TResult>(Expression<Func<TResult>> controlPath, Expression<Func<TResult>> modelPath)
        {
            var controlMemberAccessor = ObjectsMemberAccessor<TResult>.Parse(controlPath);
            var modelMemberAccessor = ObjectsMemberAccessor<TResult>.Parse(modelPath);

            var subscribeAction = bindingProvider.GetSubscribeAction(
                controlMemberAccessor.InstanceType,
                controlMemberAccessor.PropertyName);

            var validationSubscribeAction = bindingProvider.GetOnValidateEventAction(
                controlMemberAccessor.InstanceType,
                controlMemberAccessor.PropertyName);

            var validatables = GetValidatables(controlPath).ToArray();

            // A control path with nothing validatable on it is dropped before any subscription, so
            // its events never reach Validate.
            if (validatables.IsEmpty()) return;

            var binding = new ValidateBinding
            {
                PropertyKey = ValidationKey.FromExpression(modelPath),
                ModelPropertyName = modelMemberAccessor.PropertyName,
                Validatables = validatables,
            };
            bindings.Add(binding);

            if (validationSubscribeAction != null)
                validationSubscribeAction(controlMemberAccessor.Instance, () => Validate(binding));

            if (subscribeAction != null)
                subscribeAction(controlMemberAccessor.Instance, () => binding.ClearValidation());
        }

        public void ValidateAll()
        {
            foreach (var binding in bindings)
                binding.UIValidate(ValidationResult.Success());

            foreach (var binding in bindings)
            {
                // Uses Validate, while SetAllAsError uses ValidateProperty. Apart from that, the
                // two methods follow the same clear-then-mark order.
                var validationResult = validationRules.Validate(binding.PropertyKey);

                if (validationResult.IsError)
                    binding.UIValidate(validationResult);
            }
        }

        public void ClearUIValidation()
        {
            foreach (var binding in bindings)
                binding.UIValidate(ValidationResult.Success());
        }

        public void SetAllAsError()
        {
            foreach (var binding in bindings)
                binding.UIValidate(ValidationResult.Success());

            foreach (var binding in bindings)
            {
                var validationResult = validationRules.ValidateProperty(binding.PropertyKey);

                if (validationResult.IsError)
                    binding.UIValidate(validationResult);
            }
        }

        /// <summary>
        /// Called from the control's validate event. After the first user change, every result is
        /// painted, including success, so a corrected field clears its own error.
        /// </summary>
        void Validate(ValidateBinding binding)
        {
            if (!binding.ChangedByUser)
                return;

            var validationResult = validationRules.Validate(binding.PropertyKey);

            binding.UIValidate(validationResult);
        }

        /// <summary>
        /// Walks the captured expression from its root constant outward and yields every object on
        /// the path that implements IValidatable. For a path such as view.nameField.Text, where
        /// view is captured, it yields view, then nameField, then Text, for each of them that is
        /// validatable.
        /// </summary>
        static IEnumerable<IValidatable> GetValidatables<TResult>(Expression<Func<TResult>> expression)
        {
            // Reverse puts the members in the order they are applied, starting from the root
            // constant's value.
            var members = expression.Members<ConstantExpression>()
                .Reverse();

            var constantExpression = expression.Root<ConstantExpression>();

            var current = constantExpression.Value;

            foreach (var member in members)
            {
                var field = member.Member as FieldInfo;
                var property = member.Member as PropertyInfo;

                // A member that is neither a field nor a property leaves current unchanged, so the
                // next member is read from the same object.
                if (field != null)
                    current = field.GetValue(current);
                else if (property != null)
                    current = property.GetValue(current, null);

                var validatable = current as IValidatable;
                if (validatable != null)
                    yield return validatable;
            }
        }
    }
}
