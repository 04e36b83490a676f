/*
 * Creates the list view for a reporting task, passes in the features enabled in AbonentState and
 * colors the view with the fixed Android palette.
 */
using Kontur.Elba.Mobile.AndroidElba.Screens.Documents;
using Kontur.Elba.Mobile.Core.Business.Tasks;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.Storage.ApplicationStorage;

namespace Kontur.Elba.Mobile.AndroidElba.Business.Tasks
{
	public class ReportingTaskListViewFactory : IReportingTaskListViewFactory
	{
		private readonly AbonentState abonentState;

		public ReportingTaskListViewFactory(AbonentState abonentState)
		{
			this.abonentState = abonentState;
		}

		public ReportingTaskListView CreateView(ReportingTask task)
		{
			// Features are read on each call, not captured when the factory is built.
			var view = new ReportingTaskListView(task, abonentState.TurnedOnFeatures);
			view.SetColors(task, AndroidColors.ReportStatusGreen, AndroidColors.Red, AndroidColors.TextColor, AndroidColors.InformationTextColor);
			return view;
		}
	}
}
