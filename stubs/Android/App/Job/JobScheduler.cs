// Stand-in for Android.App.Job.JobScheduler, JobInfo, JobParameters, JobService and NetworkType (Mono.Android): scheduled jobs are kept; they run when a runner lets their time come (RunScheduled).
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.App.Job
{
	public class JobScheduler : Java.Lang.Object
	{
		public const int ResultSuccess = 1;

		static readonly List<JobInfo> jobs = new List<JobInfo>();

		internal static void Reset()
		{
			lock (jobs)
				jobs.Clear();
		}

		internal JobScheduler()
		{
		}

		public int Schedule(JobInfo job)
		{
			lock (jobs)
			{
				jobs.RemoveAll(j => j.Id == job.Id);
				jobs.Add(job);
			}
			return ResultSuccess;
		}

		/// <summary>
		/// Runs every scheduled job, as if its time had come: the job leaves the schedule, its service is created and started
		/// (OnCreate, OnStartJob); work it leaves running goes on in the background. Returns the jobs that ran.
		/// </summary>
		internal static JobInfo[] RunScheduled()
		{
			JobInfo[] due;
			lock (jobs)
			{
				due = jobs.ToArray();
				jobs.Clear();
			}
			foreach (var job in due)
			{
				var type = job.Service.Type ?? Components.FindByName(job.Service.ClassName, typeof(JobService));
				var service = (JobService)System.Activator.CreateInstance(type);
				service.OnCreate();
				if (!service.OnStartJob(new JobParameters()))
					service.JobFinished(null, false);
			}
			return due;
		}

		public void Cancel(int jobId)
		{
			lock (jobs)
				jobs.RemoveAll(j => j.Id == jobId);
		}
	}

	public class JobInfo : Java.Lang.Object
	{
		JobInfo(Builder builder)
		{
			Id = builder.id;
			Service = builder.service;
			MinLatencyMillis = builder.minLatency;
			MaxExecutionDelayMillis = builder.overrideDeadline;
			NetworkType = builder.networkType;
		}

		public int Id { get; }

		public ComponentName Service { get; }

		public long MinLatencyMillis { get; }

		public long MaxExecutionDelayMillis { get; }

		public NetworkType NetworkType { get; }

		public sealed class Builder : Java.Lang.Object
		{
			internal readonly int id;
			internal readonly ComponentName service;
			internal long minLatency;
			internal long overrideDeadline;
			internal NetworkType networkType;

			public Builder(int jobId, ComponentName jobService)
			{
				id = jobId;
				service = jobService;
			}

			public Builder SetMinimumLatency(long minLatencyMillis)
			{
				minLatency = minLatencyMillis;
				return this;
			}

			public Builder SetOverrideDeadline(long maxExecutionDelayMillis)
			{
				overrideDeadline = maxExecutionDelayMillis;
				return this;
			}

			public Builder SetRequiredNetworkType([GeneratedEnum] NetworkType networkType)
			{
				this.networkType = networkType;
				return this;
			}

			/// <summary>
			/// The argument is ignored and kept nowhere, like the charging one below, whereas
			/// Android records both constraints in the JobInfo.
			/// </summary>
			public Builder SetRequiresBatteryNotLow(bool batteryNotLow)
			{
				return this;
			}

			public Builder SetRequiresCharging(bool requiresCharging)
			{
				return this;
			}

			/// <summary>
			/// This stub builds any job, whereas Android throws when a job has no constraint at
			/// all.
			/// </summary>
			public JobInfo Build()
			{
				return new JobInfo(this);
			}
		}
	}

	public class JobParameters : Java.Lang.Object
	{
	}

	public abstract class JobService : Service
	{
		protected JobService()
		{
		}

		/// <summary>
		/// Null in this stub, whereas Android's JobService returns the binder the scheduler uses to
		/// drive the job.
		/// </summary>
		public override IBinder OnBind(Intent intent)
		{
			return null;
		}

		public abstract bool OnStartJob(JobParameters @params);

		public abstract bool OnStopJob(JobParameters @params);

		/// <summary>
		/// wantsReschedule is ignored here, whereas Android schedules the job again when it is
		/// true.
		/// </summary>
		public void JobFinished(JobParameters @params, bool wantsReschedule)
		{
			new Handler(Looper.MainLooper).Post(OnDestroy);
		}
	}

	public enum NetworkType
	{
		None = 0,
		Any = 1,
		Unmetered = 2,
		NotRoaming = 3,
		Cellular = 4,
	}
}
