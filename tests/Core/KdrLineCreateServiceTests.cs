using System;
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
        /// tariff level is known.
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

            Assert.Equal(expected, CreateService(account, MobilePlatform.Android).CanCreateKdrLine);
        }

        [Fact]
        public void RefusedCreationRunsTheErrorCallbackAndThrowsOnAndroid()
        {
            var service = CreateService(new TestAccount(false, MobileTariffLevel.Free), MobilePlatform.Android);
            var callbackRuns = 0;

            var exception = Assert.Throws<NotPaidKdrLineCreationException>(
                () => service.GoToCreateKdrLine(true, null, () => callbackRuns++));

            Assert.True(exception.IsCredit);
            Assert.Equal(1, callbackRuns);
        }

        private static KdrLineCreateService CreateService(TestAccount account, MobilePlatform platform)
        {
            return new KdrLineCreateService(account.OrganizationRepository, null, account.InstallationHistory,
                new FixedPlatformDetector(platform), null);
        }
    }
}
