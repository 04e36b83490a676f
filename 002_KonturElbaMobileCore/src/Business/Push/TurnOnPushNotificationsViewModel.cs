/*
 * Backs a screen that reports whether system notifications are on and sends the user to the app's
 * notification settings page to change them.
 */
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.PushNotifications;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;

namespace Kontur.Elba.Mobile.Core.Business.Push
{
	public class TurnOnPushNotificationsViewModel : ElbaViewModel
	{
		private readonly IPushNotificationService pushNotificationService;

		public TurnOnPushNotificationsViewModel(
			IPushNotificationService pushNotificationService)
		{
			this.pushNotificationService = pushNotificationService;
		}

		/// <summary>
		/// Asks the service on every read, so a change made in system settings shows up on the next
		/// read.
		/// </summary>
		public bool IsPushTurnedOn => pushNotificationService.SystemNotificationsTurnedOn();

		public IActionResult OpenSystemSettingsButton()
		{
			return new GoToAppSettingsActionResult(GoToAppSettingsActionResult.SettingsScreen.Notifications);
		}

		public IActionResult CloseScreen()
		{
			return Close();
		}
	}
}
