/*
 * Register starts nothing itself; it hands ActionDisposable a lambda that creates and executes a
 * new BackgroundAsyncTask, whose background step returns null.
 */
using System;
using Android.OS;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Synchronization;

namespace Kontur.Elba.Mobile.AndroidElba
{
	public class BackgroundTask : IBackgroundTask
	{
		public IDisposable Register()
		{
			return new ActionDisposable(() => { new BackgroundAsyncTask().Execute(); });
		}

		private class BackgroundAsyncTask : AsyncTask
		{
			protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
			{
				return null;
			}
		}
	}
}
