// Stand-in for Android.OS.CancellationSignal (Mono.Android): a one-shot cancellation flag for platform operations.
using System;

namespace Android.OS
{
	public sealed class CancellationSignal : Java.Lang.Object
	{
		public bool IsCanceled { get; private set; }

		public event EventHandler CancelEvent;

		public void Cancel()
		{
			if (IsCanceled)
				return;
			IsCanceled = true;
			CancelEvent?.Invoke(this, EventArgs.Empty);
		}
	}
}
