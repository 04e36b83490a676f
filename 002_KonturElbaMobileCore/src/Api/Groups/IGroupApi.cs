/*
 * Saves a group mapping and creates contractor groups on the server, asynchronously.
 */
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.DomainModel.Groups;

namespace Kontur.Elba.Mobile.Core.Api.Groups
{
    public interface IGroupApi
    {
        Task SaveGroupMapping(GroupMapping groupMapping);
        Task CreateContractorGroup(Group group);
    }
}
