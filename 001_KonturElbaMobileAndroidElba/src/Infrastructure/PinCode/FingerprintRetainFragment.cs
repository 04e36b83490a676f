/*
 * Runs fingerprint scanning from a retained fragment that has no UI. OnCreate builds a
 * FingerprintUiHelper from the system FingerprintManager and subscribes to its events. The helper
 * listens only between OnResume and OnPause. Results go to the host context when it implements
 * IFingerprintCallback.
 */
using Android.Hardware.Fingerprints;
using Android.OS;
using Android.Support.V4.App;
using Android.Widget;

namespace Kontur.Elba.Mobile.AndroidElba.Infrastructure.PinCode
{
    public class FingerprintRetainFragment : Fragment
    {
        private FingerprintUiHelper fingerprintUiHelper;
        private IFingerprintCallback fingerprintCallback;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // A retained fragment survives recreation of its host activity, so the helper and its
            // event subscriptions are not built again.
            RetainInstance = true;
            var fingerprintManager = (FingerprintManager)Context.GetSystemService(Android.Content.Context.FingerprintService);
            fingerprintUiHelper = new FingerprintUiHelper(fingerprintManager);
            fingerprintUiHelper.OnError += HandleError;
            fingerprintUiHelper.OnSuccess += HandleSuccess;
        }

        public override void OnAttach(Android.Content.Context context)
        {
            base.OnAttach(context);
            // If the host does not implement the callback, the field keeps its earlier value,
            // which is null at first, and the null-conditional calls drop the results.
            if (context is IFingerprintCallback callback)
            {
                fingerprintCallback = callback;
            }
        }

        private void HandleSuccess()
        {
            fingerprintCallback?.OnFingerprintCheckSuccess();
        }

        /// <summary>
        /// A null state shows the unrecognised-print message. ErrorLockout shows its own message.
        /// Every other error state is ignored.
        /// </summary>
        private void HandleError(FingerprintState? fingerprintState, string s)
        {
            if (fingerprintState == null)
            {
                fingerprintCallback?.ShowMessage("Отпечаток не распознан. Повторите попытку");
                return;
            }

            if (fingerprintState == FingerprintState.ErrorLockout)
            {
                // Вызывается в случаях, когда слишком много неудачных сканирований
                fingerprintCallback?.ShowMessage("Слишком много попыток. Повторите позжe");
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            fingerprintUiHelper.StartListening();
        }

        public override void OnPause()
        {
            base.OnPause();
            fingerprintUiHelper.StopListening();
        }
    }
}
