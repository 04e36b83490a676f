/*
 * RecyclerView adapter for the reporting task list, with optional sticky headers that group tasks
 * by state. Assigning Items redraws the whole list. Row taps go through one shared listener that
 * receives a position and looks the task up in Items. Taps on a row's execute button use the task
 * that the holder last bound. Both paths end in the OnClick callback. The header methods sort each
 * task into Completed, Future, Expired or Actual from its flags, and the state's name serves as
 * the header id.
 */
using System;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.Screens.Documents;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.List;
using Kontur.Elba.Mobile.Core.Business.Tasks;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Tasks
{
	public class TaskListAdapter : RecyclerView.Adapter, IStickyHeaderAdapter
	{
		private readonly LayoutInflater layoutInflater;
		private readonly bool haveHeaders;
		private readonly OnClickListener onClickListener;
		/// <summary>
		/// Only settable from outside; the adapter reads it at tap time, so a callback assigned
		/// later still takes effect.
		/// </summary>
		public Action<ReportingTaskListView> OnClick { private get; set; }

		private ReportingTaskListView[] items { get; set; }
		public ReportingTaskListView[] Items
		{
			get
			{
				return items;
			}

			set
			{
				items = value;
				// Every assignment triggers a full redraw, with no diffing against the previous
				// array.
				NotifyDataSetChanged();
			}
		}

		public TaskListAdapter(LayoutInflater layoutInflater, bool haveHeaders)
		{
			this.layoutInflater = layoutInflater;
			this.haveHeaders = haveHeaders;

			// Starts as an empty array so ItemCount and the bounds checks work before data
			// arrives.
			Items = new ReportingTaskListView[0];

			onClickListener = new OnClickListener(position =>
			{
				// Ignores positions past the current array, for example a tap from a row after the
				// list shrank.
				if (OnClick != null && Items.Length > position)
				{
					OnClick(Items[position]);
				}
			});
		}

		public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder,
			int position)
		{
			// Skips a position beyond the array instead of throwing, leaving the holder as it was.
			if (position >= Items.Length)
				return;
			var user = Items[position];
			var userViewHolder = (ViewHolder)viewHolder;
			userViewHolder.UpdateData(user, position);
		}

		public override RecyclerView.ViewHolder OnCreateViewHolder(
			Android.Views.ViewGroup parent, int viewType)
		{
			var view = layoutInflater.Inflate(Resource.Layout.li_reporting_task, parent,
				false);
			// One listener instance is shared by every row created here.
			view.SetOnClickListener(onClickListener);

			// The button path calls OnClick through this lambda, which reads the property on each
			// tap.
			return new ViewHolder(view, task => { OnClick?.Invoke(task); });
		}

		public override int ItemCount => Items.Length;

		public class ViewHolder : RecyclerView.ViewHolder
		{
			private readonly TextView titleTextView;
			private readonly View itemView;
			private readonly TextView statusTextView;
			private readonly Button button;

			private ReportingTaskListView selectedTask;

			public ViewHolder(View view, Action<ReportingTaskListView> szvmClick) :
				base(view)
			{
				itemView = view;
				titleTextView = view.FindViewById<TextView>(Resource.Id.title);
				statusTextView = view.FindViewById<TextView>(Resource.Id.taskStatusTextView);
				button = view.FindViewById<Button>(Resource.Id.executeButton);
				button.Click += (sender, args) =>
				{
					// Uses the task from the latest UpdateData, so a recycled holder reports the
					// task it currently shows.
					szvmClick(selectedTask);
				};
			}

			public void UpdateData(ReportingTaskListView task, int position)
			{
				selectedTask = task;
				// Stores the row position on the view's Tag; each rebind overwrites it.
				itemView.Tag = position;
				titleTextView.Text = task.Caption;
				statusTextView.SetTextColor((Color)task.StatusColor);
				titleTextView.SetTextColor((Color)task.CaptionColor);
				statusTextView.Text = task.Status;
				// Hides the status line when the status is not filled or is a single space.
				statusTextView.Visibility = (StringHelpers.IsFilled(task.Status) && task.Status != " ").ToVisible();
				button.Visibility = task.ShowButton.ToVisible();
				button.Text = task.ButtonTitle;
			}
		}

		private enum TaskState
		{
			Expired,
			Actual,
			Future,
			Completed
		}

		private class TaskListHeaderViewHolder : RecyclerView.ViewHolder
		{
			private readonly TextView nameSpecialTextView;

			public TaskListHeaderViewHolder(View view) : base(view)
			{
				nameSpecialTextView = view.FindViewById<TextView>(Resource.Id.tTaskTitleSpecialTextView);
			}

			public void UpdateData(ReportingTaskListView task, TaskState taskState)
			{
				nameSpecialTextView.Text = getText(taskState);
				nameSpecialTextView.SetTextColor(AndroidColors.TextColor);
			}

			/// <summary>
			/// Maps each state to its Russian section title; the default branch is reached only by
			/// values outside the four declared ones.
			/// </summary>
			private string getText(TaskState taskState)
			{
				switch (taskState)
				{
					case TaskState.Expired:
						return "Просроченные";
					case TaskState.Actual:
						return "Актуальные";
					case TaskState.Future:
						return "Задачи на будущее";
					case TaskState.Completed:
						return "Завершённые";
					default:
						return "Задачи";
				}
			}
		}

		public RecyclerView.ViewHolder OnCreateHeaderViewHolder(ViewGroup parent)
		{
			return new TaskListHeaderViewHolder(layoutInflater.Inflate(Resource.Layout.li_task_list_header, parent, false));
		}

		public void OnBindHeaderViewHolder(RecyclerView.ViewHolder viewHolder, int position)
		{
			// Unlike OnBindViewHolder, this has no bounds check, so the position must be within
			// Items.
			var reportingTaskListView = Items[position];
			((TaskListHeaderViewHolder)viewHolder).UpdateData(reportingTaskListView, getTaskState(reportingTaskListView));
		}

		public string GetHeaderId(int position)
		{
			// The id is the state's name, for example "Completed", so every task in the same state
			// yields the same id.
			return getTaskState(Items[position]).ToString();
		}

		public bool ItemHasHeader(int position)
		{
			// Returns the same answer for every position: headers are either on for the whole list
			// or off.
			return haveHeaders;
		}

		/// <summary>
		/// The order of checks sets the priority: a task that is both Completed and Expired counts
		/// as Completed, and Future wins over Expired; a task with none of the flags set is Actual.
		/// </summary>
		private TaskState getTaskState(ReportingTaskListView reportingTaskListView)
		{
			if (reportingTaskListView.Task.Completed)
				return TaskState.Completed;
			if (reportingTaskListView.Task.Future)
				return TaskState.Future;
			if (reportingTaskListView.Task.Expired)
				return TaskState.Expired;
			return TaskState.Actual;
		}
	}
}
