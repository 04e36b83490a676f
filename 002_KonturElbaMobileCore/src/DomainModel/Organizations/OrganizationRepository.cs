/*
 * Reads and saves the Organization record of the current organization and pushes a save-requisites
 * command to the server after each local save.
 */
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.Synchronization.Commands;
using System;
using Kontur.Elba.Mobile.Core.ApplicationState;

namespace Kontur.Elba.Mobile.Core.DomainModel.Organizations
{
    public class OrganizationRepository
    {
        private readonly IDatabase database;
        private readonly IServer server;
        private readonly IOrganizationContext context;

        public OrganizationRepository(IDatabase database, IServer server, IOrganizationContext context)
        {
            this.database = database;
            this.server = server;
            this.context = context;
        }

        public Guid? GetOrganizationId()
        {
            return context.GetOrDefault();
        }

        public Organization Get()
        {
            var organizationId = GetOrganizationId();
            // Null when no organization is current or when no row exists for its id.
            return organizationId != null ? database.GetByIdOrDefault<Organization>(organizationId.Value) : null;
        }

        public void Save(Organization organization)
        {
            // The record is stored locally first; the pushed command carries only the id.
            database.Save(organization);
            server.Push(new SaveRequisitesCommand(organization.Id));
        }
    }
}
