// Stand-in for Android.OS.Looper (Mono.Android): the UI thread's message queue, drained by the device runner.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.OS
{
	public sealed class Looper : Java.Lang.Object
	{
		static readonly object sync = new object();
		static Looper mainLooper;
		static readonly Stopwatch clock = Stopwatch.StartNew();

		[ThreadStatic]
		static Looper current;

		readonly object queueLock = new object();
		readonly List<Message> queue = new List<Message>();
		long sequence;
		System.Threading.Thread thread;
		bool retired;

		Looper(System.Threading.Thread thread)
		{
			this.thread = thread;
			SynchronizationContext = new LooperSynchronizationContext(this);
		}

		sealed class Message
		{
			public long Due;
			public long Sequence;
			public Action Action;
			public object Token;
		}

		/// <summary>The main (UI) looper. Until a runner calls PrepareMainLooper it is created for the first thread that asks.</summary>
		public static Looper MainLooper
		{
			get
			{
				lock (sync)
				{
					if (mainLooper == null)
					{
						mainLooper = new Looper(System.Threading.Thread.CurrentThread);
						current = mainLooper;
					}
					return mainLooper;
				}
			}
		}

		/// <summary>Makes the calling thread the UI thread: the main looper runs its messages here and the thread gets the looper's SynchronizationContext.</summary>
		public static void PrepareMainLooper()
		{
			var looper = MainLooper;
			looper.thread = System.Threading.Thread.CurrentThread;
			current = looper;
			System.Threading.SynchronizationContext.SetSynchronizationContext(looper.SynchronizationContext);
		}

		/// <summary>Drops the main looper and its queue (the process is gone); the next one is made by PrepareMainLooper or MainLooper.</summary>
		internal static void ResetMain()
		{
			lock (sync)
			{
				if (mainLooper != null)
				{
					mainLooper.Quit();
					mainLooper.retired = true;
				}
				mainLooper = null;
			}
		}

		public static Looper MyLooper()
		{
			if (current != null && current.retired)
				current = null;
			if (current == null && mainLooper != null && mainLooper.thread == System.Threading.Thread.CurrentThread)
				current = mainLooper;
			return current;
		}

		public Java.Lang.Thread Thread
		{
			get { return new Java.Lang.Thread(thread); }
		}

		public bool IsCurrentThread
		{
			get { return thread == System.Threading.Thread.CurrentThread; }
		}

		/// <summary>Posts to this looper through SynchronizationContext (so awaits in UI code come back to the UI thread).</summary>
		public SynchronizationContext SynchronizationContext { get; }

		/// <summary>Milliseconds since start, the clock of PostDelayed.</summary>
		public static long UptimeMillis
		{
			get { return clock.ElapsedMilliseconds; }
		}

		internal void Enqueue(Action action, long delayMillis, object token)
		{
			if (action == null)
				return;
			lock (queueLock)
			{
				queue.Add(new Message
				{
					Due = UptimeMillis + Math.Max(0, delayMillis),
					Sequence = sequence++,
					Action = action,
					Token = token,
				});
				Monitor.PulseAll(queueLock);
			}
		}

		internal void Remove(object token, Action action)
		{
			lock (queueLock)
				queue.RemoveAll(m => m.Token == token && m.Action == action);
		}

		/// <summary>The number of queued messages (due or delayed).</summary>
		public int PendingCount
		{
			get
			{
				lock (queueLock)
					return queue.Count;
			}
		}

		/// <summary>The delay in milliseconds until the next delayed message is due, or -1 when the queue is empty.</summary>
		public long NextDueIn
		{
			get
			{
				lock (queueLock)
				{
					if (queue.Count == 0)
						return -1;
					long due = long.MaxValue;
					foreach (var m in queue)
						due = Math.Min(due, m.Due);
					return Math.Max(0, due - UptimeMillis);
				}
			}
		}

		Message TakeNext(long horizon)
		{
			lock (queueLock)
			{
				Message next = null;
				foreach (var m in queue)
				{
					if (m.Due > horizon)
						continue;
					if (next == null || m.Due < next.Due || (m.Due == next.Due && m.Sequence < next.Sequence))
						next = m;
				}
				if (next != null)
					queue.Remove(next);
				return next;
			}
		}

		/// <summary>
		/// Runs, on the calling thread (which becomes the looper's thread), every message that is due now, including
		/// those posted while running; with includeDelayedUpToMillis &gt; 0 also the ones due within that many milliseconds.
		/// Returns the number of messages run. Exceptions from a message propagate to the caller.
		/// </summary>
		public int RunPending(long includeDelayedUpToMillis = 0)
		{
			thread = System.Threading.Thread.CurrentThread;
			current = this;
			var previous = System.Threading.SynchronizationContext.Current;
			System.Threading.SynchronizationContext.SetSynchronizationContext(SynchronizationContext);
			int count = 0;
			try
			{
				while (true)
				{
					var message = TakeNext(UptimeMillis + Math.Max(0, includeDelayedUpToMillis));
					if (message == null)
						return count;
					count++;
					message.Action();
				}
			}
			finally
			{
				if (previous != null)
					System.Threading.SynchronizationContext.SetSynchronizationContext(previous);
			}
		}

		/// <summary>Waits up to timeoutMillis for a message to be queued; true when one is there.</summary>
		public bool WaitForMessage(int timeoutMillis)
		{
			lock (queueLock)
			{
				if (queue.Count > 0)
					return true;
				Monitor.Wait(queueLock, timeoutMillis);
				return queue.Count > 0;
			}
		}

		public void Quit()
		{
			lock (queueLock)
				queue.Clear();
		}

		sealed class LooperSynchronizationContext : SynchronizationContext
		{
			readonly Looper looper;

			public LooperSynchronizationContext(Looper looper)
			{
				this.looper = looper;
			}

			public override void Post(SendOrPostCallback d, object state)
			{
				looper.Enqueue(() => d(state), 0, null);
			}

			public override void Send(SendOrPostCallback d, object state)
			{
				if (looper.IsCurrentThread)
				{
					d(state);
					return;
				}
				using (var done = new ManualResetEventSlim())
				{
					Exception error = null;
					looper.Enqueue(() =>
					{
						try
						{
							d(state);
						}
						catch (Exception e)
						{
							error = e;
						}
						finally
						{
							done.Set();
						}
					}, 0, null);
					done.Wait();
					if (error != null)
						throw error;
				}
			}

			public override SynchronizationContext CreateCopy()
			{
				return this;
			}
		}
	}
}
