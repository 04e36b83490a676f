using Xunit;

namespace Tests.Device
{
    [Collection(DeviceCollection.Name)]
    public class StartTests
    {
        /// <summary>
        /// A fresh install starts on the welcome (prelogin) screen, and its login button opens the login screen with the
        /// prelogin screen under it.
        /// </summary>
        [Fact]
        public void FreshInstallShowsPreloginAndItsLoginButtonOpensLogin()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                Assert.StartsWith("Screen: PreloginActivity\n", device.Screen);
                Assert.Contains("  loginButton Button", device.Screen);

                var screen = device.Do("tap loginButton");

                Assert.StartsWith("Screen: LoginActivity", screen);
                Assert.Contains("Back stack: PreloginActivity > LoginActivity", screen);
                Assert.Contains("loginEditText SpecialEditText", screen);
            }
        }
    }
}
