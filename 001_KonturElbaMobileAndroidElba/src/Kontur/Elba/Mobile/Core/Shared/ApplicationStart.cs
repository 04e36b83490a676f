using System.Collections.Generic;
using System.IO;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Configuration;
using Kontur.Elba.Mobile.Core.Observers;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Storage.DatabaseUpgrade;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.iOS.Storage.Lib.SQLite;
using SimpleContainer;

namespace Kontur.Elba.Mobile.Core.Shared
{
    /// <summary>
    /// The running application: its container, the start that opens the first screen, and the
    /// start and foreground notifications for the core's observers.
    /// </summary>
    public static class ElbaApplication
    {
        /// <summary>
        /// Null until a container is built in this process.
        /// </summary>
        public static IContainer Container { get; set; }

        /// <summary>
        /// Builds the container, puts the given database file in place of the current one when there
        /// is one, restores the session and opens the entry screen as the root of the history.
        /// </summary>
        public static void StartElbaApp(ApplicationConfiguration configuration, ElbaEndpointSettings endpointSettings,
            string dbFileForUpdate, bool forceDatabaseAsUpgraded)
        {
            Container = ContainerFactory.Create(configuration, endpointSettings);
            if (dbFileForUpdate != null)
            {
                ReplaceDatabase(dbFileForUpdate);
            }

            if (forceDatabaseAsUpgraded)
            {
                Container.Get<IDatabaseUpgradeService>().SetDBAsUpgraded();
            }

            Container.Get<Session>().TryRestore();
            var entryModel = Container.Get<Gateway>().GetEntryModel();
            Container.Get<ScreenNavigator>().GoTo(entryModel, ScreenHistory.Reset, null, firstStart: true);
        }

        /// <summary>
        /// The application came to the foreground.
        /// </summary>
        public static void Activate()
        {
            foreach (var observer in Container.Get<IEnumerable<IObserveActivation>>())
            {
                observer.OnActivate();
            }
        }

        /// <summary>
        /// The application has started.
        /// </summary>
        public static void OnStart()
        {
            foreach (var observer in Container.Get<IEnumerable<IObserveOnStart>>())
            {
                observer.OnStart();
            }
        }

        private static void ReplaceDatabase(string dbFileForUpdate)
        {
            Container.Get<ISQLite>().Flush();
            SQLite3.Shutdown();
            var fileName = Container.Get<IDatabaseFileManager>().FullFileName;
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            File.Copy(dbFileForUpdate, fileName, true);
            SQLite3.Initialize();
        }
    }
}
