/*
 * Triggers push registration on activation, on iOS only; on every other platform OnActivate does
 * nothing.
 */
using Kontur.Elba.Mobile.Core.Observers;
using Kontur.Elba.Mobile.Core.PlatformDetecting;

namespace Kontur.Elba.Mobile.Core.PushNotifications
{
	public class PushNotificationObserveActivation : IObserveActivation
	{
		private readonly PushNotificationService pushNotificationService;
		private readonly MobilePlatform platform;

		public PushNotificationObserveActivation(PushNotificationService pushNotificationService, ICurrentPlatformDetector currentPlatformDetector)
		{
			this.pushNotificationService = pushNotificationService;
			// The platform is detected once, at construction, and reused on every activation.
			this.platform = currentPlatformDetector.GetPlatform();
		}

		public void OnActivate()
		{
			if (platform == MobilePlatform.Ios)
			{
				pushNotificationService.EnsureRegistrationIfNeeded();
			}
		}
	}
}
