/*
 * Upgrades the local database, then pulls server data and writes each reported completion value
 * into the bindable Progress property. If both steps succeed, it persists the schema and opens the
 * entry screen with history reset. If the pull reports no network, the user is logged out and sent
 * to the pre-login screen with a no-connection alert. Any other exception is logged, shown in a
 * dialog, and ends the same way: logout, then the pre-login screen with a generic error alert.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core;
using Kontur.Elba.Mobile.Core.Api.Updates;
using Kontur.Elba.Mobile.Core.Async;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Storage.DatabaseUpgrade;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;

namespace Kontur.Elba.Mobile.Core.Business
{
    public class DatabaseUpgradeViewModel : ElbaViewModel, IAsynchronousModel
    {
        public override bool CanPinCoded { get { return false; } }

        private readonly IDialogs dialogs;
        private readonly ILog log;
        private readonly Gateway gateway;
        private readonly IServer server;
        private readonly IDatabaseUpgradeService databaseUpgradeService;
        private readonly PreloginScreenHelper preloginScreenHelper;
        private readonly LogoutHelper logoutHelper;

        public DatabaseUpgradeViewModel(
            IDialogs dialogs,
            ILog log,
            Gateway gateway,
            IServer server,
            IDatabaseUpgradeService databaseUpgradeService,
            PreloginScreenHelper preloginScreenHelper,
            LogoutHelper logoutHelper)
        {
            this.dialogs = dialogs;
            this.log = log;
            this.gateway = gateway;
            this.server = server;
            this.databaseUpgradeService = databaseUpgradeService;
            this.preloginScreenHelper = preloginScreenHelper;
            this.logoutHelper = logoutHelper;
        }

        public double Progress { get; private set; }

        /// <summary>
        /// The order matters. Upgrade runs before the pull, and PersistSchema runs only when
        /// neither step threw, because both catch blocks return before reaching it.
        /// </summary>
        public async Task<IActionResult> LoadDataAsync(System.Threading.CancellationToken? cancelation)
        {
            try
            {
                databaseUpgradeService.Upgrade();

                // The pull's completion values go through a ContextProgress, and its OnProgress
                // handler assigns them to Progress.
                var progress = new ContextProgress<double>();
                progress.OnProgress += completion => Progress = completion;

                await server.Pull(new ProgressPublisher(completion => progress.Report(completion)));
            }
            catch (NetworkUnavailableException)
            {
                // Logout runs before the navigation result is built, so the pre-login screen opens
                // with the session already ended.
                logoutHelper.Logout();
                return preloginScreenHelper.GoToAndReset(new AlertData
                {
                    Message = "Изменения сохранены в приложении и будут отражены в системе при обновлении данных",
                    Title = "Нет соединения с интернетом",
                });
            }
            catch (Exception ex)
            {
                // On a generic failure the user sees this message twice: in an immediate dialog
                // and again in the alert passed to the pre-login screen.
                dialogs.NewAlert().SetMessage("Что-то пошло не так. Попробуйте позже или напишите нам об ошибке.").Show();
                log.Warning("DatabaseUpgradeLoginViewModel Exception", ex);
                logoutHelper.Logout();
                return preloginScreenHelper.GoToAndReset(new AlertData
                {
                    Message = "Что-то пошло не так. Попробуйте позже или напишите нам об ошибке.",
                });
            }

            databaseUpgradeService.PersistSchema();

            // This is reached only after a successful upgrade and pull; the reset history leaves
            // no way back to this screen.
            return new GoToFullscreenActionResult(gateway.GetEntryModel(false), ScreenHistory.Reset);
        }
    }
}
