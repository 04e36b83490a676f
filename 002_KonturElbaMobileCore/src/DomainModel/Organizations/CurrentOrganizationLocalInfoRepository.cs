/*
 * Binds organization-local info to the current organization: GetLocalInfo passes the id from
 * context.Require() to OrganizationLocalInfoRepository, and Save forwards the record as it is.
 */
using Kontur.Elba.Mobile.Core.ApplicationState;

namespace Kontur.Elba.Mobile.Core.DomainModel.Organizations
{
    public class CurrentOrganizationLocalInfoRepository
    {
        private readonly OrganizationLocalInfoRepository organizationLocalInfoRepository;
        private readonly IOrganizationContext context;

        public CurrentOrganizationLocalInfoRepository(OrganizationLocalInfoRepository organizationLocalInfoRepository, IOrganizationContext context)
        {
            this.organizationLocalInfoRepository = organizationLocalInfoRepository;
            this.context = context;
        }

        public OrganizationLocalInfo GetLocalInfo()
        {
            return organizationLocalInfoRepository.GetLocalInfo(context.Require());
        }

        public void Save(OrganizationLocalInfo info)
        {
            // The record is saved under whatever Id it already carries; it is not re-keyed to the
            // current organization.
            organizationLocalInfoRepository.Save(info);
        }
    }
}
