/*
 * Implements IBackgroundUpdatingManager by delegating to BackgroundDownloadingService's static
 * alarm methods with the application context. Start passes the app container, so debug mode can
 * shorten the interval.
 */
using Android.App;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.Shared;

namespace Kontur.Elba.Mobile.AndroidElba.BackgroundDataLoader;

public class BackgroundUpdatingManager : IBackgroundUpdatingManager
{
    public void Start()
    {
        BackgroundDownloadingService.StartService(Application.Context, ElbaApplication.Container);
    }

    public void Stop()
    {
        BackgroundDownloadingService.StopService(Application.Context);
    }
}
