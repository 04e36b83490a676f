/*
 * Decides which screen the app opens with and returns that screen's view-model Type. It bases the
 * choice on the restored session, the installation history, the stored organization, the database
 * state and the pin-code setting. A returning user who logged in before, has an organization and
 * is not in demo mode may first be sent to the push-notifications prompt. Without a session, the
 * database is initialized if no schema is persisted, and prelogin follows. With a session, a
 * needed database upgrade comes first; then the dashboard path, where GetDashboarViewModel adds
 * the pin-code step, or prelogin.
 */
using System;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Business;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.Business.MainScreen;
using Kontur.Elba.Mobile.Core.Business.Push;
using Kontur.Elba.Mobile.Core.Business.Requisites;
using Kontur.Elba.Mobile.Core.Business.Login;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Infrastructure.PinCode;
using Kontur.Elba.Mobile.Core.PushNotifications;
using Kontur.Elba.Mobile.Core.Storage.DatabaseUpgrade;

namespace Kontur.Elba.Mobile.Core
{
    public class Gateway
    {
        private readonly IInstallationHistory installationHistory;
        private readonly IPushNotificationService pushNotificationService;
        private readonly IDocumentsQueries documentsQueries;
        private readonly Session session;
        private readonly OrganizationRepository organizationRepository;
        private readonly IDatabaseUpgradeService databaseUpgradeService;
        private readonly IDatabaseSchema databaseSchema;
        private readonly PinCodeSettingsStore pinCodeSettingsStore;

        public Gateway(IInstallationHistory installationHistory,
            IDocumentsQueries documentsQueries,
            Session session,
            OrganizationRepository organizationRepository,
            IDatabaseUpgradeService databaseUpgradeService,
            IPushNotificationService pushNotificationService,
            IDatabaseSchema databaseSchema,
            PinCodeSettingsStore pinCodeSettingsStore)
        {
            this.installationHistory = installationHistory;
            this.documentsQueries = documentsQueries;
            this.session = session;
            this.organizationRepository = organizationRepository;
            this.databaseUpgradeService = databaseUpgradeService;
            this.pushNotificationService = pushNotificationService;
            this.databaseSchema = databaseSchema;
            this.pinCodeSettingsStore = pinCodeSettingsStore;
        }

        /// <param name="userLoginnedJustNow">
        /// Если true, ввод пинкода будет пропущен,
        /// т.е. пинкод был введен только что на форме логина.
        /// </param>
        public Type GetEntryModel(bool userLoginnedJustNow = false)
        {
            // A successful restore is what marks the user as returning, and only then is the
            // push-notifications prompt considered.
            var isUserReturningToApplication = session.TryRestore();

            if (isUserReturningToApplication)
            {
                var needToShowPushNotificationsScreen = pushNotificationService.NeedToShowPushNotificationsScreen();
                // All four must hold: the service asks for the prompt, the user logged in before,
                // an organization is stored and demo mode is off.
                if (needToShowPushNotificationsScreen &&
                    installationHistory.LoggedInAtLeastOnce &&
                    organizationRepository.Get() != null &&
                    !installationHistory.DemoMode)
                {
                    return typeof(TurnOnPushNotificationsFirstTimeViewModel);
                }
            }

            // The session is restored again here, and this result alone drives every remaining
            // step.
            var sessionRestored = session.TryRestore();
            if (!sessionRestored)
            {
                // An empty persisted schema means a fresh database, so it is upgraded and its
                // schema saved right here, without showing the upgrade screen.
                if (databaseSchema.GetPersistedTableSchemas().IsEmpty())
                {
                    databaseUpgradeService.Upgrade();
                    databaseUpgradeService.PersistSchema();
                }
                return typeof(PreloginViewModel);
            }

            if (installationHistory.LoggedInAtLeastOnce)
            {
                if (organizationRepository.Get() != null)
                {
                    // A pending upgrade takes priority over both the dashboard and the pin-code
                    // screen.
                    if (databaseUpgradeService.NeedToUpgrade())
                        return typeof(DatabaseUpgradeViewModel);

                    return GetDashboarViewModel(userLoginnedJustNow);
                }
                // A user who logged in before but has no stored organization has the session ended
                // and goes back to prelogin.
                session.End();
                return typeof(PreloginViewModel);
            }

            // This path is reached with a restored session for a user who never logged in.
            if (databaseUpgradeService.NeedToUpgrade())
                return typeof(DatabaseUpgradeViewModel);

            // Example: no outgoing documents and the free limit not reached gives prelogin; a
            // single outgoing document, or the limit reached before login, opens the dashboard
            // instead.
            bool needToShowPrelogin = !documentsQueries.IsHaveAnyDocs(DocumentsQuerieMode.Outcoming) && !installationHistory.FreeDocumentLimitReachedBeforeLogin;

            return needToShowPrelogin ? typeof(PreloginViewModel) : GetDashboarViewModel(userLoginnedJustNow);
        }

        private Type GetDashboarViewModel(bool userLoginnedJustNow)
        {
            if (userLoginnedJustNow)
                return typeof(MainPageTabbedModel);

            var needCheckPinCode = pinCodeSettingsStore.IsTurnedOn();

            // The pin screen shows only when the pin code is on, demo mode is off and the user did
            // not just log in.
            if (needCheckPinCode && !installationHistory.DemoMode)
                return typeof(PinCodeEnterViewModel);

            return typeof(MainPageTabbedModel);
        }
    }
}
