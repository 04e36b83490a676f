/*
 * Decides whether a new money line may be created and, if so, returns the navigation to the
 * full-screen editor. GoToCreateKdrLine calls ThrowIfCantCreate, which reads CanCreateKdrLine. A
 * refusal runs the optional callback and throws NotPaidKdrLineCreationException. On iOS that
 * exception is handed to ExceptionsHandler and a no-op result is returned; on other platforms it
 * reaches the caller. The platform is read once in the constructor and reused for every call.
 */
using System;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.ModelBinding;
using MobileOrganizationTariffLevel = Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.MobileTariffLevel;

namespace Kontur.Elba.Mobile.Core.Business.KdrLines
{
    public class KdrLineCreateService
    {
        private readonly OrganizationRepository organizationRepository;
        private readonly OfflineAnalytics offlineAnalitics;
        private readonly IInstallationHistory installationHistory;
        private readonly ExceptionsHandler exceptionsHandler;
        /// <summary>
        /// Captured once at construction, so the catch filter below never queries the platform
        /// detector again.
        /// </summary>
        private readonly MobilePlatform platform;

        public KdrLineCreateService(
            OrganizationRepository organizationRepository,
            OfflineAnalytics offlineAnalitics,
            IInstallationHistory installationHistory,
            ICurrentPlatformDetector currentPlatformDetector,
            ExceptionsHandler exceptionsHandler
        )
        {
            this.organizationRepository = organizationRepository;
            this.offlineAnalitics = offlineAnalitics;
            this.installationHistory = installationHistory;
            this.exceptionsHandler = exceptionsHandler;
            platform = currentPlatformDetector.GetPlatform();
        }
        public IActionResult GoToCreateKdrLine(bool isCredit,
            KdrLineListFilterData filterData,
            Action onErrorCallback = null,
            bool isLockField = false,
            decimal withSum = 0)
        {
            // Only iOS swallows a refusal here. On other platforms the exception leaves this
            // method, so callers there must catch it.
            try
            {
                ThrowIfCantCreate(isCredit, onErrorCallback);
            }
            catch (NotPaidKdrLineCreationException ex) when (platform == MobilePlatform.Ios)
            {
                exceptionsHandler.Handle(ex);
                return new NoActionResult();
            }

            offlineAnalitics.SendEvent("CreateIncomingMoney");
            // A null filter becomes the empty one (type All, everything else null), so the editor
            // always receives an instance.
            filterData = filterData ?? KdrLineListFilterData.CreateEmpty();
            return new GoToFullscreenActionResult(
                typeof(EditKdrLineViewModel),
                ScreenHistory.Save,
                new EditKdrLineViewModelInputData(isCredit, filterData, null, isLockField, withSum)
            );
        }

        /// <summary>
        /// A self-insurance contribution paid is a write-off; the list's filter carries its tax
        /// receiver and year to the editor.
        /// </summary>
        public IActionResult GoToCreateKdrLine(bool isSelfInsurancePayment, KdrLineListFilterData kdrLineFilterData)
        {
            return GoToCreateKdrLine(isCredit: isSelfInsurancePayment, filterData: kdrLineFilterData, onErrorCallback: null);
        }

        public bool CanCreateKdrLine
        {
            get
            {
                var organization = organizationRepository.Get();
                // Demo mode allows creation whatever the organization's payment state. Otherwise
                // both conditions must hold: for example, Paid true with TariffLevel Unknown gives
                // false.
                if (installationHistory.DemoMode)
                    return true;
                return organization.Paid && organization.TariffLevel != MobileOrganizationTariffLevel.Unknown;
            }
        }

        private void ThrowIfCantCreate(bool isCredit, Action onErrorCallback = null)
        {
            if (CanCreateKdrLine)
                return;
            // The callback runs before the throw, so it fires on every platform, even when iOS
            // later swallows the exception.
            onErrorCallback?.Invoke();
            throw new NotPaidKdrLineCreationException(isCredit);
        }
    }
}
