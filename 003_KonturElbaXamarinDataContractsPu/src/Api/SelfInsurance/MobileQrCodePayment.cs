/*
 * Holds a payment sum and purpose together with the text to encode into a QR code.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance
{
	public class MobileQrCodePayment
	{
		public decimal Sum { get; set; }

		public string Purpose { get; set; }

		public string StringForQrCode { get; set; }
	}
}
