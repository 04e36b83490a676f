/*
 * Builds a support email action whose subject starts with a platform label chosen once at
 * construction. Android gets its own label, and any other platform gets the iOS one.
 */
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.Core.Business.MainScreen
{
    public class SupportEmailHelper
    {
        private readonly UserInfoForEmailProvider userInfoForEmailProvider;
        private readonly string platformText;

        public SupportEmailHelper(
            UserInfoForEmailProvider userInfoForEmailProvider,
            ICurrentPlatformDetector currentPlatformDetector)
        {
            this.userInfoForEmailProvider = userInfoForEmailProvider;
            this.platformText = currentPlatformDetector.GetPlatform() == MobilePlatform.Android
                ? "Эльба на Android"
                : "Эльба на iOS";
        }

        /// <summary>
        /// The subject is appended straight after the platform label with no separator, so a caller
        /// who wants a gap must include it. The body text comes from UserInfoForEmailProvider.
        /// </summary>
        public SendEmailResult GetFeedbackActionResult(string subject = null)
        {
            return new SendEmailResult("support@mail.example", this.platformText + subject.EmptyIfNull(), this.userInfoForEmailProvider.GetText());
        }
    }
}
