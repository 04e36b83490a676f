/*
 * Finishes registration once the user picks a legal form. It signs out any current account,
 * creates the real account with the login and password passed from the previous screen, starts a
 * session and opens first PIN setup. Init must supply that input before either button action runs.
 * While the request runs, the loader disables the buttons and the view's back button is switched
 * off; both are restored whatever the outcome.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.Requisites;
using Kontur.Elba.Mobile.Core.Business.Welcome;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.Core.Business.Login
{
    public class SelectLegalFormAndRegisterUserViewModel : ElbaViewModel, IInitableModel<SelectLegalFormAndRegisterUserViewModel.Input>
    {
        public class Input
        {
            public string Login { get; set; }
            public string Password { get; set; }
            public MobileDocumentType DocumentType { get; set; }
        }

        private readonly ApplicationState.Session session;
        private readonly IInstallationHistory installationHistory;
        private readonly RegistrationService registrationService;
        private Input input;
        private readonly UtmMetricsService utmMetricsService;
        private readonly Core.Helpers.LogoutHelper logoutHelper;


        public override string Title => "";
        public override DemoRegistrationBlockMode DemoRegistrationBlockMode => DemoRegistrationBlockMode.Hidden;
        public override bool CanPinCoded => false;

        /// <summary>
        /// The view sets these actions; either may stay null, because both are invoked with null
        /// checks.
        /// </summary>
        public Action DisableBackButton { get; set; }
        public Action EnableBackButton { get; set; }
        public SelectLegalFormAndRegisterUserViewModel(
            ApplicationState.Session session,
            IInstallationHistory installationHistory,
            RegistrationService registrationService,
            UtmMetricsService utmMetricsService,
            Core.Helpers.LogoutHelper logoutHelper)
        {
            this.session = session;
            this.installationHistory = installationHistory;
            this.utmMetricsService = utmMetricsService;
            this.logoutHelper = logoutHelper;
            this.registrationService = registrationService;
        }

        public bool ShowLoader { get; set; }

        /// <summary>
        /// Buttons are off while the loader shows, so a second tap cannot start a second
        /// registration.
        /// </summary>
        public bool ButtonsEnabled => !ShowLoader;

        public void Init(Input theInput)
        {
            input = theInput;
            ShowLoader = false;
        }

		public Task<IActionResult> RegisterIp()
		{
			return Register(MobileLegalFormType.Ip);
		}

		public Task<IActionResult> RegisterUl()
		{
			return Register(MobileLegalFormType.Ul);
		}

		private async Task<IActionResult> Register(MobileLegalFormType legalForm)
		{
            ShowLoader = true;
            DisableBackButton?.Invoke();
            try
            {
                // Any previous login is cleared before the new account is created, so the session
                // that follows starts from a signed-out state.
                logoutHelper.Logout();
		        AuthenticationContext authenticationContext = await registrationService.RegisterNotDummyUser(legalForm, input.Login, input.Password);
                installationHistory.UserLoggedIn(input.Login);
                session.Begin(authenticationContext);

                // The registration metric is not awaited, so its send does not delay navigation.
                utmMetricsService.SendUserRegisteredOrLogined(
                        UtmMetricsService.LoginOrRegister.Register,
                        authenticationContext?.UserId
                    ).FireAndForget();

                // Resetting the screen history removes the registration screens, so back
                // navigation cannot return to them once PIN setup opens.
                return new GoToActionResult(typeof(PinCodeFirstSetViewModel), model: new FirstLoginCompleteViewModel.InitData(true, authenticationContext?.UserType), screenHistory: ScreenHistory.Reset);
            }
            finally
            {
                // There is no catch, so a failed registration reaches the caller after these lines
                // restore the back button and the buttons.
                EnableBackButton?.Invoke();
                ShowLoader = false;
            }
        }
    }
}
