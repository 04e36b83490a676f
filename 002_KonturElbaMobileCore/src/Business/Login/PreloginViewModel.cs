/*
 * Backs the start screen shown before login. From there the user goes to login, registration or
 * the demo, or opens marketing content. Init takes an optional error to show later, overwrites the
 * stored push GcmToken with an empty string, fires the first-open metric, and fills Content from
 * the provider. LoadDataAsync then reloads the provider and small images and refreshes Content.
 * ShowAlertIfNeed shows the error passed to Init, at most once.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.MarketingContent;
using Kontur.Elba.Mobile.Core.Business.ElbaContent;
using Kontur.Elba.Mobile.Core.PushNotifications;
using System.Threading;
using Kontur.Elba.Mobile.Core.Business.Helpers;

namespace Kontur.Elba.Mobile.Core.Business.Login
{
    public class PreloginViewModel : ElbaViewModel
        , IInitableModel<AlertData>
        , IAsynchronousModel
    {
        private readonly UtmMetricsService metricsService;
        private readonly DomainExceptionAlertProcessor domainExceptionAlertProcessor;
        private readonly MarketingContentProvider marketingContentProvider;
        private readonly AnalyticsWrapper analytics;
        private readonly AnalyticsSender analyticsSender;
        private readonly PushNotificationsSettingsStore settingsStore;

        /// <summary>
        /// Error handed over by the screen that opened this one; cleared after ShowAlertIfNeed
        /// displays it.
        /// </summary>
        public AlertData AlertErrorData { get; set; }

        private IContentItem[] content;

        public override bool CanPinCoded => false;

        /// <summary>
        /// The setter replaces the array only when the stored array is null, the new value is null,
        /// or the items differ under IContentItemEqualityComparer. An equal new array leaves the
        /// old instance in place.
        /// </summary>
        public IContentItem[] Content
        {
            get { return content; }
            set
            {
                if (content == null || value == null || !content.SequenceEqual(value, new IContentItemEqualityComparer()))
                {
                    content = value;
                }
            }
        }

        public PreloginViewModel(
            PushNotificationsSettingsStore settingsStore,
            UtmMetricsService metricsService,
            DomainExceptionAlertProcessor domainExceptionAlertProcessor,
            MarketingContentProvider marketingContentProvider,
            AnalyticsWrapper analytics,
            AnalyticsSender analyticsSender)
        {
            this.metricsService = metricsService;
            this.domainExceptionAlertProcessor = domainExceptionAlertProcessor;
            this.marketingContentProvider = marketingContentProvider;
            this.analytics = analytics;
            this.analyticsSender = analyticsSender;
            this.settingsStore = settingsStore;
        }

        public void Init(AlertData data)
        {
            AlertErrorData = data;
            settingsStore.Modify(x => x.GcmToken = "");
            // Not awaited, so opening the screen does not wait for the metrics request or see its
            // failures.
            metricsService.SendAppFirstOpenIfNeed().FireAndForget();
            // Fills Content right away from what the provider already holds; LoadDataAsync
            // refreshes it later.
            Content = marketingContentProvider.GetDashboardContent().ToArray();
        }

        public IActionResult GoToLoginScreen()
        {
            return GoTo<LoginViewModel>(ScreenHistory.Push);
        }

        public IActionResult Register()
        {
            return GoTo<RegistrationViewModel>(ScreenHistory.Push);
        }

        public IActionResult LoginToDemo()
        {
            return GoTo<LoginToDemoViewModel>(ScreenHistory.Push);
        }

        public void ShowAlertIfNeed()
        {
            if (AlertErrorData != null)
            {
                domainExceptionAlertProcessor.ShowDomainExceptionAlert(AlertErrorData);
                AlertErrorData = null;
            }
        }

        /// <summary>
        /// The two "show all" item types open the in-app content screen; any other item opens its
        /// Link as a URL. The two branches report to different analytics objects.
        /// </summary>
        public IActionResult GoToContent(IContentItem item)
        {
            if (item is ElbaContentShowAllItem || item is ElbaContentShowCoursesItem)
            {
                analyticsSender.Send("MediaContent", "Переход к контенту с экрана логина");
                // The bool passed to the content screen is true only for the courses item, false
                // for the show-all item.
                return GoToFullscreen<ElbaContentViewModel, bool>(item is ElbaContentShowCoursesItem, ScreenHistory.Push);
            }
            else
            {
                analytics.SendEvent("MediaContent", "LoginScreen: " + item.Link, string.Empty);
                return new GoToUrlActionResult(item.Link, true, false);
            }
        }

        /// <summary>
        /// Reload first, then the small images, then rebuild Content, so the array reflects the
        /// reloaded data. The false argument and the cancellation token go to the provider
        /// unchanged.
        /// </summary>
        public async Task<IActionResult> LoadDataAsync(CancellationToken? cancellation)
        {
            await marketingContentProvider.ReloadDataIfNeed(false);
            await marketingContentProvider.LoadSmallImages(cancellation);
            Content = marketingContentProvider.GetDashboardContent().ToArray();

            return NoActionResult.Instance;
        }
    }
}
