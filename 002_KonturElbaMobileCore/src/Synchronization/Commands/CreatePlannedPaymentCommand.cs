/*
 * Queued command holding the id of a newly created planned payment.
 */
namespace Kontur.Elba.Mobile.Core.Synchronization.Commands
{
    using System;

    public class CreatePlannedPaymentCommand : CommandWithId
    {
        public CreatePlannedPaymentCommand(Guid id) : base(id)
        {
        }
    }
}
