/*
 * Thread-safe flag marking a running pull-to-refresh load. Start sets it, Stop clears it and
 * IsInProgress reads it, all under one lock. Calls are not counted, so a single Stop clears any
 * number of Starts.
 */
namespace Kontur.Elba.Mobile.Core.Infrastructure
{
    public class PullToRefreshDataLoadingInProgress
    {
        private readonly object lockObject = new object();
        private bool LoadingInProgress = false;

        public void Start()
        {
            lock (lockObject)
            {
                LoadingInProgress = true;
            }
        }
        
        public void Stop()
        {
            lock (lockObject)
            {
                LoadingInProgress = false;
            }
        }
        
        public bool IsInProgress()
        {
            lock (lockObject)
            {
                return LoadingInProgress;
            }
        }
    }
}
