/*
 * A flat row model for the planned payments list, where Mode says whether the row is a payment, a
 * date header or a pay button.
 */
using Kontur.Elba.Mobile.Core.DomainModel;

namespace Kontur.Elba.Mobile.Core.Business.PlannedPayments
{
    public class PlannedPaymentViewData
    {
		public enum ViewMode
		{
			Payment,
			/// <summary>
			/// An alias with the same value as Payment, so both names select the same mode.
			/// </summary>
			PlannedPayment = Payment,
			Date,
			PaymentButton
		}
		public ViewMode Mode { get; set; }
		public bool ShowHeader { get; set; }
		public string Date { get; set; }
		public decimal Sum { get; set; }
		public string ContractorName { get; set; }
		public string Description { get; set; }
		public bool IsSelected { get; set; }
		public PlannedPayment PlannedPayment { get; set; }
		public bool ActualPayment { get; set; }
		public string OperationType { get ; set; }
	    public string PayButtonText { get; set; }
	    public string PayButtonTextShort { get; set; }
    }
}
