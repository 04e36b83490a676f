/*
 * Wraps a PaymentTaxScheme enum value as a combobox item: the value is exposed as Key, and Caption
 * is a title that PaymentsTaxSchemeHelpers looks up from the base class's Type.
 */
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Xamarin.DataContracts.CrossplatformEnums;

namespace Kontur.Elba.Mobile.Core.Business.Modals.Combobox
{
	public class BankPaymentsTaxSchemeItemForCombobox : EnumItemForCombobox<PaymentTaxScheme>
	{
		public BankPaymentsTaxSchemeItemForCombobox(PaymentTaxScheme value) : base(value)
		{
			this.Key = value;
			this.Caption = PaymentsTaxSchemeHelpers.GetTitle(this.Type);
		}

		public string Caption { get; }

		public PaymentTaxScheme Key { get; }
	}
}
