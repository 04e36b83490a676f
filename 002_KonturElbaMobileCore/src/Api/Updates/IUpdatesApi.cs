/*
 * Gets sync updates for one organization from a request and reports progress through the publisher
 * it is given.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync;

namespace Kontur.Elba.Mobile.Core.Api.Updates
{
    public interface IUpdatesApi
    {
        Task<MobileGetUpdatesResponse> GetUpdates(MobileGetUpdatesRequest request, ProgressPublisher progress, Guid organizationId);
    }
}
