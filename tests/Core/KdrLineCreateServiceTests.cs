using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Xunit;

namespace Tests.Core
{
    public class KdrLineCreateServiceTests
    {
        /// <summary>
        /// A money line can be created in demo mode, or when the organization is paid and its
        /// tariff level is known; on Android a refused creation runs the error callback, then throws.
        /// </summary>
        [Theory]
        [InlineData(true, false, MobileTariffLevel.Unknown, true)]
        [InlineData(false, true, MobileTariffLevel.Free, true)]
        [InlineData(false, true, MobileTariffLevel.Unknown, false)]
        [InlineData(false, false, MobileTariffLevel.Business, false)]
        public void CanCreateKdrLine(bool demoMode, bool paid, MobileTariffLevel tariffLevel, bool expected)
        {
            var account = new TestAccount(paid, tariffLevel);
            if (demoMode)
                account.InDemoMode();
            var service = new KdrLineCreateService(account.OrganizationRepository, null, account.InstallationHistory,
                new FixedPlatformDetector(MobilePlatform.Android), null);

            Assert.Equal(expected, service.CanCreateKdrLine);
            if (expected)
                return;
            var callbackRuns = 0;
            var exception = Assert.Throws<NotPaidKdrLineCreationException>(
                () => service.GoToCreateKdrLine(true, null, () => callbackRuns++));
            Assert.True(exception.IsCredit);
            Assert.Equal(1, callbackRuns);
        }
    }
}
