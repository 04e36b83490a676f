using System.Linq;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using StubServer;
using Xunit;
using static Tests.Device.Steps;

namespace Tests.Device
{
    /// <summary>
    /// The second factor of a login (SMS code, push to a trusted phone), answering a login made on another device
    /// and recovering a forgotten password, from the program's start; then the rules of a wrong SMS code and a
    /// rejected push.
    /// </summary>
    [Collection(DeviceCollection.Name)]
    public class SecondFactorPushRecoveryTests
    {
        /// <summary>
        /// The second factor by SMS: the login asks for the code the server sent, and the right code finishes the login (first-run PIN).
        /// </summary>
        [Fact]
        public void SmsCodeFinishesTheLogin()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                AddAccount(device.Server, "sms@test.ru");
                device.Server.SetSecondFactor("sms@test.ru", MobileTwoFactorAuthenticationType.SMS, null);

                Assert.StartsWith("Screen: SmsCodeEnterActivity", LogIn(device, "sms@test.ru"));
                device.Do("type EnterSMSCode_CodeView " + device.Server.GetSmsCode("sms@test.ru"));
                var screen = device.Do("tap EnterSMSCode_LoginButton");

                Assert.StartsWith("Screen: PinCodeFirstSetActivity", screen);
                Assert.Null(device.Server.GetSmsCode("sms@test.ru"));
            }
        }

        /// <summary>
        /// The second factor by push: the phone waits for the trusted phone, the user says the push did not come, the trusted phone
        /// approves meanwhile; both waiting screens see it, the phone offers to take the pushes itself, and once the first
        /// run is through the backend counts this phone among those that confirm logins.
        /// </summary>
        [Fact]
        public void PushApprovedOnTheTrustedPhoneFinishesTheLoginAndThisPhoneTakesThePushes()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                AddAccount(device.Server, "push@test.ru");
                device.Server.SetSecondFactor("push@test.ru", MobileTwoFactorAuthenticationType.Push, "Pixel 7");

                var screen = LogIn(device, "push@test.ru");
                Assert.StartsWith("Screen: PushLoginToThisDeviceActivity", screen);
                Assert.Contains("devicesListSpecialTextView SpecialTextView \"Pixel 7\"", screen);
                Assert.StartsWith("Screen: CantGetPushLoginToThisDeviceActivity", device.Do("tap notGetPushButton"));

                Assert.True(device.Server.AnswerPushSaga(device.Server.GetPendingPushSaga("push@test.ru"), true));
                screen = WaitFor(device, "sendToThisPhoneButton");
                Assert.StartsWith("Screen: PushLoginToThisDeviceActivity", screen);

                Assert.StartsWith("Screen: PinCodeFirstSetActivity", device.Do("tap sendToThisPhoneButton"));
                device.Do("tap skipStepButton");
                device.Do("tap FirstLoginComplete_NextButton");
                device.Do("wait");

                var pushDevices = device.Server.GetAccount("push@test.ru").PushAuthDevices;
                Assert.Equal(2, pushDevices.Length);
                Assert.Single(pushDevices, x => !x.StartsWith("other-device-"));
            }
        }

        /// <summary>
        /// A logged-in phone gets the push of a login on another device, the user opens it and approves; the backend
        /// sees the approval and the screen closes.
        /// </summary>
        [Fact]
        public void ApprovingALoginFromAnotherDeviceReachesTheBackend()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                AddAccount(device.Server, "trusted@test.ru");
                Assert.StartsWith("Screen: PinCodeFirstSetActivity", LogIn(device, "trusted@test.ru"));
                var attempt = device.Server.StartLoginFromAnotherDevice("trusted@test.ru", "UserLoginToOrganization");

                Assert.Contains("Notification 1: \"Запрос на вход\"", device.Push(attempt.Push.ToData()));
                Assert.StartsWith("Screen: PushLoginActivity", device.Do("notification 1"));
                var screen = WaitFor(device, "yesButton");
                Assert.Contains("mainTextView TextView \"Вы спрашиваете разрешение", screen);
                device.Do("tap yesButton");

                Assert.Equal(SagaState.Approved, device.Server.GetSagaState(attempt.SagaToken));
                Assert.StartsWith("Screen: PinCodeFirstSetActivity", WaitFor(device, "Screen: PinCodeFirstSetActivity"));
            }
        }

        /// <summary>
        /// From the login form to password recovery, the e-mail carried over; the backend takes it and the screen
        /// says where the letter went.
        /// </summary>
        [Fact]
        public void RecoveringAPasswordSaysWhereTheLetterWent()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                AddAccount(device.Server, "forgot@test.ru");
                device.Do("tap loginButton");
                device.Do("type loginEditText forgot@test.ru");

                var screen = device.Do("tap recover_password_button");
                Assert.StartsWith("Screen: RecoverPasswordActivity", screen);
                Assert.Contains("SignInPage_LoginEdit SpecialEditText \"forgot@test.ru\"", screen);
                screen = device.Do("tap ConfirmPassword_StartSession_Button");

                Assert.Contains("RecoverPassword_Text TextView \"Мы отправили вам письмо\\nна forgot@test.ru\"", screen);
                Assert.DoesNotContain("ConfirmPassword_StartSession_Button", screen);
            }
        }

        // ---- rules ----

        /// <summary>A wrong SMS code is refused: the server's text shows under the code, the phone stays on the code.</summary>
        [Fact]
        public void WrongSmsCodeShowsTheServerErrorAndKeepsTheCodeScreen()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                AddAccount(device.Server, "wrong-code@test.ru");
                device.Server.SetSecondFactor("wrong-code@test.ru", MobileTwoFactorAuthenticationType.SMS, null);
                LogIn(device, "wrong-code@test.ru");
                var code = device.Server.GetSmsCode("wrong-code@test.ru");

                device.Do("type EnterSMSCode_CodeView " + (code == "000000" ? "111111" : "000000"));
                var screen = device.Do("tap EnterSMSCode_LoginButton");

                Assert.StartsWith("Screen: SmsCodeEnterActivity", screen);
                Assert.Contains("EnterSMSCode_CodeView LabeledNumberEditText error=", screen);
                Assert.Contains("SignInPage_ErrorMessage TextView \"Неверный код\"", screen);
                Assert.Equal(code, device.Server.GetSmsCode("wrong-code@test.ru"));
            }
        }

        /// <summary>
        /// A push the trusted phone rejects ends the login: the waiting phone says so, and trying again starts over from
        /// the welcome screen.
        /// </summary>
        [Fact]
        public void PushRejectedOnTheTrustedPhoneEndsTheLogin()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                AddAccount(device.Server, "rejected@test.ru");
                device.Server.SetSecondFactor("rejected@test.ru", MobileTwoFactorAuthenticationType.Push, "Pixel 7");
                Assert.StartsWith("Screen: PushLoginToThisDeviceActivity", LogIn(device, "rejected@test.ru"));

                device.Server.AnswerPushSaga(device.Server.GetPendingPushSaga("rejected@test.ru"), false);
                var screen = WaitFor(device, "Screen: PushNotAcceptedFromTrustedDeviceActivity");
                Assert.Contains("tryAgainButton Button", screen);

                Assert.StartsWith("Screen: PreloginActivity", device.Do("tap tryAgainButton"));
            }
        }

        /// <summary>
        /// Rejecting a login from another device with the notification's "Нет": the backend sees the refusal, and the phone
        /// offers to change the password, which opens the web settings in place of that screen.
        /// </summary>
        [Fact]
        public void RejectingALoginFromAnotherDeviceReachesTheBackendAndOffersAPasswordChange()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                AddAccount(device.Server, "reject@test.ru");
                LogIn(device, "reject@test.ru");
                var attempt = device.Server.StartLoginFromAnotherDevice("reject@test.ru", "PushAuthRequest");
                Assert.Contains("actions: \"Нет\", \"Да, это я\"", device.Push(attempt.Push.ToData()));
                var notification = device.Screen.Split('\n').First(x => x.StartsWith("Notification ")).Split(' ', ':')[1];

                var screen = device.Do("notification " + notification + " Нет");

                Assert.Equal(SagaState.Rejected, device.Server.GetSagaState(attempt.SagaToken));
                Assert.StartsWith("Screen: OnlyCancelPushLoginActivity", screen);
                screen = device.Do("tap changePasswordButton");
                Assert.StartsWith("Screen: BrowserActivity", screen);
                Assert.DoesNotContain("OnlyCancelPushLoginActivity", screen);
            }
        }
    }
}
