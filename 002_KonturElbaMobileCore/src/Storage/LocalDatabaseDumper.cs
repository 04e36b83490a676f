/*
 * Carries out a server-chosen action on the local database. The action is either acknowledging a
 * downgrade and dropping, uploading the database file for analytics, or uploading and then
 * dropping. Dropping deletes the current organization's synchronization tasks, navigates to the
 * database upgrade screen with history reset, and sets a flag that NeedReloadAllData reports once.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api;
using Kontur.Elba.Mobile.Core.Business;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.Synchronization.Infrastructure;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Infrastructure;
using Log = Kontur.Elba.Mobile.Core.Logging.Log;

namespace Kontur.Elba.Mobile.Core.Storage
{
    public class LocalDatabaseDumper
    {
        private readonly IOrganizationScope scope;
        private readonly IDatabaseUploadApi databaseUploadApi;
        private readonly IDatabaseFileManager databaseFileManager;
        private readonly Logging.ILog log;
        private readonly IActionResultExecutor<GoToFullscreenActionResult> executor;
        /// <summary>
        /// Set by DropDatabase and cleared by the first NeedReloadAllData read afterwards.
        /// </summary>
        private bool needReloadAllData;

        public LocalDatabaseDumper(IDatabaseUploadApi databaseUploadApi, IDatabaseFileManager databaseFileManager,
            Logging.ILog log, IActionResultExecutor<GoToFullscreenActionResult> executor, IOrganizationScope scope)
        {
            this.databaseUploadApi = databaseUploadApi;
            this.databaseFileManager = databaseFileManager;
            this.log = log;
            this.executor = executor;
            this.scope = scope;
        }

        /// <summary>
        /// Asks the server which action to take and runs it. Cancellation is swallowed silently,
        /// and every other error is only logged, so this never throws.
        /// </summary>
        public async Task Execute()
        {
            try
            {
                var action = await databaseUploadApi.GetLocalDatabaseAction();
                await Execute(action);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                log.Warning("LocalDatabaseDumper.Execute() error", e);
            }
        }

        /// <summary>
        /// Read-and-reset: after one drop, the first call returns true and later calls return false
        /// until the next drop.
        /// </summary>
        public bool NeedReloadAllData()
        {
            var result = needReloadAllData;
            needReloadAllData = false;
            return result;
        }

        public async Task Execute(LocalDatabaseAction action)
        {
            try
            {
                switch (action)
                {
                    case LocalDatabaseAction.DowngradeDatabase:
                        // The server is told the action was done before the drop runs. If that
                        // call throws, the drop is skipped and the error is logged.
                        await databaseUploadApi.ActionExecuted();
                        DropDatabase();
                        break;
                    case LocalDatabaseAction.AnalyticsDatabase:
                        await UploadDatabase(false);
                        break;
                    case LocalDatabaseAction.CollectDatabaseForAnalytics:
                        await UploadDatabase(true);
                        break;
                    default:
                        // Any other action value does nothing.
                        return;
                }
            }
            catch (Exception e)
            {
                log.Warning("LocalDatabaseDumper.Execute(LocalDatabaseAction action) error", e);
            }
        }

        /// <summary>
        /// The task list is copied with ToArray before deleting, so deletions do not change the
        /// query being walked. Only tasks in the current organization scope are removed.
        /// </summary>
        private void DropDatabase()
        {
            needReloadAllData = true;
            var tasks = scope.Select<SynchronizationTaskEntity>().ToArray();
            foreach (var task in tasks)
                scope.Delete(task);
            var action = new GoToFullscreenActionResult(typeof(DatabaseUpgradeViewModel), ScreenHistory.Reset);
            executor.Execute(action);
        }
        
        /// <summary>
        /// Does nothing when there is no database file, and then no drop happens either.
        /// </summary>
        private async Task UploadDatabase(bool dropDatabase)
        {
            if (databaseFileManager.Exist)
            {
                using (var dbStream = databaseFileManager.OpenReadStream())
                {
                    // The whole file is read into memory and sent as one array.
                    var bytes = dbStream.ReadToEnd();
                    await databaseUploadApi.UploadFile(bytes);
                    // The drop follows only a completed upload, so a failed upload leaves the data
                    // and tasks in place.
                    if (dropDatabase)
                    {
                        DropDatabase();
                    }
                }
            }
        }
    }
}
