/*
 * Copies the value of a model expression into a control on each scatter. Control changes are never
 * copied back.
 */
using System;
using System.Linq.Expressions;
using Kontur.Elba.Mobile.Core.Helpers.MemberAccessor;

namespace Kontur.Elba.Mobile.Core.ModelBinding.Binding
{
    public class OneWayBinding<TValue> : IBinding
    {
        private readonly IValueAccessor<TValue> controlValueAccessor;
        private readonly Func<TValue> compiledExpression;

        public OneWayBinding(
            IValueAccessor<TValue> controlValueAccessor,
            Expression<Func<TValue>> expression)
        {
            this.controlValueAccessor = controlValueAccessor;
            // Compiled once here, so each scatter only evaluates the delegate.
            compiledExpression = expression.Compile();
        }

        public void TransferValueFromModel()
        {
            var modelValue = compiledExpression();
            var controlNewValue = controlValueAccessor.Get();

            // A null model value is never written, so the control keeps its previous value. Equal
            // values are skipped; e.g. model "5" and control "5" produce no Set.
            if (modelValue != null && !modelValue.Equals(controlNewValue))
                controlValueAccessor.Set(modelValue);
        }

        public void TransferValueFromControl()
        {
        }

        public override string ToString()
        {
            return $"controlValueAccessor:\n{controlValueAccessor}";
        }
    }
}
