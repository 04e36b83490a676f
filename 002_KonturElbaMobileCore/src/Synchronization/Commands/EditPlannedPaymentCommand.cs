/*
 * Queued command holding the id of an edited planned payment.
 */
namespace Kontur.Elba.Mobile.Core.Synchronization.Commands
{
    using System;

    public class EditPlannedPaymentCommand : CommandWithId
    {
        public EditPlannedPaymentCommand(Guid id) : base(id)
        {
        }
    }
}
