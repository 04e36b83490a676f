/*
 * Publishes a KdrLine domain object, or deletes one by its id within an organization.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.DomainModel;

namespace Kontur.Elba.Mobile.Core.Api.KdrLines
{
    public interface IKdrLineApi
    {
        Task PublishKdrLine(KdrLine kdrLine);
        Task DeleteKdrLine(Guid kdrLineId, Guid organizationId);
    }
}
