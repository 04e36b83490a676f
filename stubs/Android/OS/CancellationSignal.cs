// Stand-in for Android.OS.CancellationSignal (Mono.Android): a one-shot cancellation flag for platform operations.
namespace Android.OS
{
	public sealed class CancellationSignal : Java.Lang.Object
	{
		public bool IsCanceled { get; private set; }

		public void Cancel()
		{
			IsCanceled = true;
		}
	}
}
