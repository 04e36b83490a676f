// Stand-in for Java.Lang.IRunnable and Java.Lang.Runnable (Mono.Android): a unit of work to run.
using System;
using Android.Runtime;

namespace Java.Lang
{
	public interface IRunnable : IJavaObject
	{
		void Run();
	}

	public sealed class Runnable : Object, IRunnable
	{
		readonly Action handler;

		public Runnable(Action handler)
		{
			this.handler = handler;
		}

		public void Run()
		{
			if (handler != null)
				handler();
		}
	}
}
