/*
 * Current tasks split into three arrays: expired, actual and future.
 */
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Reporting
{
    public class GetCurrentMobileTasksResult
    {
        public MobileTask[] ExpiredTasks { get; set; }
        public MobileTask[] ActualTasks { get; set; }
        public MobileTask[] FutureTasks { get; set; }
    }
}
