/*
 * Queued command holding the id of an edited contractor.
 */
namespace Kontur.Elba.Mobile.Core.Synchronization.Commands
{
    using System;

    public class EditContractorCommand : CommandWithId
    {
        public EditContractorCommand(Guid id) : base(id)
        {
        }
    }
}
