/*
 * PIN entry screen used to unlock the app. Bind connects the keypad's entered code, scanner, reset
 * and fingerprint-success actions to the view model. Between OnStart and OnStop it marks the
 * injected PinCodeService as waiting for a PIN, and on each resume it asks the service to start
 * fingerprint checks. Pressing back twice exits.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Requisites;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using PinCodeSettingsStore = Kontur.Elba.Mobile.Core.Infrastructure.PinCode.PinCodeSettingsStore;

namespace Kontur.Elba.Mobile.AndroidElba.Infrastructure.PinCode
{
    [NavigationBarWhite]
    [Activity(ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation,
        WindowSoftInputMode = SoftInput.AdjustNothing)]
    public class PinCodeEnterActivity : PinCodeBaseActivity<PinCodeEnterViewModel>, IFingerprintCallback
    {
        [SimpleContainer.Infection.Inject]
        private PinCodeService systemPinCodeService;

        /// <summary>
        /// Once the first back press sets it, nothing resets it, so any later back press finishes
        /// the task's activities.
        /// </summary>
        private bool readyToExit;

        public Action OnFingerprintCheckSuccess;

        public override void OnBackPressed()
        {
            if (readyToExit)
            {
                FinishAffinity();
                return;
            }

            this.ShowToast("Нажмите ещё раз кнопку \"Назад\" для выхода из приложения");
            readyToExit = true;
        }

        protected override void OnStart()
        {
            base.OnStart();
            systemPinCodeService.IsWaitingPinCode = true;
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Runs on every resume; below SDK 28 the service skips adding a second fragment if one
            // is already attached.
            pinCodeService.ShowFingerprintIfNeed();
        }

        protected override void OnStop()
        {
            base.OnStop();
            systemPinCodeService.IsWaitingPinCode = false;
        }

        /// <summary>
        /// Only the exact default prompt is swapped for the longer one that mentions the finger,
        /// and only when the top hint is on; every other title passes through unchanged.
        /// </summary>
        public string ChangableTitle
        {
            get
            {
                var title = Model.ChangableTitle;
                return ShouldShowTopFingerprintInfo && title == "Введите код"
                    ? "Введите код или приложите палец"
                    : title;
            }

        }

        public override void Bind(ModelBinder binder)
        {
            // The scanner action is added with +=, while the other three actions are assigned.
            binder.BindAction(action => OnScannerButtonClick += action, () => Model.ShowFingerprint());
            binder.BindAction<string>(action => OnPinCodeEntered = action, pinCode => Model.PinCodeEntered(pinCode));
            // The fragment path reaches this field through the IFingerprintCallback method below,
            // and the SDK 28 prompt invokes it directly; both close the screen.
            binder.BindAction(action => OnFingerprintCheckSuccess = action, () => Model.CloseScreen());
            binder.BindAction(action => OnResetPasswordButtonClick = action, () => Model.ResetPinCode());

            binder.Bind(() => EnteringComplete, () => Model.EnteringComplete);
            binder.Bind(() => TopTextView.Text, () => ChangableTitle);

            // A model error shakes the dots block.
            Model.OnError += ShakeScreenOnError;
        }

        protected override ConfigOptions Config => new ConfigOptions
        {
            ResetPasswordButtonVisibility = true,
            TopLogoBlockVisibility = true,
            ShowScannerButton = true,
        };

        /// <summary>
        /// The explicit interface method forwards to the public action field of the same name.
        /// </summary>
        void IFingerprintCallback.OnFingerprintCheckSuccess()
        {
            OnFingerprintCheckSuccess?.Invoke();
        }

        /// <summary>
        /// Shows fragment messages in the title and shakes it.
        /// </summary>
        public void ShowMessage(string message)
        {
            TopTextView.Text = message;
            ShakeTopTextScreenOnError();
        }
    }
}
