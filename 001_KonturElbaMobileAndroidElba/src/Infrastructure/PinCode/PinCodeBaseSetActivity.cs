using Android.App;
using Kontur.Elba.Mobile.Core.Business.Requisites;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;

namespace Kontur.Elba.Mobile.AndroidElba.Infrastructure.PinCode
{
    public abstract class PinCodeBaseSetActivity<T> : PinCodeBaseActivity<T> where T : BasePinCodeSetViewModel
    {
        /// <summary>
        /// A new options object is built on each access; setting a PIN hides reset, logo and
        /// scanner.
        /// </summary>
        protected override ConfigOptions Config => new ConfigOptions
            {
                ResetPasswordButtonVisibility = false,
                TopLogoBlockVisibility = false,
                ShowScannerButton = false
            };

        private void SetPinCodeEnteredHandler(System.Action<string> action)
        {
            OnPinCodeEntered = action;
        }
        private IActionResult HandlePinCodeEntered(string pinCode)
        {
            return Model.PinCodeEntered(pinCode);
        }
    }
}
