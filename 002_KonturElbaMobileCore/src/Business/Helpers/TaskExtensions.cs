/*
 * Task helpers that run an error callback, move an await onto the thread pool, discard a task's
 * failures, and check whether a task is still in progress.
 */
using System;
using System.Threading.Tasks;

namespace Kontur.Elba.Mobile.Core.Business.Helpers
{
	public static class TaskExtensions
	{
		public static async Task OnError(this Task task, Action callback)
		{
			try
			{
				// Because of ConfigureAwait(false), the callback may run off the caller's context.
				// The bare throw rethrows the original exception, including cancellation.
				await task.ConfigureAwait(false);
			}
			catch (Exception)
			{
				callback();
				throw;
			}
		}

		public static async Task<T> OnError<T>(this Task<T> task, Action callback)
		{
			try
			{
				return await task.ConfigureAwait(false);
			}
			catch (Exception)
			{
				callback();
				throw;
			}
		}

		public static Task RunInBackground(this Task task)
		{
#pragma warning disable CS4014
					return Task.Run(async () =>
					{
						await task;
					});
#pragma warning restore CS4014
		}

		public static void FireAndForget(this Task task)
		{
			task.ContinueWith(
				c =>
				{
					if (c.Exception == null) return;

					// Handle with a true predicate marks every inner exception as handled, so
					// nothing is rethrown from the continuation.
					c.Exception.Handle(x => true); // handle aggregateExceptions case
				});
		}

		public static bool IsCurrentlyRunning(this Task task)
		{
			// last condition is for Task-polyfill for API <= 16
			return task != null && (!task.IsCompleted || task.Status == TaskStatus.Running ||
				   task.Status == TaskStatus.WaitingToRun || task.Status == TaskStatus.WaitingForActivation);
		}
	}
}
