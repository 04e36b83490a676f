/*
 * Finishes a login after the server has authenticated the user and picks the first screen to show.
 * Complete begins the session, records the login, sends a login metric without waiting for it and
 * refreshes the organization list from the server. With no organizations it returns an error; with
 * more than one it opens organization selection. With exactly one it selects that organization,
 * then chooses among the database upgrade, the entry screen and first PIN setup. Result carries
 * either the chosen navigation or the error text.
 */
using System.Linq;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.MainScreen;
using Kontur.Elba.Mobile.Core.Business.OrganizationSelection;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.PushNotifications;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Storage.DatabaseUpgrade;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.Core.Business.Login
{
    public class LoginCompleter
    {
        private readonly Session session;
        private readonly IInstallationHistory installationHistory;
        private readonly OrganizationSelectionService organizationSelectionService;
        private readonly IDatabase database;
        private readonly IDatabaseUpgradeService databaseUpgradeService;
        private readonly Gateway gateway;
        private readonly UtmMetricsService utmMetricsService;
        private readonly PushNotificationsSettingsStore pushNotificationDataService;

        public LoginCompleter(Session session, IInstallationHistory installationHistory, 
            OrganizationSelectionService organizationSelectionService, IDatabase database,
            IDatabaseUpgradeService databaseUpgradeService, Gateway gateway, UtmMetricsService utmMetricsService,
            PushNotificationsSettingsStore pushNotificationDataService)
        {
            this.session = session;
            this.installationHistory = installationHistory;
            this.organizationSelectionService = organizationSelectionService;
            this.database = database;
            this.databaseUpgradeService = databaseUpgradeService;
            this.gateway = gateway;
            this.utmMetricsService = utmMetricsService;
            this.pushNotificationDataService = pushNotificationDataService;
        }

        /// <summary>
        /// When Success is true only ActionResult is set; when it is false only Error is set.
        /// </summary>
        public class Result
        {
            public IActionResult ActionResult { get; set; }
            public bool Success { get; set; }
            public string Error { get; set; }
        }

        public async Task<Result> Complete(AuthenticationContext authenticationContext, string login)
        {
            // The session and the login record stay in place even when the method later returns
            // the "no organizations" error.
            session.Begin(authenticationContext);
            installationHistory.UserLoggedIn(login);
            // The metric is sent without waiting for it here.
            utmMetricsService.SendUserRegisteredOrLogined(UtmMetricsService.LoginOrRegister.Login, authenticationContext?.UserId).FireAndForget();
            await organizationSelectionService.UpdateListFromServer();
            var list = organizationSelectionService.GetList();
            // The list was just refreshed from the server, so an empty list means the account has
            // no organizations.
            if (!list.Any())
            {
                return Error("Вы ещё не создали ни одной организации");
            }
            if (authenticationContext.IsManager()) // для бухгалтеров не нужны какие-либо нотификации
            {
                pushNotificationDataService.Modify(x => x.OnceShowedFirstTurnOnWindow = true);
                pushNotificationDataService.Modify(x => x.PushUserDeclined = true);
            }
            // Only the single-organization case reaches the checks below. With two or more, the
            // user picks one on a selection screen opened in first-login mode with history reset.
            if (list.Length == 1)
            {
                organizationSelectionService.Change(list.First().Id);
            }
            else
            {
                return Success(ElbaViewModel.GoTo<OrganizationSelectionViewModel, OrganizationSelectionViewModel.InputMode>(OrganizationSelectionViewModel.InputMode.FirstLogin, ScreenHistory.Reset));
            }
            // Looks up the organization from the authentication context, not the one just picked
            // from the list. If it is missing locally or a PIN must be set on this login, the PIN
            // setup screen is opened instead.
            if (database.GetByIdOrDefault<Organization>(authenticationContext.OrganizationId) != null && !installationHistory.RequirePinCodeSetOnNextLogin)
            {
                // A pending database upgrade takes priority over the entry screen.
                return Success(databaseUpgradeService.NeedToUpgrade() ?
                        ElbaViewModel.GoTo<DatabaseUpgradeViewModel>(ScreenHistory.Reset) :
                        new GoToFullscreenActionResult(gateway.GetEntryModel(true), ScreenHistory.Reset)
                    );
            }
            // The first InitData argument is false here, while LoginToDemoViewModel passes true
            // for the same type.
            return Success(
                ElbaViewModel.GoTo<Requisites.PinCodeFirstSetViewModel, Welcome.FirstLoginCompleteViewModel.InitData>(
                    new Welcome.FirstLoginCompleteViewModel.InitData(false, userType: authenticationContext.UserType), ScreenHistory.Reset)
            );
        }

        /// <summary>
        /// Builds a successful Result, leaving Error null.
        /// </summary>
        private Result Success(IActionResult actionResult)
        {
            return new Result()
            {
                Success = true,
                ActionResult = actionResult
            };
        }

        /// <summary>
        /// Builds a failed Result, leaving ActionResult null.
        /// </summary>
        private Result Error(string errorText)
        {
            return new Result()
            {
                Success = false,
                Error = errorText
            };
        }
    }
}
