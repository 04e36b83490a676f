/*
 * Copies a value between a control accessor and a model accessor in either direction. A copy
 * happens only when object.Equals says the two values differ.
 */
using Kontur.Elba.Mobile.Core.Helpers.MemberAccessor;

namespace Kontur.Elba.Mobile.Core.ModelBinding.Binding
{
    public class TwoWayBinding<TValue> : IBinding
    {
        private readonly IValueAccessor<TValue> controlValueAccessor;
        private readonly IValueAccessor<TValue> modelValueAccessor;

        public TwoWayBinding(
            IValueAccessor<TValue> controlValueAccessor,
            IValueAccessor<TValue> modelValueAccessor)
        {
            this.controlValueAccessor = controlValueAccessor;
            this.modelValueAccessor = modelValueAccessor;
        }

        public void TransferValueFromModel()
        {
            var modelValue = modelValueAccessor.Get();
            var controlNewValue = controlValueAccessor.Get();

            // object.Equals handles nulls, so a null model value does clear the control, unlike
            // OneWayBinding.
            if (!object.Equals(modelValue, controlNewValue))
                controlValueAccessor.Set(modelValue);
        }

        public void TransferValueFromControl()
        {
            var controlValue = controlValueAccessor.Get();

            // This skips the model write when the control only echoes a value that Scatter just
            // put there. Model setters therefore do not run for unchanged values.
            if (!object.Equals(modelValueAccessor.Get(), controlValue))
                modelValueAccessor.Set(controlValue);
        }

        public override string ToString()
        {
            return $"controlValueAccessor:\n{controlValueAccessor}\nmodelValueAccessor\n{modelValueAccessor}";
        }
    }
}
