/*
 * Switches the app into and out of demo mode. RegisterDemoAsync registers a demo user with data
 * for the chosen legal form, records the login under the shared demo address, sets the demo flag
 * and starts a session with the returned context. ExitFromDemoIfNeed does nothing unless the demo
 * flag is set; otherwise it clears the flag and the remembered login.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;

namespace Kontur.Elba.Mobile.Core.Business.Login
{
    public class DemoLoginService
    {
        private readonly RegistrationService registrationService;
        private readonly IInstallationHistory installationHistory;
        private readonly Session session;

        public DemoLoginService(RegistrationService registrationService, IInstallationHistory installationHistory, Session session)
        {
            this.registrationService = registrationService;
            this.installationHistory = installationHistory;
            this.session = session;
        }

        /// <summary>
        /// The same login is recorded for every demo registration, whatever legal form is chosen.
        /// </summary>
        public static string DemoEmail = "demo@test.ru";

        public async Task<AuthenticationContext> RegisterDemoAsync(MobileLegalFormType legalForm)
        {
            // Registration runs first, so if it throws, no history is written and no session
            // starts.
            var context = await registrationService.RegisterDemoUserWithData(legalForm);
            installationHistory.UserLoggedIn(DemoEmail);
            installationHistory.DemoMode = true;
            session.Begin(context);
            return context;
        }

        public void ExitFromDemoIfNeed()
        {
            if (!installationHistory.DemoMode)
                return;
            installationHistory.DemoMode = false;
            // LoginViewModel prefills its login field from LastAccessLogin, so clearing it keeps
            // the demo address out of the real login form.
            installationHistory.LastAccessLogin = "";
        }
    }
}
