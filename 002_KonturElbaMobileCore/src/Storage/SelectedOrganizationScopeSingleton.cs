/*
 * A selected-organization scope whose organization can be switched at run time through
 * ChangeOrganization.
 */
using System;
using Kontur.Elba.Mobile.Core.ApplicationState;

namespace Kontur.Elba.Mobile.Core.Storage
{
    public class SelectedOrganizationScopeSingleton : SelectedOrganizationScope
    {
        public SelectedOrganizationScopeSingleton(IDatabase database) : base(database)
        {
        }

        public void ChangeOrganization(Guid organizationId)
        {
            // Assigned under the lock the base methods use.
            lock (lockObject)
            {
                // Passing Guid.Empty puts the scope back into the state where every call throws.
                OrganizationId = organizationId;
            }
        }

    }
}
