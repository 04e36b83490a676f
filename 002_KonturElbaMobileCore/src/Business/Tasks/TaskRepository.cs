/*
 * Fetches reporting tasks from the tasks API and maps each remote item to its local form through
 * ToLocal. It serves three views: the top current tasks, all current tasks, and a page of
 * completed ones. Only the full current-task fetch touches the badge counter repository, where it
 * sets the reports badge to zero.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using Kontur.Elba.Mobile.Core.Api.Reports;
using Kontur.Elba.Mobile.Core.BadgeNotifications;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Reporting;

namespace Kontur.Elba.Mobile.Core.Business.Tasks
{
    public class TaskRepository
    {
        public TaskRepository(ITasksApi tasksApi, IBadgeCounterRepository badgeCounterRepository)
        {
            this.tasksApi = tasksApi;
            this.badgeCounterRepository = badgeCounterRepository;
        }

        /// <summary>
        /// The API array is mapped item by item and copied into a new array, keeping the server's
        /// order and at most whatever count the server returned for limit.
        /// </summary>
        public async Task<ReportingTask[]> GetTopCurrentMobileTasks(
            int limit,
            CancellationToken? cancellationToken)
        {
            return 
                (await tasksApi.GetTopCurrentMobileTasks(limit, cancellationToken))
                .Select(x => x.ToLocal())
                .ToArray();
        }

        public async Task<CurrentReportingTaskCollection> GetCurrentMobileTasks(
            bool includeFutureTasks,
            CancellationToken? cancellationToken)
        {
            var result = await tasksApi.GetCurrentMobileTasks(includeFutureTasks, cancellationToken);

            // This runs only after the awaited call returns, so a failed or cancelled request
            // leaves the reports badge count untouched.
            this.badgeCounterRepository.Save(BadgeCounterType.ReportsBadgeCounter, 0);

            return this.ToLocalResults(result);
        }

        public async Task<CompletedReportingTaskCollection> GetCompletedMobileTasks(
            int skip,
            int take,
            CancellationToken? cancellationToken)
        {
            var result = await tasksApi.GetCompletedMobileTasks(skip, take, cancellationToken);

            return this.ToLocalResults(result);
        }

        private CurrentReportingTaskCollection ToLocalResults(GetCurrentMobileTasksResult remoteResult)
        {
            // When remoteResult is null, the ?. chain yields null for each group, which is then
            // passed to EmptyIfNull rather than stored directly.
            var localActualTasks = (remoteResult?.ActualTasks.Select(x => x.ToLocal())).EmptyIfNull();
            var localExpiredTasks = (remoteResult?.ExpiredTasks.Select(x => x.ToLocal())).EmptyIfNull();
            var localFutureTasks = (remoteResult?.FutureTasks.Select(x => x.ToLocal())).EmptyIfNull();

            return new CurrentReportingTaskCollection
            {
                ActualTasks = localActualTasks,
                ExpiredTasks = localExpiredTasks,
                FutureTasks = localFutureTasks
            };
        }

        private CompletedReportingTaskCollection ToLocalResults(GetCompletedMobileTasksResult remoteCollection)
        {
            // Unlike the current-task groups, this is not wrapped, so a null remoteCollection
            // leaves Tasks null and HasMoreTasksOnServer false.
            var tasks = remoteCollection?.Tasks.Select(x => x.ToLocal());

            return new CompletedReportingTaskCollection
            {
                Tasks = tasks,
                HasMoreTasksOnServer = remoteCollection?.HasMoreTasks ?? false
            };
        }

        private readonly ITasksApi tasksApi;
        private readonly IBadgeCounterRepository badgeCounterRepository;
    }
}
