/*
 * Holds one minimal MobileApiVersion for each synchronized area: documents, KdrLines, contractors,
 * contractor bank accounts, bank accounts, chat and planned payments. It arrives in the sync
 * response as ApiRestrictions.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync
{
	public class MobileApiVersionRestrictions
	{
		public MobileApiVersion MinimalDocumentsApiVersion { get; set; }

		public MobileApiVersion MinimalKdrLinesApiVersion { get; set; }

		public MobileApiVersion MinimalContractorsApiVersion { get; set; }

		public MobileApiVersion MinimalContractorBankAccountsApiVersion { get; set; }

		public MobileApiVersion MinimalBankAccountsApiVersion { get; set; }

		public MobileApiVersion MinimalChatApiVersion { get; set; }

		public MobileApiVersion MinimalPlannedPaymentApiVersion { get; set; }
	}
}
