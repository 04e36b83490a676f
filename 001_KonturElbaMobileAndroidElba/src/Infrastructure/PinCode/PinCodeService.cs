/*
 * Android side of the PIN lock. It decides from PinCodeSettingsStore and demo mode whether the
 * entry screen is needed, and navigates to it. A fingerprint counts as available only on SDK 23 or
 * later, with a FingerprintManager, detected hardware and enrolled prints. Below SDK 28, scanning
 * runs in a FingerprintRetainFragment added to the current activity, which reports to its host
 * through IFingerprintCallback. From SDK 28, a BiometricPrompt over PinCodeEnterActivity calls
 * that activity's OnFingerprintCheckSuccess action. IsForeground treats any positive ActivityRefs
 * as foreground.
 */
using System;
using Android.Content;
using Android.Hardware.Biometrics;
using Android.Hardware.Fingerprints;
using Android.OS;
using Android.Runtime;
using Kontur.Elba.Mobile.AndroidElba.Keepers;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Business.Requisites;
using Kontur.Elba.Mobile.Core.Infrastructure;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using PinCodeSettingsStore = Kontur.Elba.Mobile.Core.Infrastructure.PinCode.PinCodeSettingsStore;

namespace Kontur.Elba.Mobile.AndroidElba.Infrastructure.PinCode
{
    public class PinCodeService : IPinCodeService
    {
        private readonly PinCodeSettingsStore pinCodeSettingsStore;
        private readonly IScreenNavigator screenNavigator;
        private readonly IInstallationHistory installationHistory;

        public bool IsWaitingPinCode { get; set; }
        public int ActivityRefs { get; set; }
        public bool FileSelecting { get; set; }

        public PinCodeService(PinCodeSettingsStore pinCodeSettingsStore, IScreenNavigator screenNavigator, IInstallationHistory installationHistory)
        {
            this.pinCodeSettingsStore = pinCodeSettingsStore;
            this.screenNavigator = screenNavigator;
            this.installationHistory = installationHistory;
        }

        /// <summary>
        /// A lock that is on, with its timeout on and not yet timed out, is not shown. Otherwise
        /// the result is true when the lock is on and the app is not in demo mode. For example: on,
        /// timeout on, timed out, not demo gives true.
        /// </summary>
        public bool NeedToShow()
        {
            if (pinCodeSettingsStore.IsTurnedOn() &&
                pinCodeSettingsStore.IsTurnedOnTimout() &&
                !pinCodeSettingsStore.IsTimouted())
                return false;

            return pinCodeSettingsStore.IsTurnedOn() && !installationHistory.DemoMode;
        }

        /// <summary>
        /// Makes the same decision as NeedToShow, but on true it also opens the entry screen with
        /// AlreadyLogined set.
        /// </summary>
        public bool ShowPinCodeWindowIfNeed()
        {
            if (pinCodeSettingsStore.IsTurnedOn() &&
                pinCodeSettingsStore.IsTurnedOnTimout() &&
                !pinCodeSettingsStore.IsTimouted())
            {
                return false;
            }

            if (!pinCodeSettingsStore.IsTurnedOn() || installationHistory.DemoMode)
            {
                return false;
            }

            screenNavigator.GoTo(typeof(PinCodeEnterViewModel), data: new PinCodeEnterViewModel.InitData { AlreadyLogined = true });
            return true;
        }

        public bool IsFingerprintAvailable()
        {
            if ((int) Build.VERSION.SdkInt < 23)
                return false;

            // Without a kept activity there is no manager, and the method returns false.
            var fingerprintManager = ActivityKeeper.Instance.Activity?.GetSystemService(Context.FingerprintService) as FingerprintManager;
            return fingerprintManager != null && fingerprintManager.IsHardwareDetected &&
                   fingerprintManager.HasEnrolledFingerprints;
        }

        public void ShowFingerprintIfNeed()
        {
            if (!IsFingerprintAvailable() || !pinCodeSettingsStore.IsTurnedOnTouchId())
            {
                return;
            }

            // Below API 28 the fragment-based FingerprintManager path is used; from 28,
            // BiometricPrompt is used.
            if ((int)Build.VERSION.SdkInt < 28)
            {
                ShowFingerprintUsingFingerprintManager();
            }
            else
            {
                ShowFingerprintUsingBiometricManager();
            }
        }

        private void ShowFingerprintUsingFingerprintManager()
        {
            var fm = ActivityKeeper.Instance.Activity.SupportFragmentManager;
            var fingerprintFragment = fm.FindFragmentByTag("fingerprintFragment");

            // An attached fragment under this tag means scanning is already set up, so repeated
            // resumes do not stack fragments.
            if (fingerprintFragment != null && fingerprintFragment.IsAdded)
            {
                return;
            }

            var retainFragment = new FingerprintRetainFragment();
            fm.BeginTransaction().Add(retainFragment, "fingerprintFragment").Commit();
        }

        private void ShowFingerprintUsingBiometricManager()
        {
            // The prompt needs the entry activity's success action, so nothing is shown over any
            // other activity.
            var activity = ActivityKeeper.Instance.Activity as PinCodeEnterActivity;
            if (activity == null)
            {
                return;
            }

            var prompt = new BiometricPrompt.Builder(activity)
                .SetTitle("Вход в Эльбу")
                .SetNegativeButton("Отмена", activity.MainExecutor, new DialogInterfaceOnClickListener())
                .Build();

            var cancelSignal = new CancellationSignal();

            // Only success is wired; failure and help keep their no-op defaults.
            var callback = new BiometricAuthenticationCallback
            {
                Success = result => activity.OnFingerprintCheckSuccess?.Invoke(),
            };

            prompt.Authenticate(cancelSignal, activity.MainExecutor, callback);
        }

        public void HidePinCodeIfNeed()
        {
            // don't write any code here because this method have to work when app goes on background
            // and app will not allow any operations when app goes to background
        }

        public bool IsForeground()
        {
            return ActivityRefs > 0;
        }

        public bool IsFaceIdAvailable()
        {
            // Android does not support face ID at the moment but officially expected
            // https://developer.android.com/reference/android/hardware/biometrics/BiometricPrompt
            return false;
        }

        /// <summary>
        /// Turns the platform callbacks into replaceable delegates. Each delegate defaults to a
        /// no-op, so one that is never set does nothing.
        /// </summary>
        private class BiometricAuthenticationCallback: BiometricPrompt.AuthenticationCallback
        {
            public override void OnAuthenticationSucceeded(BiometricPrompt.AuthenticationResult result)
            {
                base.OnAuthenticationSucceeded(result);
                Success(result);
            }

            public override void OnAuthenticationFailed()
            {
                base.OnAuthenticationFailed();
                Failed();
            }

            public override void OnAuthenticationHelp(BiometricAcquiredStatus helpCode, Java.Lang.ICharSequence helpString)
            {
                base.OnAuthenticationHelp(helpCode, helpString);
                Help(helpCode, helpString);
            }

            public Action<BiometricPrompt.AuthenticationResult> Success = result => { };
            public Action Failed = () => { };
            public Action<BiometricAcquiredStatus, Java.Lang.ICharSequence> Help = (status, helpString) => { };
        }
    }
}
