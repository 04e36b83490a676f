/*
 * Starts demo mode for either of two legal forms. Both buttons go through Register, which shows
 * the loader, disables back navigation, waits for the demo registration and then opens the
 * first-login-complete screen with history reset. Its finally block restores the loader and back
 * button whether registration succeeds or throws, and any exception reaches the caller.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.Core.Business.Login
{
    public class LoginToDemoViewModel :  ElbaViewModel
    {
        private readonly DemoLoginService demoLoginService;

        public class Input
        {
            public string Login { get; set; }
            public string Password { get; set; }
            public MobileDocumentType DocumentType { get; set; }
        }

        public override string Title => "Демоверсия";
        public override bool CanPinCoded => false;
        /// <summary>
        /// The view supplies these delegates. They are invoked with null checks, so if they are
        /// unset only the loader changes.
        /// </summary>
        public Action DisableBackButton { get; set; }
        public Action EnableBackButton { get; set; }

        public LoginToDemoViewModel(DemoLoginService demoLoginService)
        {
            this.demoLoginService = demoLoginService;
            ShowLoader = false;
        }

        public bool ShowLoader { get; set; }
        /// <summary>
        /// Disables the buttons while ShowLoader is true, so a second registration cannot be
        /// started by tapping.
        /// </summary>
        public bool ButtonsEnabled => !ShowLoader;

        public Task<IActionResult> RegisterIp()
        {
            // Sends the ForIndividual legal form to Register.
            return Register(MobileLegalFormType.ForIndividual);
        }

        public Task<IActionResult> RegisterUl()
        {
            // Sends the Legal form to Register.
            return Register(MobileLegalFormType.Legal);
        }


        private async Task<IActionResult> Register(MobileLegalFormType legalForm)
        {
            ShowLoader = true;
            DisableBackButton?.Invoke();
            try
            {
                var result = await demoLoginService.RegisterDemoAsync(legalForm);
                // The user type comes from the new demo context, and passing true in InitData
                // marks this path apart from LoginCompleter's false.
                return new GoToActionResult(typeof(Welcome.FirstLoginCompleteViewModel), ScreenHistory.Reset,
                    new Welcome.FirstLoginCompleteViewModel.InitData(true, userType:result.UserType));
            }
            finally
            {
                // Runs on success and on failure, so the back button is never left disabled.
                EnableBackButton?.Invoke();
                ShowLoader = false;
            }
        }
    }
}
