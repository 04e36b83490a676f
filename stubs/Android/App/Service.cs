// Stand-in for Android.App.Service and IntentService (Mono.Android): background components the platform creates and runs.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
	public abstract class Service : ContextWrapper
	{
		protected Service() : base(new ContextImpl())
		{
		}

		public abstract IBinder OnBind(Intent intent);

		public virtual void OnCreate()
		{
		}

		[return: GeneratedEnum]
		public virtual StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId)
		{
			return StartCommandResult.Sticky;
		}

		public virtual void OnDestroy()
		{
		}

		public void StopSelf()
		{
			ServiceManager.StopInstance(this);
		}
	}

	public abstract class IntentService : Service
	{
		readonly object queueLock = new object();
		readonly Queue<Intent> queue = new Queue<Intent>();
		bool running;

		protected IntentService()
		{
		}

		public override IBinder OnBind(Intent intent)
		{
			return null;
		}

		/// <summary>Queues the intent for OnHandleIntent on the service's worker thread; the service stops itself when the queue is empty.</summary>
		public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
		{
			lock (queueLock)
			{
				queue.Enqueue(intent);
				if (running)
					return StartCommandResult.NotSticky;
				running = true;
			}
			Platform.RunInBackground(Work);
			return StartCommandResult.NotSticky;
		}

		void Work()
		{
			while (true)
			{
				Intent next;
				lock (queueLock)
				{
					if (queue.Count == 0)
					{
						running = false;
						break;
					}
					next = queue.Dequeue();
				}
				OnHandleIntent(next);
			}
			new Handler(Looper.MainLooper).Post(() =>
			{
				lock (queueLock)
				{
					if (running || queue.Count > 0)
						return;
				}
				StopSelf();
			});
		}

		protected abstract void OnHandleIntent(Intent intent);
	}

	public enum StartCommandResult
	{
		NotSticky = 2,
		Sticky = 1,
		RedeliverIntent = 3,
	}

	[Flags]
	public enum StartCommandFlags
	{
		Redelivery = 1,
		Retry = 2,
	}

	/// <summary>Stand-in for the platform's service manager: one instance per service class, created and started on the UI thread.</summary>
	internal static class ServiceManager
	{
		static readonly Dictionary<Type, Service> running = new Dictionary<Type, Service>();
		static int startId;

		internal static void Reset()
		{
			lock (running)
				running.Clear();
		}

		public static ComponentName Start(Context context, Intent intent)
		{
			var type = Components.ResolveService(intent);
			if (type == null)
				return null;
			new Handler(Looper.MainLooper).Post(() =>
			{
				Service service;
				bool created = false;
				lock (running)
				{
					if (!running.TryGetValue(type, out service))
					{
						service = (Service)Activator.CreateInstance(type);
						running[type] = service;
						created = true;
					}
				}
				if (created)
					service.OnCreate();
				// The flags are always 0 here, whereas Android sets Retry or Redelivery when it
				// restarts a service that was killed.
				service.OnStartCommand(intent, 0, Interlocked.Increment(ref startId));
			});
			return new ComponentName(context, type);
		}

		public static void StopInstance(Service service)
		{
			lock (running)
			{
				Service current;
				if (!running.TryGetValue(service.GetType(), out current) || current != service)
					return;
				running.Remove(service.GetType());
			}
			service.OnDestroy();
		}
	}
}
