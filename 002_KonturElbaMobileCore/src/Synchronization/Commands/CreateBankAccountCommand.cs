/*
 * Queued command holding the id of a newly created bank account.
 */
namespace Kontur.Elba.Mobile.Core.Synchronization.Commands
{
    using System;

    public class CreateBankAccountCommand : CommandWithId
    {
        public CreateBankAccountCommand(Guid id) : base(id)
        {
        }
    }
}
