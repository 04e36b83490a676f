using Android.App;
using Kontur.Elba.Mobile.Core.Business.Requisites;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;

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

        /// <summary>
        /// Every full code goes to the model, which keeps the steps of setting it; the skip button
        /// is there only when the code is offered on the first login.
        /// </summary>
        public override void Bind(ModelBinder binder)
        {
            binder.BindAction<string>(SetPinCodeEnteredHandler, HandlePinCodeEntered);
            binder.BindAction(SkipButton.OnClick(), () => Model.GoToNextScreen());
            binder.Bind(() => SkipButton.Visibility, () => Model.ShowSkipButton.ToVisible());
            binder.Bind(() => EnteringComplete, () => Model.EnteringComplete);
            binder.Bind(() => TopTextView.Text, () => Model.ChangableTitle);

            Model.OnError += ShakeScreenOnError;
        }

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
