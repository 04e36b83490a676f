// Stand-in for Java.Util.Concurrent.IExecutor (Mono.Android): runs submitted work; the main executor runs it on the UI thread.
using Android.OS;
using Android.Runtime;

namespace Java.Util.Concurrent
{
	public interface IExecutor : IJavaObject
	{
		void Execute(Java.Lang.IRunnable command);
	}

	internal sealed class LooperExecutor : Java.Lang.Object, IExecutor
	{
		readonly Looper looper;

		public LooperExecutor(Looper looper)
		{
			this.looper = looper;
		}

		public void Execute(Java.Lang.IRunnable command)
		{
			new Handler(looper).Post(command);
		}
	}
}
