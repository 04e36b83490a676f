/*
 * Sends contractor group changes to the server as JSON POST requests, each scoped to the
 * organization id taken from the domain object. The methods return the HTTP task without awaiting
 * it, so failures surface to whoever awaits the result.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Group;

namespace Kontur.Elba.Mobile.Core.Api.Groups
{
    public class GroupApi : IGroupApi
    {
        private readonly IElbaEndpoint elba;

        public GroupApi(IElbaEndpoint elba)
        {
            this.elba = elba;
        }

        /// <summary>
        /// Converts the local group to its mobile contract form before sending, and sends the
        /// group's own OrganizationId as the scope.
        /// </summary>
        public Task CreateContractorGroup(DomainModel.Groups.Group group)
        {
            return HttpHelpers.PostTo(elba, "MobileEditGroup/CreateContractorGroup")
                              .WithOrganizationId(group.OrganizationId)
                              .WithJsonBody(Converter.ToMobile(group))
                              .ExecuteAsync();
        }

        /// <summary>
        /// Builds the request by hand from the mapping's entity and group ids. Any other fields on
        /// the mapping are not sent.
        /// </summary>
        public Task SaveGroupMapping(DomainModel.Groups.GroupMapping groupMapping)
        {
            return HttpHelpers.PostTo(elba, "MobileEditGroup/SaveGroupMapping")
                              .WithOrganizationId(groupMapping.OrganizationId)
                              .WithJsonBody(new SaveGroupMappingRequest
                              {
                                  EntityId = groupMapping.EntityId,
                                  GroupId = groupMapping.GroupId,
                              })
                              .ExecuteAsync();
        }
    }
}
