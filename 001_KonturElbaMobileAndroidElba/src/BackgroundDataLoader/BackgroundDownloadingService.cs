/*
 * Runs a background data pull that a repeating alarm triggers. StartService and StopService
 * schedule and cancel that alarm, and both find it through the same PendingIntent. On each intent,
 * OnHandleIntent takes a container: the application's own, or a new one built from resource or
 * debug endpoint settings. It then checks the network, the update mode and the stored session, and
 * calls Server.Pull synchronously. Some failed checks only skip the current run, while Off mode or
 * a session that cannot be restored cancels the alarm itself.
 */
using System;
using Android.App;
using Android.Content;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure;
using Kontur.Elba.Mobile.AndroidElba.Screens;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Configuration;
using Kontur.Elba.Mobile.Core.Configuration.Infrastructure;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Mobile.Core.Shared;
using Kontur.Elba.Mobile.Core.Synchronization;
using SimpleContainer;

namespace Kontur.Elba.Mobile.AndroidElba.BackgroundDataLoader;

[Service(Exported = false)]
public class BackgroundDownloadingService : IntentService
{
    /// <summary>
    /// Set only around the restore-and-pull step; an intent handled while it is set returns at
    /// once.
    /// </summary>
    private bool inProgress;

    protected override void OnHandleIntent(Intent intent)
    {
        if (inProgress)
            return;

        Console.WriteLine("!!!!!! BackgroundDownloadingService in progress");
        var container = ElbaApplication.Container;
        if (container == null)
        {
            var endpointSettings = ResourceSettingsLoader.Instance.Get<ElbaEndpointSettings>();
            var debugEndpointSettings = new DebugConfigKeeper(BaseContext).GetEndpointSettings();
            if (debugEndpointSettings != null)
                endpointSettings = debugEndpointSettings;
            container = ContainerFactory.Create(
                ApplicationConfiguration.Create(GetType()),
                endpointSettings);
        }

        var networkAvailability = container.Get<INetworkAvailability>();

        if (!networkAvailability.IsAvailable())
            return;

        var currentMode = container.Get<BackgroundUpdateSettingStore>().GetCurrentMode();

        // WiFi mode on a non-WiFi network skips only this run and leaves the alarm running, unlike
        // Off below.
        if (currentMode == BackgroundUpdateMode.WiFi && !NetworkAvailability.IsWiFi(this))
        {
            Console.WriteLine("!!!!!! Not WiFi!");
            return;
        }

        if (currentMode == BackgroundUpdateMode.Off)
        {
            Console.WriteLine("!!!!!! Background off");
            StopService(this);
            return;
        }

        var session = container.Get<Session>();
        // Without a session that can be restored there is nothing to pull for, so the alarm is
        // cancelled.
        if (!session.CanRestore())
        {
            StopService(this);
            return;
        }

        inProgress = true;
        ILog log = null;
        try
        {
            log = container.Get<ILog>();
            Console.WriteLine("!!!!!! DOWNLOAD START");
            session.TryRestore();
            // OnHandleIntent is synchronous, so the pull is blocked on. Any failure is logged as a
            // warning, or dropped if resolving ILog itself failed.
            container.Get<Server>().Pull().GetAwaiter().GetResult();
            Console.WriteLine("!!!!!! DOWNLOAD COMPLETE");
        }
        catch (Exception e)
        {
            log?.Warning("BackgroundDownloadingService -> OnHandleIntent", e);
        }
        finally
        {
            inProgress = false;
        }
    }

    public static void StopService(Context context)
    {
        var am = AlarmManager.FromContext(context);
        am.Cancel(GetPendingIntent(context));
    }

    public static void StartService(Context context, IContainer container)
    {
        var am = AlarmManager.FromContext(context);
        // Cancels any earlier schedule first. The same request code 0 with UpdateCurrent means
        // only one alarm exists at a time.
        am.Cancel(GetPendingIntent(context));

        var isDebugMode = container?.Get<DebugModeDetector>().IsDebug ?? false;
        // Debug gives 5*60*1000 = 300000 ms (5 minutes); otherwise 60*60*1000 = 3600000 ms (1
        // hour). A null container counts as non-debug.
        var interval = isDebugMode ? 5 * 60 * 1000 : 60 * 60 * 1000;

        var pending = GetPendingIntent(context);
        // RtcWakeup wakes the device when the alarm fires; Rtc waits until the device is awake.
        var type = isDebugMode ? AlarmType.RtcWakeup : AlarmType.Rtc;
        
        // The first run is one second from now, then repeats every interval.
        am.SetRepeating(
            type,
            Java.Lang.JavaSystem.CurrentTimeMillis() + 1000,
            interval,
            pending);
    }

    private static PendingIntent GetPendingIntent(Context context)
    {
        var intent = new Intent(context, typeof(BackgroundDownloadingService));
        return
            PendingIntent.GetService(
                context,
                0,
                intent,
                PendingIntentFlags.UpdateCurrent);
    }
}
