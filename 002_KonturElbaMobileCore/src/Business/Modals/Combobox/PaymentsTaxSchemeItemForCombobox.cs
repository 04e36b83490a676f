/*
 * Wraps a PaymentTaxScheme as a combobox choice, with the scheme as Key and a title from
 * PaymentsTaxSchemeHelpers computed once when the item is built.
 */
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Xamarin.DataContracts.CrossplatformEnums;

namespace Kontur.Elba.Mobile.Core.Business.Modals.Combobox
{
    public class PaymentsTaxSchemeItemForCombobox : EnumItemForCombobox<PaymentTaxScheme>
    {
        public string Caption { get; }
        public PaymentTaxScheme Key { get; }

        public PaymentsTaxSchemeItemForCombobox(PaymentTaxScheme value) : base(value)
        {
            Key = value;
            Caption = PaymentsTaxSchemeHelpers.GetTitle(Type);
        }
    }
}
