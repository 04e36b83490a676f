/*
 * Queued command that carries the whole contractor being deleted, not just its id. This lets the
 * handler restore the contractor locally if the server refuses.
 */
namespace Kontur.Elba.Mobile.Core.Synchronization.Commands
{
    using DomainModel.Contractors;
    using System;

    public class DeleteContractorCommand : ISynchronizationCommand
    {
        public DeleteContractorCommand(Contractor contractor)
        {
            Contractor = contractor;
        }

        public Contractor Contractor { get; }

        public string Key => this.GetType() + "_" + this.Contractor.Id;

        public Guid OrganizationId { get; set; }
    }
}
