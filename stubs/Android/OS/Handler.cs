// Stand-in for Android.OS.Handler (Mono.Android): posts work to a looper's queue.
using System;

namespace Android.OS
{
	public class Handler : Java.Lang.Object
	{
		/// <summary>
		/// Uses the main looper where Android throws for a thread without a looper.
		/// </summary>
		public Handler() : this(Looper.MyLooper() ?? Looper.MainLooper)
		{
		}

		public Handler(Looper looper)
		{
			Looper = looper ?? Looper.MainLooper;
		}

		public Looper Looper { get; }

		public bool Post(Action action)
		{
			Looper.Enqueue(action, 0, this);
			return true;
		}

		public bool Post(Java.Lang.IRunnable r)
		{
			if (r == null)
				return false;
			Looper.Enqueue(r.Run, 0, this);
			return true;
		}

		public bool PostDelayed(Action action, long delayMillis)
		{
			Looper.Enqueue(action, delayMillis, this);
			return true;
		}

		public void RemoveCallbacks(Action action)
		{
			Looper.Remove(this, action);
		}
	}
}
