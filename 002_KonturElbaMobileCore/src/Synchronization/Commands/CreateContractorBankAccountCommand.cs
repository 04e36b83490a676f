/*
 * Queued command holding the id of a newly created contractor bank account.
 */
namespace Kontur.Elba.Mobile.Core.Synchronization.Commands
{
    using System;

    public class CreateContractorBankAccountCommand : CommandWithId
    {
        public CreateContractorBankAccountCommand(Guid id) : base(id)
        {
        }
    }
}
