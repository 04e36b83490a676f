/*
 * Handles the first-time push notification prompt: TurnOn enables system notifications, and
 * ClosePushSettingsScreen records that the prompt was shown and refused. Both then leave the same
 * way, replacing the screen history with the entry model from the gateway or closing the screen
 * when there is none.
 */
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.PushNotifications;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Synchronization;

namespace Kontur.Elba.Mobile.Core.Business.Push
{
	public class TurnOnPushNotificationsFirstTimeViewModel : ElbaViewModel
	{
		private readonly IPushNotificationService pushNotificationService;
		private readonly PushNotificationsSettingsStore pushNotificationsSettingsStore;
		private readonly Gateway gateway;

		public TurnOnPushNotificationsFirstTimeViewModel(
			IPushNotificationService pushNotificationService,
			PushNotificationsSettingsStore pushNotificationsSettingsStore,
			Gateway gateway)
		{
			this.pushNotificationService = pushNotificationService;
			this.pushNotificationsSettingsStore = pushNotificationsSettingsStore;
			this.gateway = gateway;
		}

		public IActionResult TurnOn()
		{
			this.pushNotificationService.TurnOnSystemPushNotifications();

			var entryModel = gateway.GetEntryModel(true);
			// Reset makes the entry screen the only history, so back navigation does not return to
			// this prompt.
			if (entryModel != null) return new GoToFullscreenActionResult(entryModel, ScreenHistory.Reset);
			return Close();
		}

		public IActionResult ClosePushSettingsScreen()
		{
			var model = this.pushNotificationsSettingsStore;
			// Both flags are written on decline; TurnOn writes neither.
			model.Modify(data => { data.OnceShowedFirstTurnOnWindow = true; });
			model.Modify(x => x.PushUserDeclined = true);

			var entryModel = this.gateway.GetEntryModel(true);
			if (entryModel != null) return new GoToFullscreenActionResult(entryModel, ScreenHistory.Reset);
			return Close();
		}
	}
}
