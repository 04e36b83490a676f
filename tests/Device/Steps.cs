using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using StubServer;
using Xunit;

namespace Tests.Device
{
    /// <summary>
    /// What the device tests do again and again: an account on the backend stand-in, a data folder that outlives a
    /// launch, the user's steps to log in, register, pass the first run and tap a PIN, and reading the screen (waiting for
    /// a text, finding it, the list item that shows it).
    /// </summary>
    internal static class Steps
    {
        public const string Password = "secret123";

        /// <summary>An account with one organization, as registration on the web would leave it; returns the organization's id.</summary>
        public static Guid AddAccount(BackendServer server, string email)
        {
            lock (server.State)
            {
                var account = server.State.Accounts.Create(email, Password, demo: false);
                return server.State.Organizations.Create(account, MobileLegalFormType.IP).Id;
            }
        }

        public static string NewDataFolder()
        {
            return Path.Combine(Path.GetTempPath(), "android-device", "run-" + Guid.NewGuid().ToString("N"));
        }

        /// <summary>Prelogin → login form → e-mail and password → the login button; returns the screen after it.</summary>
        public static string LogIn(DeviceRunner.Device device, string email)
        {
            device.Do("tap loginButton");
            device.Do("type loginEditText " + email);
            device.Do("type passwordEditText " + Password);
            return device.Do("tap login");
        }

        /// <summary>Logs in from the welcome screen and passes the first run (no PIN, no pushes); returns the main screen.</summary>
        public static string LogInToMainScreen(DeviceRunner.Device device, string email)
        {
            LogIn(device, email);
            device.Do("tap skipStepButton");
            var screen = FinishFirstRun(device);
            Assert.StartsWith("Screen: MainPageTabbedActivity", screen);
            return screen;
        }

        /// <summary>The welcome screen of the first run and the push offer; returns the screen after them.</summary>
        public static string FinishFirstRun(DeviceRunner.Device device)
        {
            device.Do("tap FirstLoginComplete_NextButton");
            device.Do("wait");
            return device.Do("tap skipTurnOnPushButton");
        }

        /// <summary>Prelogin → registration form filled with the e-mail and a good password → the register button.</summary>
        public static string OpenLegalFormSelection(DeviceRunner.Device device, string email)
        {
            device.Do("tap registrationButton");
            device.Do("type SignInPage_LoginEdit " + email);
            device.Do("type SignInPage_PasswordEdit " + Password);
            return device.Do("tap RegistrationPage_Registration_Button");
        }

        /// <summary>Looks at the screen until it shows the text (the app polls and waits on timers of a few seconds).</summary>
        public static string WaitFor(DeviceRunner.Device device, string text, int seconds = 20)
        {
            var clock = Stopwatch.StartNew();
            var screen = device.Do("show");
            while (!screen.Contains(text) && clock.Elapsed < TimeSpan.FromSeconds(seconds))
            {
                Thread.Sleep(300);
                screen = device.Do("show");
            }
            Assert.True(screen.Contains(text), "the screen never showed '" + text + "':\n" + screen);
            return screen;
        }

        /// <summary>Assert.Contains that prints the whole screen when the text is not on it.</summary>
        public static void Shows(string expected, string screen)
        {
            if (!Spaced(screen).Contains(expected))
                throw new Xunit.Sdk.XunitException("Not on the screen: " + expected + "\n" + screen);
        }

        public static void NotShown(string unexpected, string screen)
        {
            if (Spaced(screen).Contains(unexpected))
                throw new Xunit.Sdk.XunitException("On the screen: " + unexpected + "\n" + screen);
        }

        /// <summary>The screen with the money amounts' non-breaking and thin spaces as plain ones.</summary>
        public static string Spaced(string screen)
        {
            return screen.Replace('\u00A0', ' ').Replace('\u2009', ' ');
        }

        /// <summary>The number of the first list item (as numbered on the screen) that shows the text.</summary>
        public static int ItemWith(string screen, string text)
        {
            var item = -1;
            foreach (var line in Spaced(screen).Split('\n'))
            {
                var trimmed = line.TrimStart();
                if (trimmed.StartsWith("#"))
                    item = int.Parse(trimmed.Substring(1, trimmed.IndexOf(' ') - 1));
                else if (line.Contains(text) && item >= 0)
                    return item;
            }
            throw new Xunit.Sdk.XunitException("No item shows " + text + "\n" + screen);
        }

        /// <summary>Taps the PIN pad's digits; returns the screen after the last one.</summary>
        public static string EnterPin(DeviceRunner.Device device, string pin)
        {
            string screen = null;
            foreach (var digit in pin)
                screen = device.Do("tap constraintLayoutStarted" + digit);
            return screen;
        }
    }
}
