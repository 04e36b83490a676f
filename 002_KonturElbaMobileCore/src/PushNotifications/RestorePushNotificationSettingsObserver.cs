/*
 * On any platform other than Android, asks the push notification service to ensure its
 * registration whenever the main tabbed page, the login screen or the prelogin screen appears. The
 * platform is read once in the constructor and reused on every later appearance of a view.
 */
using Kontur.Elba.Mobile.Core.Business.Login;
using Kontur.Elba.Mobile.Core.Business.MainScreen;
using Kontur.Elba.Mobile.Core.ModelBinding.View;
using Kontur.Elba.Mobile.Core.PlatformDetecting;

namespace Kontur.Elba.Mobile.Core.PushNotifications
{
    public class RestorePushNotificationSettingsObserver : IObserveViewDidAppear
    {
        public void OnViewDidAppear(ViewContext context)
        {
            // androidPushManager зарегистрируется если нажали на кнопку на экране настроек
            if (platform == MobilePlatform.Android)
                return;
            // Models are matched by their runtime type, so the appearance of any other screen does
            // nothing.
            if (context.Model is MainPageTabbedModel || context.Model is LoginViewModel || context.Model is PreloginViewModel)
                pushNotificationService.EnsureRegistrationIfNeeded();
        }
        public RestorePushNotificationSettingsObserver(
            IPushNotificationService pushNotificationService,
            ICurrentPlatformDetector currentPlatformDetector)
        {
            this.pushNotificationService = pushNotificationService;
            this.platform = currentPlatformDetector.GetPlatform();
        }

        private readonly IPushNotificationService pushNotificationService;
        private readonly MobilePlatform platform;
    }
}
