/*
 * Sends one long revision counter for each kind of synchronized entity, from contractors through
 * Diadoc statuses. Most counters match an array in MobileGetUpdatesResponse; for example,
 * KdrLineRevision goes with KdrLines and PlannedPaymentRevision with PlannedPayments. Every
 * counter is a plain long, so a counter that is never set is sent as zero.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync
{
	public class MobileGetUpdatesRequest
	{
		public long ContractorRevision { get; set; }

		public long DocumentRevision { get; set; }

		public long DocumentItemRevision { get; set; }

		public long KdrLineRevision { get; set; }

		public long DealRevision { get; set; }

		public long DocumentTemplateRevision { get; set; }

		public long PaymentBillRelationRevision { get; set; }

		public long ContractorBankAccountRevision { get; set; }

		public long BankAccountRevision { get; set; }

		public long GroupRevision { get; set; }

		public long GroupMappingRevision { get; set; }

		public long WarehouseDocumentRecognitionSagaRevision { get; set; }

		public long ChosenOnesRevision { get; set; }

		public long ApplicationOptionsSelectorRevision { get; set; }

		public long PlannedPaymentRevision { get; set; }

		/// <summary>
		/// Unlike the other counters, this one lacks the Revision suffix; it corresponds to
		/// ReconciliationActs in the response.
		/// </summary>
		public long MobileReconciliationAct { get; set; }

		public long ReminderRevision { get; set; }

		public long SentDocumentRevision { get; set; }

		public long LetterRevision { get; set; }

		public long WhatsNewItemStateRevision { get; set; }

		public long DiadocStatusRevision { get; set; }
	}
}
