/*
 * Observable list of task list items tagged with the group type they were built for, filled once
 * in the constructor from the given sequence.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Kontur.Elba.Mobile.Core.Business.Tasks
{
	public class GroupedTasks : ObservableCollection<ReportingTaskListView>
	{
		public enum GroupedTasksTypes
		{
			Expired,
			Actual,
			Future,
			None
		}

		public GroupedTasks(IEnumerable<ReportingTaskListView> tasks, GroupedTasksTypes type)
		{
			Type = type;
			foreach (var task in tasks)
				Add(task);
		}

		public GroupedTasksTypes Type { get; private set; }
	}
}
