/*
 * Adds the task list entry to the init data. The base Task is taken from that entry, so Task and
 * TaskListView.Task refer to the same object.
 */
using Kontur.Elba.Mobile.Core.Business.Tasks;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance;

namespace Kontur.Elba.Mobile.Core.Business.SelfInsurance
{
	public class SelfInsuranceViewModelInitInformationFull : SelfInsuranceViewModelInitInformation
	{
		public ReportingTaskListView TaskListView { get; }

		public SelfInsuranceViewModelInitInformationFull(MobileSelfInsuranceTaskInfo information, ReportingTaskListView taskListView) : base(information, taskListView.Task)
		{
			TaskListView = taskListView;
		}
	}
}
