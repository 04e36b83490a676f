/*
 * Holds a batch of completed reporting tasks and whether the server has more.
 */
using System.Collections.Generic;
using Kontur.Elba.Mobile.Core.DomainModel;

namespace Kontur.Elba.Mobile.Core.Business.Tasks
{
	public class CompletedReportingTaskCollection
	{
		public IEnumerable<ReportingTask> Tasks { get; set; }
		public bool HasMoreTasksOnServer { get; set; }
	}
}
