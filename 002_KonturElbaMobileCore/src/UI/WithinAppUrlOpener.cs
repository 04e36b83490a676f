/*
 * Decides whether a link opens in the app's own browser screen, and navigates there when it does.
 * TryOpenWithinApp asks ShouldOpenWithinApp and, on success, passes the URL, the optional
 * URL-producing delegate and the authorization flag to BrowserViewModel through InitData. When it
 * returns false, the caller must open the link some other way. ShowErrorIfNotConnected is a
 * separate offline check that shows an alert.
 */
using System;
using System.Threading.Tasks;

using Kontur.Elba.Mobile.Core.Business;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Infrastructure;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;

namespace Kontur.Elba.Mobile.Core.UI
{
    public class WithinAppUrlOpener
    {
        readonly IScreenNavigator screenNavigator;
        readonly IApplicationsDetector applicationsDetector;
        readonly INetworkAvailability networkAvailability;
        readonly IDialogs dialogs;

        public WithinAppUrlOpener(IScreenNavigator screenNavigator, IApplicationsDetector applicationsDetector, INetworkAvailability networkAvailability, IDialogs dialogs)
        {
            this.screenNavigator = screenNavigator;
            this.applicationsDetector = applicationsDetector;
            this.networkAvailability = networkAvailability;
            this.dialogs = dialogs;
        }

        public bool TryOpenWithinApp(string url, Func<Task<string>> getUrlDelegate = null, bool skipCurrentScreen = false, bool removeAuthorizationPage = false)
        {
            if (ShouldOpenWithinApp(url))
            {
                screenNavigator.GoTo(typeof(BrowserViewModel),
                    history: skipCurrentScreen ? ScreenHistory.SkipCurrentScreen : ScreenHistory.Default,
                    dataSource: new BrowserViewModel.InitData(url, getUrlDelegate) { RemoveAuthorizationPage = removeAuthorizationPage });
                return true;
            }
            return false;
        }

        /// <summary>
        /// Lowercases the URL and requires a browsable scheme. It then excludes YouTube links when
        /// the YouTube app is installed, and Yandex Maps links when that app is installed. Matching
        /// is by substring anywhere in the URL, so a query string that mentions youtube.com also
        /// counts.
        /// </summary>
        bool ShouldOpenWithinApp(string url)
        {
            var urlToCheck = url?.ToLower();
            return urlToCheck.IsBrowsableUrlScheme()
                && !((urlToCheck.Contains("youtube.com") || urlToCheck.Contains("youtu.be")) && applicationsDetector.HaveApplication(Applications.Youtube))
                && !(urlToCheck.Contains("maps.yandex.ru") && applicationsDetector.HaveApplication(Applications.YandexMaps))
            ;
        }

        /// <summary>
        /// Returns true when the network is unavailable and the alert was shown, and false
        /// otherwise without showing any UI.
        /// </summary>
        public bool ShowErrorIfNotConnected()
        {
            if (!networkAvailability.IsAvailable())
            {
                dialogs.NewAlert()
                    .SetData("Нет соединения с интернетом", "Вернитесь к просмотру, когда интернет появится")
                    .Show();
                return true;
            }
            return false;
        }
    }
}
