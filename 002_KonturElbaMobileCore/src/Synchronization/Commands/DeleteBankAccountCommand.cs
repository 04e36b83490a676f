/*
 * Queued command holding the id of a bank account to delete.
 */
namespace Kontur.Elba.Mobile.Core.Synchronization.Commands
{
    using System;

    public class DeleteBankAccountCommand : CommandWithId
    {
        public DeleteBankAccountCommand(Guid id) : base(id)
        {
        }
    }
}
