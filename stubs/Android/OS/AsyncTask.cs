// Stand-in for Android.OS.AsyncTask (Mono.Android): work run on a background thread, results posted back to the UI thread.
using Android.Runtime;

namespace Android.OS
{
	public abstract class AsyncTask : Java.Lang.Object
	{
		protected AsyncTask()
		{
		}

		protected abstract Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params);

		protected virtual void OnPreExecute()
		{
		}

		protected virtual void OnPostExecute(Java.Lang.Object result)
		{
		}

		public AsyncTask Execute(params Java.Lang.Object[] @params)
		{
			OnPreExecute();
			Platform.RunInBackground(() =>
			{
				var result = DoInBackground(@params);
				new Handler(Looper.MainLooper).Post(() => OnPostExecute(result));
			});
			return this;
		}
	}
}
