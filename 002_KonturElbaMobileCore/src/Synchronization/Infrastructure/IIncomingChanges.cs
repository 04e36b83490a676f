using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api.Updates;

namespace Kontur.Elba.Mobile.Core.Synchronization.Infrastructure
{
    public interface IIncomingChanges
    {
        /// <summary>
        /// Downloads the organization's updates from the server and stores them.
        /// </summary>
        Task Download(Guid organizationId, ProgressPublisher progressPublisher = null);
    }
}
