/*
 * Registers, with the binding provider, how each Android input control maps to a model value. Each
 * mapping pairs a control type and a value type with the property expression the provider gets,
 * plus a subscriber that hooks the control's change event to the provider's action. The action
 * takes no arguments, so after it fires the new value has to be read back through the property.
 * The order of registration carries no state between the calls.
 */
using Android.Text;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.Core.ModelBinding;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Mobile.Core.Helpers;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Support.V7.Widget;
using Android.Hardware.Fingerprints;

namespace Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding
{
    public class AndroidPlatformPlatformBinding : IPlatformBinding
    {
        public void Define(IBindingProvider bindingProvider)
        {
            // The native TextChanged event fires on every edit and has a sender/args signature, so
            // it is wrapped in a lambda that drops both and calls the parameterless action.
            bindingProvider
                .DefineMapping<EditText, string>(c => c.Text, (control, action) =>
                {
                    control.TextChanged += (sender, args) => action.Invoke();
                });

            bindingProvider
                .DefineMapping<SpecialEditText, string>(c => c.Text, (control, action) =>
                {
                    control.TextChanged += (sender, args) => action.Invoke();
                });

            bindingProvider
                .DefineMapping<LabeledEditText, string>(c => c.Text, (control, action) =>
                {
                    // This control exposes a plain Action event, so the provider's action is added
                    // to it directly without a wrapper.
                    control.OnTextChanged += action;
                });

            bindingProvider
                .DefineMapping<LabeledNumberEditText, string>(c => c.Text, (control, action) =>
                {
                    control.OnTextChanged += action;
                });
            
            // The same control type is mapped a second time, to its decimal sum. The value type
            // (decimal? here, string above) is what tells the two mappings apart.
            bindingProvider
                .DefineMapping<LabeledNumberEditText, decimal?>(c => c.Sum, (control, action) =>
                {
                    control.SumChanged += action;
                });

            bindingProvider
                .DefineMapping<BankAccountNumberEditText, string>(c => c.Number, (control, action) =>
                {
                    control.OnTextChanged += action;
                });
            
            bindingProvider
                .DefineMapping<LabeledDecimalEditText, decimal?>(c => c.Sum, (control, action) =>
                {
                    control.SumChanged += action;
                });
            
            bindingProvider
                .DefineMapping<DecimalEditText, decimal?>(c => c.Sum, (control, action) =>
                {
                    control.SumChanged += action;
                });

            // The selected value is typed as object, so a model bound to it receives whatever item
            // object the spinner holds.
            bindingProvider
                .DefineMapping<XSpinner, object>(c => c.SelectedValue, (control, action) =>
                {
                    control.OnItemChangedAction += action;
                });

            bindingProvider
                .DefineMapping<LabeledSpinner, object>(c => c.SelectedValue, (control, action) =>
                {
                    control.OnItemChangedAction += action;
                });

            // The CheckedChange arguments already carry the new state, but they are dropped here;
            // the bound value is read back from Checked.
            bindingProvider
                .DefineMapping<CheckBox, bool>(c => c.Checked, (control, action) =>
                {
                    control.CheckedChange += (_, __) => action.Invoke();
                });
            
            bindingProvider
                .DefineMapping<SwitchCompat, bool>(c => c.Checked, (control, action) =>
                {
                    control.CheckedChange += (_, __) => action.Invoke();
                });
            
            bindingProvider
                .DefineMapping<RadioButton, bool>(c => c.Checked, (control, action) =>
                {
                    control.CheckedChange += (_, __) => action.Invoke();
                });
        }
    }
}
