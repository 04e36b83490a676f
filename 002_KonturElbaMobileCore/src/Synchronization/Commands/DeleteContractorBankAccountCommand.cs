/*
 * Queued command holding the id of a contractor bank account to delete.
 */
namespace Kontur.Elba.Mobile.Core.Synchronization.Commands
{
    using System;

    public class DeleteContractorBankAccountCommand : CommandWithId
    {
        public DeleteContractorBankAccountCommand(Guid id) : base(id) { }
    }
}
