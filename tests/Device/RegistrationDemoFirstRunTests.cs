using System;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Xunit;
using static Tests.Device.Steps;

namespace Tests.Device
{
    /// <summary>
    /// Registration, the demo and the first run after login or registration, from the program's start, then
    /// the rules they rest on.
    /// </summary>
    [Collection(DeviceCollection.Name)]
    public class RegistrationDemoFirstRunTests
    {
        /// <summary>
        /// A new user registers an ИП; the stand-in then holds a real (not demo) account with one organization of that
        /// legal form, and the app goes on to set the PIN.
        /// </summary>
        [Fact]
        public void RegisteringAnIpCreatesTheAccountWithAnIpOrganization()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                var screen = OpenLegalFormSelection(device, "new-ip@test.ru");
                Assert.StartsWith("Screen: SelectLegalFormAndRegisterUserActivity", screen);

                screen = device.Do("tap LegalFormSelection_IpButton");

                Assert.StartsWith("Screen: PinCodeFirstSetActivity", screen);
                Assert.Contains("topText TextView \"Придумайте код для входа\"", screen);
                var account = device.Server.GetAccount("new-ip@test.ru");
                Assert.False(account.Demo);
                Assert.Equal(MobileLegalFormType.IP, Assert.Single(account.Organizations).LegalForm);
            }
        }

        /// <summary>
        /// The demo of an ООО makes a demo account with an ООО organization and, after the welcome screen, opens the
        /// dashboard in demo mode.
        /// </summary>
        [Fact]
        public void DemoOfAnOooOpensTheDashboardInDemoMode()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                device.Do("tap registrationDemoButton");

                var screen = device.Do("tap ul_button");

                Assert.StartsWith("Screen: FirstLoginCompleteActivity", screen);
                var account = Assert.Single(device.Server.GetAccounts());
                Assert.True(account.Demo);
                Assert.Equal(MobileLegalFormType.UL, Assert.Single(account.Organizations).LegalForm);

                screen = device.Do("tap FirstLoginComplete_NextButton");

                Assert.StartsWith("Screen: MainPageTabbedActivity", screen);
                Assert.Contains("rlDashboardFragment BottomNavigationItemView selected", screen);
                Assert.Contains("appBarDemoRegisterSpecialTextView SpecialTextView \"Вы в демоверсии", screen);
            }
        }

        /// <summary>
        /// The demo works as the user the server made for it: a what's-new item the server holds as read for that user
        /// comes in the first download and counts as read on the "Ещё" tab.
        /// </summary>
        [Fact]
        public void DemoKeepsWhatTheFirstDownloadBringsForItsUser()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                var server = device.Server;
                server.HoldCalls("MobileGetUpdates");
                device.CommandTimeout = TimeSpan.FromMilliseconds(500);
                device.Do("tap registrationDemoButton");
                device.Do("tap ip_button");
                lock (server.State)
                    server.State.Entities.SaveWhatsNewItemState(Assert.Single(server.State.Accounts.All).UserId,
                        new MobileWhatsNewItemState { WhatsNewId = new Guid("56c17bab-ce7a-4d48-9579-0d118fe93356"), IsRead = true });
                server.ReleaseCalls("MobileGetUpdates");
                device.CommandTimeout = TimeSpan.FromSeconds(15);
                device.Do("wait");
                Assert.StartsWith("Screen: MainPageTabbedActivity", device.Do("tap FirstLoginComplete_NextButton"));

                var screen = device.Do("tap rlMorePagesFragment");

                Assert.Contains("counter TextView \"16\"", screen);
            }
        }

        /// <summary>
        /// The first login on this phone sets the PIN, shows the welcome screen, waits on the first full download while
        /// the network is slow, and ends on the dashboard of the organization that download brought.
        /// </summary>
        [Fact]
        public void FirstLoginSetsThePinDownloadsEverythingAndOpensTheDashboard()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                var server = device.Server;
                lock (server.State)
                {
                    var account = server.State.Accounts.Create("first-run@test.ru", Password, demo: false);
                    server.State.Organizations.Create(account, MobileLegalFormType.UL).Data.OrganizationShortName = "ООО Ромашка";
                }
                server.HoldCalls("MobileGetUpdates");
                device.CommandTimeout = TimeSpan.FromMilliseconds(500);

                // While the download is held the app stays busy, and the runner puts its busy note above each screen.
                var screen = LogIn(device, "first-run@test.ru");
                Assert.Contains("Screen: PinCodeFirstSetActivity", screen);
                screen = EnterPin(device, "1234");
                Assert.Contains("topText TextView \"Повторите код\"", screen);
                screen = EnterPin(device, "1234");
                Assert.Contains("Screen: FirstLoginCompleteActivity", screen);
                screen = device.Do("tap FirstLoginComplete_NextButton");
                Assert.Contains("Screen: FirstLoadDataAfterLoginActivity", screen);

                server.ReleaseCalls("MobileGetUpdates");
                device.CommandTimeout = TimeSpan.FromSeconds(15);
                screen = device.Do("wait");
                Assert.StartsWith("Screen: TurnOnPushNotificationsFirstTimeActivity", screen);
                screen = device.Do("tap skipTurnOnPushButton");

                Assert.StartsWith("Screen: MainPageTabbedActivity \"ООО Ромашка\"", screen);
                Assert.Contains("rlDashboardFragment BottomNavigationItemView selected", screen);
                Assert.Contains("have_not_anything_setinn_button Button", screen);
            }
        }

        // ---- the rules these jobs rest on ----

        /// <summary>
        /// The registration form checks the e-mail's form and the password's length itself, each on its own, and stays on
        /// the form.
        /// </summary>
        [Fact]
        public void RegistrationRefusesABadEmailAndAShortPassword()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                device.Do("tap registrationButton");
                device.Do("type SignInPage_LoginEdit new-user.test.ru");
                device.Do("type SignInPage_PasswordEdit 12345");

                var screen = device.Do("tap RegistrationPage_Registration_Button");

                Assert.StartsWith("Screen: RegistrationActivity", screen);
                Assert.Contains("SignInPage_ErrorMessage TextView \"Некорректный Email\\nПароль должен быть не короче 6 символов\"", screen);

                device.Do("type SignInPage_LoginEdit new-user@test.ru");
                screen = device.Do("tap RegistrationPage_Registration_Button");

                Assert.StartsWith("Screen: RegistrationActivity", screen);
                Assert.Contains("SignInPage_ErrorMessage TextView \"Пароль должен быть не короче 6 символов\"", screen);
                Assert.Empty(device.Server.GetAccounts());
            }
        }

        /// <summary>An e-mail the server already has cannot be registered again; both fields show why.</summary>
        [Fact]
        public void RegistrationRefusesAnEmailThatIsTaken()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                lock (device.Server.State)
                    device.Server.State.Accounts.Create("taken@test.ru", "other-password", demo: false);

                var screen = OpenLegalFormSelection(device, "taken@test.ru");

                Assert.StartsWith("Screen: RegistrationActivity", screen);
                Assert.Contains("Fragment_SignIn_LoginView SpecialTextInputLayout error=", screen);
                Assert.Contains("Fragment_SignIn_PasswordView SpecialTextInputLayout error=", screen);
                Assert.Contains("SignInPage_ErrorMessage TextView \"Пользователь с таким email\\nуже существует\"", screen);
                Assert.Single(device.Server.GetAccounts());
            }
        }

        /// <summary>
        /// On the first PIN set, a confirmation that differs from the first entry sets no PIN and starts over from the
        /// first entry; a matching pair then goes on.
        /// </summary>
        [Fact]
        public void FirstPinConfirmationThatDiffersStartsOver()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                OpenLegalFormSelection(device, "pin@test.ru");
                device.Do("tap LegalFormSelection_UlButton");
                EnterPin(device, "1234");

                var screen = EnterPin(device, "5678");

                Assert.StartsWith("Screen: PinCodeFirstSetActivity", screen);
                Assert.Contains("topText TextView \"Придумайте код для входа\"", screen);

                screen = EnterPin(device, "5678");
                Assert.StartsWith("Screen: PinCodeFirstSetActivity", screen);
                Assert.Contains("topText TextView \"Повторите код\"", screen);
                screen = EnterPin(device, "5678");
                Assert.StartsWith("Screen: FirstLoginCompleteActivity", screen);
            }
        }
    }
}
