/*
 * Queued command holding the id of a newly created group.
 */
namespace Kontur.Elba.Mobile.Core.Synchronization.Commands
{
    using System;

    public class CreateGroupCommand : CommandWithId
    {
        public CreateGroupCommand(Guid id) : base(id)
        {
        }
    }
}
