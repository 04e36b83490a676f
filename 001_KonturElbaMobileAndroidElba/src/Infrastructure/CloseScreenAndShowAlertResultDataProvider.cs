/*
 * Holds a pending alert and its optional buttons until a screen can show it. SetData stores them,
 * and ShowAlertIfNeed builds the alert through the dialogs service, shows it and clears the
 * message.
 */
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.Dialogs;

namespace Kontur.Elba.Mobile.AndroidElba.Infrastructure
{
	public class CloseScreenAndShowAlertResultDataProvider
	{
		private readonly IDialogs dialogs;

		public CloseScreenAndShowAlertResultDataProvider(IDialogs dialogs)
		{
			this.dialogs = dialogs;
		}

		private AlertData alertMessage;
		private ButtonForAlert MainButton;
		private ButtonForAlert HideButton;

		public void SetData(AlertData actionResultAlertMessage, ButtonForAlert mainButton, ButtonForAlert hideButton)
		{
			alertMessage = actionResultAlertMessage;
			MainButton = mainButton;
			HideButton = hideButton;
		}

		public void ShowAlertIfNeed()
		{
			if (alertMessage == null)
				return;

			var alert = dialogs.NewAlert().SetData(alertMessage);
			if (MainButton != null)
			{
				alert.SetMainButton(MainButton, false);
			}
			if (HideButton != null)
			{
				alert.SetHideButton(HideButton, false);
			}
			alert.Show();

			// Only the message is cleared, so each stored alert shows at most once; the buttons
			// stay until the next SetData replaces them.
			alertMessage = null;
		}
	}
}
