/*
 * Reads reporting tasks from the server: completed ones a page at a time through skip and take,
 * current ones with or without future tasks, and at most limit current ones. Each call takes an
 * optional cancellation token that defaults to null.
 */
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Reporting;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting;

namespace Kontur.Elba.Mobile.Core.Api.Reports
{
    public interface ITasksApi
    {
        Task<GetCompletedMobileTasksResult> GetCompletedMobileTasks(int skip, int take, CancellationToken? cancellationToken = null);
        Task<GetCurrentMobileTasksResult> GetCurrentMobileTasks(bool includeFutureTasks, CancellationToken? cancellationToken = null);
        Task<MobileTask[]> GetTopCurrentMobileTasks(int limit, CancellationToken? cancellationToken = null);
    }
}
