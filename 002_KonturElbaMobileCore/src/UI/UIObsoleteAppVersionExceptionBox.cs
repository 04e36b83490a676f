/*
 * Shows a prompt asking the user to update an outdated app, with one button that opens the store
 * page for the current platform. ShowAlertIfNeed skips the prompt while the time stored in the
 * shared application state is under five minutes old. ShowAlert shows it unconditionally and then
 * records the current time there, so both entry points feed the same throttle.
 */
using System;

using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.UI.Dialogs;

namespace Kontur.Elba.Mobile.Core.UI
{
    public class UIObsoleteAppVersionExceptionBox
    {
        public const string text = "Мы серьезно обновили Эльбу, для продолжения работы осталось обновить приложение.";
        public const string title = "Пожалуйста, обновите приложение!";
        readonly IDialogs dialogs;
        readonly IApplicationState applicationState;
        readonly IUrlOpener urlOpener;
        readonly ICurrentPlatformDetector platformDetector;

        /// <summary>
        /// Android gets the first link, and every other platform gets the second. The property is
        /// read inside the button callback, so the platform is checked when the button is pressed,
        /// not when the alert is built.
        /// </summary>
        string MarketUrl
        {
            get
            {
                return platformDetector.GetPlatform() == MobilePlatform.Android
                    ? "https://play.google.com/store/apps/details?id=com.example.app"
                    : "https://itunes.apple.com/ru/app/id0000000000";
            }
        }

        public UIObsoleteAppVersionExceptionBox(IDialogs dialogs, IApplicationState applicationState, IUrlOpener urlOpener, ICurrentPlatformDetector platformDetector)
        {
            this.dialogs = dialogs;
            this.applicationState = applicationState;
            this.urlOpener = urlOpener;
            this.platformDetector = platformDetector;
        }

        public void ShowAlertIfNeed()
        {
            if (applicationState.TimeOfLastShowingObsoleteApiVersionException.HasValue && 
                DateTimeHelpers.Now - applicationState.TimeOfLastShowingObsoleteApiVersionException.Value < TimeSpan.FromMinutes(5))
            {
                return;
            }
            ShowAlert();
        }

        public void ShowAlert()
        {
            dialogs
                .NewAlert()
                .SetData(title, text)
                .SetMainButton(new ButtonForAlert("Обновить", () => urlOpener.OpenUrl(MarketUrl)))
                .Show();
            applicationState.TimeOfLastShowingObsoleteApiVersionException = DateTimeHelpers.Now;
        }
    }
}
