/*
 * Builds the display fields of one reporting task row: a caption with its period, a status line, a
 * URL and the action button state taken from TaskHelpers. Colours are not known at construction;
 * SetColors must be called with platform colour objects before CaptionColor or StatusColor are
 * read, otherwise both remain null.
 */
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting;

namespace Kontur.Elba.Mobile.Core.Business.Tasks
{
	public class ReportingTaskListView
	{
		public ReportingTask Task { get; }
		public string Status { get; }
		public string Caption { get; }
		public string Url { get; }

		public object CaptionColor { get; private set; }
		public object StatusColor { get; private set; }

		public bool IsLast { get; set; }

		public bool ShowButton { get; }
		public string ButtonTitle { get; }

		public ReportingTaskListView(ReportingTask task, MobileToggledFeature[] turnedOnFeatures)
		{
			Task = task;
			var isReportingPeriodExists =  task.ReportingPeriod.IsFilled();
			// With no period this becomes Caption plus a trailing space, which Trim removes, so
			// "X" stays "X"; with a period it reads "X за <period>" with non-breaking spaces set
			// in the period part.
			Caption = (task.Caption + " " + StringHelpers.SetNonBreakSpaces(isReportingPeriodExists ? "за " + task.ReportingPeriod : "")).Trim();
			// A filled report status description wins; otherwise the text is the delivering period
			// formatted from the task.
			Status = task.ReportStatusDescription.IsFilled() ? task.ReportStatusDescription : DomainModel.TaskHelpers.FormatDeliveringPeriod(task);
			Url = task.Url;
			var buttonView = DomainModel.TaskHelpers.GetTaskButtonView(task, turnedOnFeatures);
			ShowButton = buttonView.ShowButton;
			ButtonTitle = buttonView.ButtonTitle;
		}

		public void SetColors(ReportingTask task, object green, object red, object black, object disabled)
		{
			CaptionColor = task.Future ? disabled : black;
			StatusColor = CalculateStatusColor(task, green, red, black, disabled);
		}

		private static object CalculateStatusColor(ReportingTask task, object green, object red, object black, object disabled)
		{
			// A known report status decides the colour before Future or Expired are looked at, so
			// an expired task with an Accepted status is still green.
			if (task.ReportStatus != null)
			{
				switch (task.ReportStatus)
				{
					case MobileSentReportStatus.Sent:
					case MobileSentReportStatus.Success:
					case MobileSentReportStatus.Processing:
					case MobileSentReportStatus.Transmitted:
					case MobileSentReportStatus.Accepted:
					case MobileSentReportStatus.Approved:
						return green;
					case MobileSentReportStatus.Rejected:
					case MobileSentReportStatus.ReportingError:
					case MobileSentReportStatus.UnknownError:
						return red;
					default:
						return black;
				}
			}
			// Without a report status, Future is checked before Expired, so a task flagged as both
			// shows the disabled colour.
			if (task.Future)
				return disabled;
			if (task.Expired)
				return red;
			return black;
		}
	}
}
