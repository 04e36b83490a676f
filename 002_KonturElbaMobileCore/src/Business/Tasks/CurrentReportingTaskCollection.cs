/*
 * Holds reporting tasks split into three sets: actual, expired and future.
 */
using System.Collections.Generic;
using Kontur.Elba.Mobile.Core.DomainModel;

namespace Kontur.Elba.Mobile.Core.Business.Tasks
{
	public class CurrentReportingTaskCollection
	{
		public IEnumerable<ReportingTask> ActualTasks { get; set; }
		public IEnumerable<ReportingTask> ExpiredTasks { get; set; }
		public IEnumerable<ReportingTask> FutureTasks { get; set; }
	}
}
