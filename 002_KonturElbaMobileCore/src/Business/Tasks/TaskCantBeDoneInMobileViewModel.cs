/*
 * Backs the screen shown for a reporting task that cannot be completed in the app, offering to
 * open it in the web and a like toggle. Init stores the list item, records a view event and picks
 * the web button text from the organization's selected certificate type; GoToWeb and ThumbUpClick
 * read the stored item, so Init must run first. Each user action sends an analytics event named by
 * the action, with the task caption attached.
 */
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;

namespace Kontur.Elba.Mobile.Core.Business.Tasks
{
	public class TaskCantBeDoneInMobileViewModel : ElbaViewModel, IInitableModel<ReportingTaskListView>
	{
		private readonly IOrganizationContext organizationContext;
		private readonly IDatabase database;
		private readonly TaskNavigator taskNavigator;
		private readonly AnalyticsSender analyticsSender;
		private ReportingTaskListView ReportingTaskListViewData;

		public string GoToWebButtonText { get; set; }
		public bool ThumbUpSetted { get; set; }
		public string Text = "Эльба пока не умеет выполнять задачу в приложении";

		public TaskCantBeDoneInMobileViewModel(
			IOrganizationContext organizationContext,
			IDatabase database,
			TaskNavigator taskNavigator,
			AnalyticsSender analyticsSender)
		{
			this.organizationContext = organizationContext;
			this.database = database;
			this.taskNavigator = taskNavigator;
			this.analyticsSender = analyticsSender;
		}

		public void Init(ReportingTaskListView inputData)
		{
			ReportingTaskListViewData = inputData;
			analyticsSender.Send("ОтчётностьПосмотрел", ReportingTaskListViewData.Caption);

			// The organization id comes from Require on the current organization context, and the
			// button wording switches only for the Russian certificate type.
			var organization = database.GetByIdOrDefault<Organization>(organizationContext.Require());
			GoToWebButtonText = (organization.SelectedCertificateType == MobileCertificateType.Russian)
				? "Посмотреть или отправить в вебе"
				: "Посмотреть в вебе";
		}

		public IActionResult GoToWeb()
		{
			analyticsSender.Send("ОтчётностьОткрылВВебе", ReportingTaskListViewData.Caption);
			return taskNavigator.GoToWebTask(ReportingTaskListViewData.Task, true);
		}

		public IActionResult ThumbUpClick()
		{
			// Each click flips the flag, so clicks alternate like and unlike events; only the like
			// shows a thank-you alert, the unlike returns no action.
			ThumbUpSetted = !ThumbUpSetted;
			analyticsSender.Send(ThumbUpSetted ? "ОтчётностьПалецВверхЗаЗадачу" : "ОтчётностьПалецВнизЗаЗадачу", ReportingTaskListViewData.Caption);
			return ThumbUpSetted
				? (IActionResult)new AlertActionResult("Спасибо! Задачи с самым большим количеством лайков пойдут в работу быстрее")
				: new NoActionResult();
		}
	}
}
