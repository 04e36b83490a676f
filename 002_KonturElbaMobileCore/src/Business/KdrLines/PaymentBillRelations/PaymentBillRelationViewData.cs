/*
 * Holds one row of the payment–bill linking screen, pairing a payment with a document, together
 * with the linked amounts the view model edits.
 */
namespace Kontur.Elba.Mobile.Core.Business.KdrLines.PaymentBillRelations
{
    using System;

    using DomainModel;

    public class PaymentBillRelationViewData
    {
        public Guid Id { get; set; }

        public KdrLine KdrLine { get; set; }

        public Business.Documents.DocumentViewData DocumentViewData { get; set; }

        public string DocumentName { get; set; }

        public string DateOfDocument { get; set; }

        public decimal? ConnectedSumToCurrentDoc { get; set; }

        public decimal AllConnectedMoney { get; set; }

        public decimal? AllAmountMoney { get; set; }

        public bool HasRelationWithCurrentDoc { get; set; }

        /// <summary>
        /// Original totals, used to rebuild the current ones after the user edits a row.
        /// </summary>
        public decimal? OldValueAllConnectedMoney { get; set; }

        public decimal? OldValueConnectedSumToCurrentDoc { get; set; }
    }
}
