/*
 * Restarts the repeating background download alarm once the device finishes booting. It calls
 * BackgroundDownloadingService.StartService with no container, so the non-debug hourly interval
 * applies.
 */
using Android.App;
using Android.Content;

namespace Kontur.Elba.Mobile.AndroidElba.BackgroundDataLoader;

[BroadcastReceiver]
[IntentFilter(new[] { Intent.ActionBootCompleted })]
public class BackgroundDownloaderBootUpStarter : BroadcastReceiver
{
    public override void OnReceive(Context context, Intent intent)
    {
        BackgroundDownloadingService.StartService(context, null);
    }
}
