/*
 * Keeps contractor groups and contractor-to-group links in the organization scope and pushes a
 * matching command to the server after each local save. MapContractorToGroup keeps at most one
 * contractor mapping per contractor. It reuses a single existing mapping, replaces several with
 * one new mapping, and creates one when none exists.
 */
using System;
using System.Linq;
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
using Kontur.Elba.Mobile.Core.DomainModel.Groups;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.Synchronization.Commands;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;

namespace Kontur.Elba.Mobile.Core.Business.Groups
{
    public class GroupRepository
    {
        private readonly OrganizationScope organizationScope;
        private readonly IServer server;

        public GroupRepository(
            OrganizationScope organizationScope,
            IServer server
        )
        {
            this.organizationScope = organizationScope;
            this.server = server;
        }

        public Group CreateContractorGroup(string name)
        {
            var group = new Group
            {
                Created = DateTimeHelpers.Now,
                Name = name,
                Type = MobileGroupType.Contractor,
            };
            organizationScope.Save(group);
            // The command carries only the group id, read after the save.
            server.Push(new CreateGroupCommand(group.Id));
            return group;
        }

        /// <summary>
        /// A null groupId is stored as is, so the contractor keeps a mapping with no group instead
        /// of losing it.
        /// </summary>
        public void MapContractorToGroup(Contractor contractor, Guid? groupId = null)
        {
            var groupMappings = organizationScope.Select<GroupMapping>()
                .Where(x => x.EntityId == contractor.Id && x.Type == MobileGroupType.Contractor)
                .ToArray();
            GroupMapping groupMapping;

            // With duplicates, every mapping is deleted and the array is emptied, so the code
            // falls into the create branch. For example, two mappings end as one new mapping.
            if (groupMappings.Length > 1)
            {
                foreach (var groupMapping1 in groupMappings)
                    organizationScope.Delete(groupMapping1);
                groupMappings = new GroupMapping[0];
            }
            // A single existing mapping is updated in place, which keeps its identity.
            if (groupMappings.Length == 1)
            {
                groupMapping = groupMappings.First();
                groupMapping.GroupId = groupId;
            }
            else
            {
                groupMapping = new GroupMapping
                {
                    Type = MobileGroupType.Contractor,
                    EntityId = contractor.Id,
                    GroupId = groupId,
                };
            }
            organizationScope.Save(groupMapping);
            // The command carries only the contractor id, so it is sent whether the mapping was
            // reused or newly created.
            server.Push(new MapContractorGroupCommand(contractor.Id));
        }
    }
}
