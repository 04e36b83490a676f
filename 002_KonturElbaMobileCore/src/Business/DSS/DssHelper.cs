/*
 * Shared DSS helper with two static lookups and three platform- or link-dependent actions. The
 * static methods convert a task status into the error screen's state and an animation state into a
 * Lottie JSON path. The instance methods share the FAQ link, open the store page for the current
 * platform and give the matching button label, so the help screens can reuse them through
 * injection.
 */
using Kontur.Elba.Mobile.Core.ModelBinding;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Szvm;
using SimpleContainer.Interface;

namespace Kontur.Elba.Mobile.Core.Business.DSS
{
    public class DssHelper
    {
        /// <summary>
        /// SaveLink shares this value. It is a static field, so every DssHelper instance sees the
        /// same link.
        /// </summary>
        public static string FaqUrl = "https://help.example/faq/dss";

        private readonly ICurrentPlatformDetector currentPlatformDetector;

        public DssHelper(ICurrentPlatformDetector currentPlatformDetector)
        {
            this.currentPlatformDetector = currentPlatformDetector;
        }

        /// <summary>
        /// Waiting and Warning both map to Warning, and RequisitesError maps to its own
        /// RequisitesWarning. Error and any status not listed fall back to Error.
        /// </summary>
        public static DssErrorState ConvertSzvmErrorStateToDSS(MobileSzvmTaskInfoDss.TaskStatus status)
        {
            switch (status)
            {
                case MobileSzvmTaskInfoDss.TaskStatus.Error:
                    return DssErrorState.Error;
                case MobileSzvmTaskInfoDss.TaskStatus.Waiting:
                case MobileSzvmTaskInfoDss.TaskStatus.Warning:
                    return DssErrorState.Warning;
                case MobileSzvmTaskInfoDss.TaskStatus.RequisitesError:
                    return DssErrorState.RequisitesWarning;
                default:
                    return DssErrorState.Error;
            }
        }

        /// <summary>
        /// Returns a relative path to a bundled Lottie animation. Any state not listed gives an
        /// empty string instead of a path.
        /// </summary>
        public static string GetAnimationFileName(DssAnimationState dssViewModel)
        {
            switch (dssViewModel)
            {
                case DssAnimationState.Loop:
                    return "LottieAnimations/loop.json";
                case DssAnimationState.Fail:
                    return "LottieAnimations/fail.json";
                case DssAnimationState.Check:
                    return "LottieAnimations/check.json";
                case DssAnimationState.FailGrey:
                    return "LottieAnimations/fail_grey.json";
                case DssAnimationState.Warning:
                    return "LottieAnimations/warning.json";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Only the FAQ link text is shared, and the other two share arguments are left null.
        /// </summary>
        public IActionResult SaveLink()
        {
            return ShareResult.ShareText(FaqUrl, null, null);
        }

        /// <summary>
        /// Android opens the Google Play page. Every other platform opens the App Store page, so an
        /// unknown platform also goes to the App Store. Both branches pass the same two flags.
        /// </summary>
        public IActionResult DownloadApplication()
        {
            return currentPlatformDetector.GetPlatform() == MobilePlatform.Android
                ? new GoToUrlActionResult(
                    "https://play.google.com/store/apps/details?id=ru.cryptopro.mydss", 
                    true, false)
                : new GoToUrlActionResult("https://apps.apple.com/ru/app/mydss/id1219907631", 
                    true, false);
        }

        /// <summary>
        /// The condition is the same as in DownloadApplication, so the label and the link always
        /// point to the same store.
        /// </summary>
        public string DownloadApplicationText()
        {
            return currentPlatformDetector.GetPlatform() == MobilePlatform.Android
                ? "Перейти в Play Market"
                : "Перейти в AppStore";
        }
    }
}
