/*
 * Queued command holding the id of a newly created contractor.
 */
namespace Kontur.Elba.Mobile.Core.Synchronization.Commands
{
    using System;

    public class CreateContractorCommand : CommandWithId
    {
        public CreateContractorCommand(Guid id) : base(id)
        {
        }
    }
}
