/*
 * Turns the platform fingerprint callback into two events: one for a recognised finger, one for
 * errors, help hints and rejected fingers. StartListening starts a scan with a new cancellation
 * signal. StopListening cancels that signal and sets selfCancelled, so the error the platform
 * reports for that cancellation is not passed on. StopListening before any StartListening does
 * nothing.
 */
using System;
using Android.Hardware.Fingerprints;
using Android.OS;
using Object = Java.Lang.Object;

namespace Kontur.Elba.Mobile.AndroidElba.Infrastructure.PinCode
{
    public class FingerprintUiHelper : FingerprintManager.AuthenticationCallback
    {
        private readonly FingerprintManager fingerprintManager;
        private CancellationSignal cancellationSignal;
        private bool selfCancelled;

        public event Action OnSuccess;
        public event Action<FingerprintState?, string> OnError;

        public FingerprintUiHelper(FingerprintManager fingerprintManager)
        {
            this.fingerprintManager = fingerprintManager;
        }

        public void StartListening()
        {
            cancellationSignal = new CancellationSignal();
            selfCancelled = false;
            // No crypto object and no handler are passed, so this only checks for an enrolled
            // finger and is not tied to a key.
            fingerprintManager.Authenticate(
                null, cancellationSignal, FingerprintAuthenticationFlags.None, 
                this, null);
        }

        public void StopListening()
        {
            if (cancellationSignal == null)
                return;
            selfCancelled = true;
            cancellationSignal.Cancel();
            cancellationSignal = null;
        }

        public override void OnAuthenticationError(FingerprintState errorCode, Java.Lang.ICharSequence errString)
        {
            // Errors that arrive after our own cancel are swallowed. Any other error, such as a
            // lockout, reaches OnError with its code and text.
            if (!selfCancelled)
            {
                OnError?.Invoke(errorCode, errString.ToString());
            }
        }

        public override void OnAuthenticationHelp(FingerprintState helpCode, Java.Lang.ICharSequence helpString)
        {
            // Help hints reuse OnError, so subscribers get them with the help code as the state.
            OnError?.Invoke(helpCode, helpString.ToString());
        }

        public override void OnAuthenticationFailed()
        {
            // A finger that does not match has no code or message, so both arguments are null.
            OnError?.Invoke(null, null);
        }

        public override void OnAuthenticationSucceeded(FingerprintManager.AuthenticationResult result)
        {
            OnSuccess?.Invoke();
        }
    }
}
