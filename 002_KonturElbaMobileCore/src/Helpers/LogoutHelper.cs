/*
 * Logs the user out. The demo login service and the push notification service are not injected:
 * the first logout call resolves them from the container and stores them in fields for later
 * calls. Logout first tells the server about the logout, but only outside demo mode, using the
 * user id from the stored settings. Then it runs four local steps in a fixed order: leave demo if
 * needed, reset the push token, end the session and cancel system notifications.
 * LogoutWithoutPushClearing runs only those four local steps.
 */
namespace Kontur.Elba.Mobile.Core.Helpers
{
    using System;

    using Kontur.Elba.Mobile.Core.Api.Authentication;
    using Kontur.Elba.Mobile.Core.ApplicationState;
    using Kontur.Elba.Mobile.Core.Business.Login;
    using Kontur.Elba.Mobile.Core.DomainModel;
    using Kontur.Elba.Mobile.Core.PushNotifications;
    using Kontur.Elba.Mobile.Core.Synchronization;

    using SimpleContainer;

    public class LogoutHelper
    {
        private readonly IAuthenticationApi authenticationApi;
        private readonly UserSettingsRepository userSettingsRepository;
        private readonly Session session;
        private readonly IContainer container;
        private readonly IBackgroundTask background;
        /// <summary>
        /// Set by the first Logout or LogoutWithoutPushClearing call and then reused;
        /// pushNotificationService below works the same way.
        /// </summary>
        private DemoLoginService demoLoginService;
        private IPushNotificationService pushNotificationService;
        private readonly ISystemPushNotifications systemPushNotifications;
        /// <summary>
        /// Lazy, so the installation history is created only when Logout first reads DemoMode.
        /// </summary>
        private readonly Lazy<IInstallationHistory> installationHistory;
        
        public LogoutHelper(IAuthenticationApi authenticationApi, UserSettingsRepository userSettingsRepository, Session session, IContainer container, IBackgroundTask background, ISystemPushNotifications systemPushNotifications, Lazy<IInstallationHistory> installationHistory)
        {
            this.systemPushNotifications = systemPushNotifications;
            this.installationHistory = installationHistory;
            this.authenticationApi = authenticationApi;
            this.userSettingsRepository = userSettingsRepository;
            this.session = session;
            this.container = container;
            this.background = background;
        }

        public void Logout()
        {
            if (this.demoLoginService == null)
            {
                this.demoLoginService = this.container.Get<DemoLoginService>();
            }
            if (this.pushNotificationService == null)
            {
                this.pushNotificationService = this.container.Get<IPushNotificationService>();
            }

            // Demo mode skips the server call, so only a real account is logged out remotely.
            if (!this.installationHistory.Value.DemoMode)
            {
                // The background registration lasts only for the server call and is disposed when
                // the call ends, whether it succeeds or not. Any exception from PushLogout or from
                // reading the settings is swallowed, so the local steps below still run.
                using (this.background.Register())
                    try
                    {
                        this.authenticationApi.PushLogout(this.userSettingsRepository.GetSettings().UserId);
                    }
                    catch (Exception)
                    {
                    }
            }
            this.demoLoginService.ExitFromDemoIfNeed();
            this.pushNotificationService.ResetTokenWithoutCommand();
            this.session.End();
            this.systemPushNotifications.CancellAllNotifications();
        }

        public void LogoutWithoutPushClearing()
        {
            if (this.demoLoginService == null)
            {
                this.demoLoginService = this.container.Get<DemoLoginService>();
            }
            if (this.pushNotificationService == null)
            {
                this.pushNotificationService = this.container.Get<IPushNotificationService>();
            }
            // Same local steps in the same order as Logout, but with no DemoMode check and no
            // PushLogout call to the server.
            this.demoLoginService.ExitFromDemoIfNeed();
            this.pushNotificationService.ResetTokenWithoutCommand();
            this.session.End();
            this.systemPushNotifications.CancellAllNotifications();
        }
    }
}
