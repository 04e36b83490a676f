/*
 * Drives a PIN-code entry screen as a small state machine whose behaviour depends on Mode: create
 * (enter and repeat), delete (confirm the current code) or change (old code, new code, repeat).
 * Each call to PinCodeEntered takes one full code, updates the title, and either returns a no-op
 * result or stores the outcome in PinCodeSettingsStore and calls GoToNextScreen. The code1 and
 * code2 fields carry partial progress between calls, so a single instance must handle one entry
 * sequence at a time. Mode is set only by subclasses.
 */
using System;
using Kontur.Elba.Mobile.Core.Infrastructure;
using Kontur.Elba.Mobile.Core.Infrastructure.PinCode;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.Core.Business.Requisites
{
    public class BasePinCodeSetViewModel : ElbaViewModel
    {
        public string Code { get; set; }
        public string PinCode { get; set; }
        /// <summary>
        /// First code of a sequence: the new code in create modes, the verified old code in change
        /// mode. An empty string means nothing is stored yet.
        /// </summary>
        private string code1 = "";
        /// <summary>
        /// Second code of a sequence: the repeat in create modes, the new code in change mode.
        /// </summary>
        private string code2 = "";
        protected PinCodeSetPageMode Mode;

        public bool EnteringComplete { get; set; }

        public string ChangableTitle { get; private set; }

        /// <summary>
        /// Invoked by ShowError after the title has become the error text, so handlers see the
        /// error title at that moment.
        /// </summary>
        public Action OnError;

        public bool ShowSkipButton => Mode == PinCodeSetPageMode.CreateOnFirstLogin;

        protected readonly PinCodeSettingsStore PinCodeSettingsStore;
        private readonly IPinCodeService pinCodeService;


        public BasePinCodeSetViewModel(PinCodeSettingsStore pinCodeSettingsStore, IPinCodeService pinCodeService)
        {
            PinCodeSettingsStore = pinCodeSettingsStore;
            this.pinCodeService = pinCodeService;
        }

        /// <summary>
        /// Sets the initial prompt for the current Mode. It throws for any Mode value outside the
        /// four handled ones.
        /// </summary>
        protected void ResetTitle()
        {
            switch (Mode)
            {
                case PinCodeSetPageMode.Create:
                    ChangableTitle = "Введите код";
                    break;
                case PinCodeSetPageMode.Delete:
                    ChangableTitle = "Введите код";
                    break;
                case PinCodeSetPageMode.Change:
                    ChangableTitle = "Введите старый код";
                    break;
                case PinCodeSetPageMode.CreateOnFirstLogin:
                    ChangableTitle = "Придумайте код для входа";
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public void ShowError(string errorText)
        {
            ChangableTitle = errorText;
            OnError?.Invoke();
        }

        public IActionResult PinCodeEntered(string pinCode)
        {
            switch (Mode)
            {
                case PinCodeSetPageMode.CreateOnFirstLogin:
                case PinCodeSetPageMode.Create:
                    // First entry: "1234" is stored and the user is asked to repeat. A second
                    // "1234" matches and turns the PIN on. A second "1235" clears both codes and
                    // starts over.
                    if (!StringHelpers.IsFilled(code1))
                    {
                        code1 = pinCode;
                        ChangableTitle = "Повторите код";
                        return new NoActionResult();
                    }
                    code2 = pinCode;
                    if (code1.Equals(code2))
                    {
                        EnteringComplete = true;
                        PinCodeSettingsStore.TurnOn(code1);
                        // The timeout is switched off first and then switched on only for
                        // first-login creation, so the final setting depends on Mode alone.
                        PinCodeSettingsStore.SetTurnedOnTimout(false);
                        if (Mode == PinCodeSetPageMode.CreateOnFirstLogin)
                        {
                            PinCodeSettingsStore.SetTurnedOnTimout(true);
                        }
                        // Fingerprint unlock is enabled automatically whenever the service reports
                        // it is available.
                        if (pinCodeService.IsFingerprintAvailable())
                        {
                            PinCodeSettingsStore.SetTurnedOnTouchId(true);
                        }
                            
                        return GoToNextScreen();
                    }

                    code1 = "";
                    code2 = "";
                    ShowError("Неверный код");
                    // The title was just set to the error text and OnError has fired, so resetting
                    // here leaves the screen showing the starting prompt again.
                    ResetTitle();
                    return new NoActionResult();

                case PinCodeSetPageMode.Delete:
                    if (PinCodeSettingsStore.IsValidCode(pinCode))
                    {
                        EnteringComplete = true;
                        PinCodeSettingsStore.TurnOff();
                        return GoToNextScreen();
                    }
                    ShowError("Неверный код");
                    return new NoActionResult();

                case PinCodeSetPageMode.Change:
                    // Only the first entry is checked against the stored code. Once code1 is
                    // filled, later entries are new codes and skip this check.
                    if (!StringHelpers.IsFilled(code1) && !PinCodeSettingsStore.IsValidCode(pinCode))
                    {
                        ShowError("Неверный код");
                        return new NoActionResult();
                    }
                    if (!StringHelpers.IsFilled(code1))
                    {
                        code1 = pinCode;
                        ChangableTitle = "Введите новый код";
                        return new NoActionResult();
                    }
                    if (!StringHelpers.IsFilled(code2))
                    {
                        code2 = pinCode;
                        ChangableTitle = "Повторите код";
                        return new NoActionResult();
                    }
                    // For example, old "1111", new "2222", repeat "2222" turns the PIN on with
                    // "2222". A repeat of "3333" clears only code2, so the verified old code is
                    // kept and the new code is asked for again.
                    if (code2.Equals(pinCode))
                    {
                        PinCodeSettingsStore.TurnOn(pinCode);
                        return GoToNextScreen();
                    }

                    code2 = "";
                    ChangableTitle = "Введите новый код";
                    return new NoActionResult();

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Default navigation after a completed entry closes the screen. Subclasses override it to
        /// go somewhere else.
        /// </summary>
        public virtual IActionResult GoToNextScreen()
        {
            return new CloseScreenActionResult();
        }
    }
}
