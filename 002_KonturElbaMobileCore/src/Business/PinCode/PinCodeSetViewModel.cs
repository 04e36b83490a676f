/*
 * Opens the PIN set screen in the mode passed as init data; Init stores the mode before calling
 * ResetTitle, and the remaining behaviour comes from the base class.
 */
using Kontur.Elba.Mobile.Core.Infrastructure;
using Kontur.Elba.Mobile.Core.Infrastructure.PinCode;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.UI.ActionResults;


namespace Kontur.Elba.Mobile.Core.Business.Requisites
{
    public class PinCodeSetViewModel : BasePinCodeSetViewModel, IInitableModel<PinCodeSetPageMode>
    {
        public PinCodeSetViewModel(PinCodeSettingsStore pinCodeSettingsStore, IPinCodeService pinCodeService)
            : base(pinCodeSettingsStore, pinCodeService)
        {
        }

        public void Init(PinCodeSetPageMode mode)
        {
            Mode = mode;
            ResetTitle();
        }
    }
}
