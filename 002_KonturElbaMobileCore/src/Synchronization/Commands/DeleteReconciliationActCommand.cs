/*
 * Queued command holding the id of a reconciliation act to delete.
 */
namespace Kontur.Elba.Mobile.Core.Synchronization.Commands
{
    using System;

    public class DeleteReconciliationActCommand : CommandWithId
    {
        public DeleteReconciliationActCommand(Guid id) : base(id)
        {
            Id = id;
        }
    }
}
