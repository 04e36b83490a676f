/*
 * Runs background chat polling as a JobScheduler job on newer Android versions, and schedules or
 * cancels that single job by its fixed id. OnStartJob hands the work to a thread pool task and
 * returns true, so the job stays active until JobFinished is called.
 */
using Android.App;
using Android.App.Job;
using Android.Content;
using Java.Lang;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure;
using Kontur.Elba.Mobile.Core.Shared;

namespace Kontur.Elba.Mobile.AndroidElba.Chat
{
	[Service(Permission = "android.permission.BIND_JOB_SERVICE")]
	public class ChatBackgroundMessagesJobService : JobService
	{
		private const int JobId = 16575;

		public override bool OnStartJob(JobParameters jobParams)
		{
			System.Threading.Tasks.Task.Run(() =>
			{
				GetChangeBackgroundScheduler().DoWork(this);
				JobFinished(jobParams, false);
			});

			return true;
		}

		public override bool OnStopJob(JobParameters jobParams)
		{
			// Returning true asks the system to reschedule the job if it is stopped before it
			// finishes.
			return true;
		}

		public static void Schedule(Context context, ChatBackgroundScheduler.Delay delay, long time)
		{
			var jobScheduler = (JobScheduler)context.GetSystemService(Context.JobSchedulerService);

			if (delay == ChatBackgroundScheduler.Delay.None)
			{
				jobScheduler.Cancel(JobId);
				return;
			}

			var serviceClass = Class.FromType(typeof(ChatBackgroundMessagesJobService));
			var serviceComponent = new ComponentName(context, serviceClass);

			// Scheduling with the same JobId replaces any earlier job. A Short delay gives a
			// latency of 3000 ms and a deadline of 4000 ms, and at the deadline the job runs even
			// if the network constraint is not met.
			var jobInfo = new JobInfo.Builder(JobId, serviceComponent)
				.SetMinimumLatency(time)
				.SetOverrideDeadline(time + 1000)
				.SetRequiredNetworkType(NetworkType.Any)
				.SetRequiresBatteryNotLow(false)
				.SetRequiresCharging(false)
				.Build();

			jobScheduler.Schedule(jobInfo);
		}

		private ChatBackgroundScheduler GetChangeBackgroundScheduler()
		{
			//При запуске из нотификации, если апп убит некорректно, то DI контейнер остается в старом состоянии, и в нем не оказывается контекста
			if (ElbaApplication.Container == null)
			{
				ContainerBuilder.Build(this, true);
			}

			return ElbaApplication.Container.Get<ChatBackgroundScheduler>();
		}
	}
}
