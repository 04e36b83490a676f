using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using StubServer;
using Xunit;
using static Tests.Device.Steps;

namespace Tests.Device
{
    /// <summary>
    /// Choosing and switching the organization and locking the app with a PIN, from the program's start, then
    /// the rules the PIN lock rests on.
    /// </summary>
    [Collection(DeviceCollection.Name)]
    public class OrganizationAndPinTests
    {
        private const string Pin = "1234";

        /// <summary>
        /// An account with two organizations logs in, picks the first on the selection screen and goes through the
        /// first run to its dashboard; from the More tab it then switches to the second, which the app had not downloaded
        /// yet: the switch downloads it and the main screen shows it.
        /// </summary>
        [Fact]
        public void LoginWithTwoOrganizationsAsksWhichOneAndMoreSwitchesToTheOther()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                var server = device.Server;
                lock (server.State)
                {
                    var account = server.State.Accounts.Create("two@test.ru", Password, demo: false);
                    server.State.Organizations.Create(account, MobileLegalFormType.UL).Data.OrganizationShortName = "ООО Ромашка";
                    server.State.Organizations.Create(account, MobileLegalFormType.UL).Data.OrganizationShortName = "ООО Лютик";
                }

                var screen = LogIn(device, "two@test.ru");

                Assert.StartsWith("Screen: OrganizationSelectionActivity \"Организации\"", screen);
                Assert.Contains("#0 - LinearLayout\n      CaptionTextView TextView \"ООО Ромашка\"", screen);
                Assert.Contains("#1 - LinearLayout\n      CaptionTextView TextView \"ООО Лютик\"", screen);

                screen = device.Do("item OrganizationsRecyclerView 0");
                Assert.StartsWith("Screen: PinCodeFirstSetActivity", screen);
                device.Do("tap skipStepButton");
                device.Do("tap FirstLoginComplete_NextButton");
                screen = device.Do("tap skipTurnOnPushButton");
                Assert.StartsWith("Screen: MainPageTabbedActivity \"ООО Ромашка\"", screen);

                device.Do("tap rlMorePagesFragment");
                screen = device.Do("tap ChangeOrganizationButton");
                Assert.StartsWith("Screen: OrganizationSelectionActivity", screen);
                Assert.Contains("Back stack: MainPageTabbedActivity > OrganizationSelectionActivity", screen);

                screen = device.Do("item OrganizationsRecyclerView 1");

                Assert.StartsWith("Screen: MainPageTabbedActivity \"Ещё\"", screen);
                Assert.DoesNotContain("Back stack:", screen);
                Assert.Contains("elba_action_bar_screen_organization_subtitle TextView \"ООО Лютик\"", screen);
                Assert.StartsWith("Screen: MainPageTabbedActivity \"ООО Лютик\"", device.Do("tap rlDashboardFragment"));
            }
        }

        /// <summary>
        /// A PIN set in Settings → "Код на вход" is asked for when the app comes back from the background, and the
        /// right PIN returns to the screen the user left; on the next start of the app it is asked for once, before the
        /// main screen.
        /// </summary>
        [Fact]
        public void PinSetInSettingsIsAskedOnReturnAndOnTheNextStart()
        {
            var data = NewDataFolder();
            using (BackendServer.Start(StubServer.Program.DefaultPort))
            {
                using (var device = DeviceRunner.Device.Launch(data, startServer: false))
                {
                    RegisterAndOpenMainScreen(device, "pin-lock@test.ru");
                    device.Do("tap rlMorePagesFragment");
                    device.Do("tap SettingsButton");
                    device.Do("tap pincode_button");

                    var screen = device.Do("tap pincode_turned_on_switch");
                    Assert.StartsWith("Screen: PinCodeSetActivity", screen);
                    Assert.Contains("topText TextView \"Введите код\"", screen);
                    screen = EnterPin(device, Pin);
                    Assert.Contains("topText TextView \"Повторите код\"", screen);
                    screen = EnterPin(device, Pin);
                    Assert.StartsWith("Screen: PinSettingsActivity \"Код на вход\"", screen);
                    Assert.Contains("pincode_turned_on_switch WithoutNotifySwitchCompat [x]", screen);

                    device.Do("home");
                    screen = device.Do("open");

                    Assert.StartsWith("Screen: PinCodeEnterActivity", screen);
                    Assert.Contains("topText TextView \"Введите код\"", screen);

                    screen = EnterPin(device, Pin);

                    Assert.StartsWith("Screen: PinSettingsActivity \"Код на вход\"", screen);
                    Assert.Contains("Back stack: MainPageTabbedActivity > SettingsActivity > PinSettingsActivity\n", screen);
                }

                using (var device = DeviceRunner.Device.Launch(data, startServer: false))
                {
                    Assert.StartsWith("Screen: PinCodeEnterActivity", device.Screen);

                    var screen = EnterPin(device, Pin);

                    Assert.StartsWith("Screen: MainPageTabbedActivity", screen);
                    Assert.DoesNotContain("Back stack:", screen);
                }
            }
        }

        // ---- the rules the PIN lock rests on ----

        /// <summary>
        /// A wrong PIN says so, every later one counts down the attempts left (of five), and the right PIN still unlocks
        /// after four wrong ones.
        /// </summary>
        [Fact]
        public void WrongPinShowsTheAttemptsLeft()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                LockWithPin(device, "wrong-pin@test.ru");

                Assert.Contains("topText TextView \"Неправильный код\"", EnterPin(device, "9999"));
                Assert.Contains("topText TextView \"Осталось 3 попытки\"", EnterPin(device, "9999"));
                Assert.Contains("topText TextView \"Осталось 2 попытки\"", EnterPin(device, "9999"));
                var screen = EnterPin(device, "9999");
                Assert.StartsWith("Screen: PinCodeEnterActivity", screen);
                Assert.Contains("topText TextView \"Осталась 1 попытка\"", screen);

                screen = EnterPin(device, Pin);

                Assert.StartsWith("Screen: PinSettingsActivity", screen);
            }
        }

        /// <summary>
        /// The fifth wrong PIN logs out on the phone: the welcome screen alone, no PIN asked on the next start, and the
        /// next login has to set a new PIN before anything else.
        /// </summary>
        [Fact]
        public void FiveWrongPinsLogOut()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                LockWithPin(device, "five-wrong@test.ru");
                for (int i = 0; i < 4; i++)
                    EnterPin(device, "9999");

                var screen = EnterPin(device, "9999");

                Assert.StartsWith("Screen: PreloginActivity\n", screen);
                Assert.DoesNotContain("Back stack:", screen);

                device.Do("home");
                Assert.StartsWith("Screen: PreloginActivity\n", device.Do("open"));
                screen = LogIn(device, "five-wrong@test.ru");

                Assert.StartsWith("Screen: PinCodeFirstSetActivity", screen);
                Assert.Contains("topText TextView \"Придумайте код для входа\"", screen);
            }
        }

        /// <summary>
        /// A forgotten PIN is reset only by the account's own e-mail and password: a wrong password keeps the lock, the
        /// right one drops the old PIN and asks for a new one.
        /// </summary>
        [Fact]
        public void ForgottenPinIsResetOnlyWithTheAccountsPassword()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                LockWithPin(device, "forgot@test.ru");
                var screen = device.Do("tap resetPasswordStart");
                Assert.StartsWith("Screen: PinCodeRecoveryActivity \"Сброс кода\"", screen);
                device.Do("type loginEditText forgot@test.ru");
                device.Do("type passwordEditText wrong-password");

                screen = device.Do("tap loginButton");

                Assert.StartsWith("Screen: PinCodeRecoveryActivity", screen);
                Assert.Contains("errorlist_error_text TextView \"Неверная почта или пароль\"", screen);

                device.Do("type passwordEditText " + Password);
                screen = device.Do("tap loginButton");

                Assert.StartsWith("Screen: PinCodeFirstSetActivity", screen);
                Assert.DoesNotContain("Back stack:", screen);
                Assert.Contains("topText TextView \"Придумайте код для входа\"", screen);
            }
        }

        /// <summary>
        /// Registers an ИП with the e-mail, skips the first-run PIN and the push offer, and stays on the dashboard.
        /// </summary>
        private static void RegisterAndOpenMainScreen(DeviceRunner.Device device, string email)
        {
            OpenLegalFormSelection(device, email);
            device.Do("tap LegalFormSelection_IpButton");
            device.Do("tap skipStepButton");
            Assert.StartsWith("Screen: MainPageTabbedActivity", FinishFirstRun(device));
        }

        /// <summary>
        /// A registered user sets the PIN in Settings, sends the app to the background and opens it again: the PIN screen.
        /// </summary>
        private static void LockWithPin(DeviceRunner.Device device, string email)
        {
            RegisterAndOpenMainScreen(device, email);
            device.Do("tap rlMorePagesFragment");
            device.Do("tap SettingsButton");
            device.Do("tap pincode_button");
            device.Do("tap pincode_turned_on_switch");
            EnterPin(device, Pin);
            EnterPin(device, Pin);
            device.Do("home");
            var screen = device.Do("open");
            Assert.StartsWith("Screen: PinCodeEnterActivity", screen);
        }
    }
}
