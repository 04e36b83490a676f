using Kontur.Elba.Mobile.Core.DomainModel;

namespace Kontur.Elba.Mobile.Core.Business.Tasks
{
    /// <summary>
    /// Builds the list row shown for a reporting task.
    /// </summary>
    public interface IReportingTaskListViewFactory
    {
        ReportingTaskListView CreateView(ReportingTask task);
    }
}
