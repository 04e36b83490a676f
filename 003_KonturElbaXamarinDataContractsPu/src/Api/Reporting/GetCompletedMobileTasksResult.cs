/*
 * A batch of completed tasks plus a flag telling whether more tasks are available.
 */
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Reporting
{
    public class GetCompletedMobileTasksResult
    {
        public MobileTask[] Tasks { get; set; }
        public bool HasMoreTasks { get; set; }
    }
}
