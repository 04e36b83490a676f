/*
 * Builds the dependency container from resource endpoint settings, optionally replaced by debug
 * settings, publishes it as the application-wide container and can then restore the saved session.
 */
using System.Diagnostics;
using Android.Content;
using Kontur.Elba.Mobile.AndroidElba.Screens;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Configuration;
using Kontur.Elba.Mobile.Core.Configuration.Infrastructure;
using Kontur.Elba.Mobile.Core.Shared;
using SimpleContainer;

namespace Kontur.Elba.Mobile.AndroidElba.Infrastructure
{
    public static class ContainerBuilder
    {
        private static readonly object sync = new object();

        public static void Build(Context context, bool restoreSession = true)
        {
            var sw = Stopwatch.StartNew();
            var endpointSettings = ResourceSettingsLoader.Instance.Get<ElbaEndpointSettings>();
            // Debug endpoint settings, when present, take precedence over the resource ones.
            var debugEndpointSettings = new DebugConfigKeeper(context).GetEndpointSettings();
            if (debugEndpointSettings != null)
                endpointSettings = debugEndpointSettings;
            var container = ContainerFactory.Create(ApplicationConfiguration.Create(typeof(ContainerBuilder)), endpointSettings);
            sw.Stop();
            System.Console.WriteLine($"Container built for: {sw.Elapsed}");
            // Only the assignment is locked; construction runs outside the lock, so concurrent
            // builds each create their own container and the last assignment wins.
            lock (sync)
            {
                ElbaApplication.Container = container;
            }

            if (restoreSession)
                ElbaApplication.Container.Get<Session>().TryRestore();
        }
    }
}
