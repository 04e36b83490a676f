/*
 * Reads the user's report tasks from the MobileTasks endpoints. It fetches a skip/take page of
 * completed tasks, the current tasks with an option to include future ones, or the first current
 * tasks up to a limit. Every call is a GET that can be cancelled through an optional token, and a
 * null token is passed on to ExecuteAsync as is.
 */
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Reporting;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting;

namespace Kontur.Elba.Mobile.Core.Api.Reports
{
    public class TasksApi : ITasksApi
    {
        private readonly IElbaEndpoint elba;

        public TasksApi(IElbaEndpoint elba)
        {
            this.elba = elba;
        }

        public async Task<GetCompletedMobileTasksResult> GetCompletedMobileTasks(int skip, int take, CancellationToken? cancellationToken = null)
        {
            // skip and take go out as plain integer strings; for example, skip 20 and take 10
            // become the query values "20" and "10".
            return await elba.Get("MobileTasks/GetCompletedMobileTasks")
                .WithQuery("skip", skip.ToString())
                .WithQuery("take", take.ToString())
                .ExecuteAsync<GetCompletedMobileTasksResult>(cancellationToken)
                .ConfigureAwait(false);
        }

        public async Task<GetCurrentMobileTasksResult> GetCurrentMobileTasks(bool includeFutureTasks, CancellationToken? cancellationToken = null)
        {
            // bool.ToString() sends "True" or "False" with a capital first letter.
            return await elba
                .Get("MobileTasks/GetCurrentMobileTasks")
                .WithQuery("includeFutureTasks", includeFutureTasks.ToString())
                .ExecuteAsync<GetCurrentMobileTasksResult>(cancellationToken)
                .ConfigureAwait(false);
        }

        public async Task<MobileTask[]> GetTopCurrentMobileTasks(int limit, CancellationToken? cancellationToken = null)
        {
            // limit is sent as an integer string, and the result is a bare MobileTask array rather
            // than a wrapping result type.
            return await elba
                .Get("MobileTasks/GetTopCurrentMobileTasks")
                .WithQuery("limit", limit.ToString())
                .ExecuteAsync<MobileTask[]>(cancellationToken)
                .ConfigureAwait(false);
        }
    }
}
