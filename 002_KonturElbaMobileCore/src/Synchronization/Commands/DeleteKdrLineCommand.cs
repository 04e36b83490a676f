/*
 * Queued command holding the id of a Kdr line to delete.
 */
namespace Kontur.Elba.Mobile.Core.Synchronization.Commands
{
    using System;

    public class DeleteKdrLineCommand : CommandWithId
    {
        public DeleteKdrLineCommand(Guid id) : base(id) { }
    }
}
