/*
 * Queued command holding the id of a payment-bill relation to delete.
 */
namespace Kontur.Elba.Mobile.Core.Synchronization.Commands
{
    using System;

    public class DeletePaymentBillRelationCommand : CommandWithId
    {
        public DeletePaymentBillRelationCommand(Guid id) : base(id) { }
    }
}
