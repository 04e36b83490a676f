/*
 * Settings screen for PIN entry. It reads and writes the toggles through PinCodeSettingsStore and
 * opens the PIN set screen in Create, Disable or Change mode. It also handles the fingerprint
 * switch. The timeout and fingerprint toggles read as off whenever the PIN itself is off, whatever
 * value is stored.
 */
using System;
using System.Threading.Tasks;

using Kontur.Elba.Mobile.Core.Infrastructure;
using Kontur.Elba.Mobile.Core.Infrastructure.PinCode;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;


namespace Kontur.Elba.Mobile.Core.Business.Requisites
{
	public class PinSettingsViewModel : ElbaViewModel
	{
        private readonly IPinCodeService pinCodeService;
		private readonly PinCodeSettingsStore pinCodeSettingsStore;
		private readonly IDialogs dialogs;
		public Action ReloadView;

	    public override string Title
	    {
	        get { return "Код на вход"; }
	    }

	    public PinSettingsViewModel(IPinCodeService pinCodeService, PinCodeSettingsStore pinCodeSettingsStore, IDialogs dialogs)
		{
            this.pinCodeService = pinCodeService;
			this.pinCodeSettingsStore = pinCodeSettingsStore;
			this.dialogs = dialogs;
		}

		public bool PinCodeTimeoutTurnedOn
		{
            get { return pinCodeSettingsStore.IsTurnedOn() && pinCodeSettingsStore.IsTurnedOnTimout(); }
			set { pinCodeSettingsStore.SetTurnedOnTimout(value); }
		}

		public bool TouchIdTurnedOn 
		{
            get { return pinCodeSettingsStore.IsTurnedOn() && pinCodeSettingsStore.IsTurnedOnTouchId(); }
            private set { pinCodeSettingsStore.SetTurnedOnTouchId(value); }
		}

		public bool PinCodeTurnedOn 
		{
			get { return pinCodeSettingsStore.IsTurnedOn(); }
		}

		public IActionResult SetOrDisablePinCodeMode()
		{
			// The mode follows the current state: Disable when a PIN is on, otherwise Create.
			return GoTo<PinCodeSetViewModel, PinCodeSetPageMode>(PinCodeTurnedOn ? PinCodeSetPageMode.Disable : PinCodeSetPageMode.Create, ScreenHistory.Push);
		}

		public IActionResult ChangePinCodeMode()
		{
			return GoTo<PinCodeSetViewModel, PinCodeSetPageMode>(PinCodeSetPageMode.Change, ScreenHistory.Push);
		}

		/// <summary>
		/// There are three cases. With the PIN off and a fingerprint available, an alert is shown
		/// and nothing is stored. With no fingerprint available and the switch checked, false is
		/// stored and a dialog links to the phone settings. Otherwise the switch value is stored as
		/// is, so unchecking with no fingerprint available stores false.
		/// </summary>
		public async Task<IActionResult> FingerprintSwitchClick(bool isChecked)
		{
            var fingerprintAvailable = pinCodeService.IsFingerprintAvailable();
            if (!this.PinCodeTurnedOn && fingerprintAvailable)
			{
				return new AlertActionResult("Для включения сканера отпечатков пальцев установите код на вход");
			}
            if (!fingerprintAvailable && isChecked)
			{
				// Stored as false before the dialog, so the setting stays off whatever the user
				// picks.
				TouchIdTurnedOn = false;
				return await dialogs
						.NewAlert()
						.SetData(null, "Чтобы использовать сканер отпечатков пальцев для входа в Эльбу, включите его в настройках телефона")
						.SetMainButton(new ButtonForAlert("Перейти в настройки", () => new GoToAppSettingsActionResult(GoToAppSettingsActionResult.SettingsScreen.TouchId)), false)
						.ShowAsync();
			}
			TouchIdTurnedOn = isChecked;
			return new NoActionResult();
		}
	}
}
