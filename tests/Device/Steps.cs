using System;
using System.IO;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using StubServer;

namespace Tests.Device
{
    /// <summary>
    /// What the device tests do again and again: an account on the backend stand-in, a data folder that outlives a
    /// launch, and the user's steps to log in and to tap a PIN.
    /// </summary>
    internal static class Steps
    {
        public const string Password = "secret123";

        /// <summary>An account with one organization, as registration on the web would leave it.</summary>
        public static void AddAccount(BackendServer server, string email)
        {
            lock (server.State)
            {
                var account = server.State.Accounts.Create(email, Password, demo: false);
                server.State.Organizations.Create(account, MobileLegalFormType.IP);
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
