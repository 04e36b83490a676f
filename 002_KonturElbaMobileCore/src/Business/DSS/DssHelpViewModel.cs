/*
 * Entry help screen that holds certificate data passed in through Init. It navigates to one of
 * three help sub-screens, each pushed onto the screen history so back returns here. Only the
 * no-operation branch uses the certificate data, which it converts into display strings for that
 * screen's InitData.
 */
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.DSS;

namespace Kontur.Elba.Mobile.Core.Business.DSS
{
    public class DssHelpViewModel : ElbaViewModel, IInitableModel<MobileCertificateInfoViewData>
    {
        public MobileCertificateInfoViewData certificateInfoViewData { get; set; }


        public void Init(MobileCertificateInfoViewData data)
        {
            certificateInfoViewData = data;
        }
        
        /// <summary>
        /// The target gets no init data, because its only dependency, DssHelper, comes through its
        /// constructor.
        /// </summary>
        public IActionResult GoToNoApplication()
        {
            return GoTo<DssHelpNoApplicationViewModel>(ScreenHistory.Push);
        }

        public IActionResult GoToNoOperation()
        {
            // Init must run first, because a null certificateInfoViewData makes the Name access
            // throw. If ValidFrom is null, the ?. yields null and concatenation treats it as
            // empty, so CertDate starts with the non-breaking space and dash. A null ValidTo
            // leaves the dash trailing.
            var certDate = new DssHelpNoOperationViewModel.InitData
            {
                CertName = certificateInfoViewData.Name.ReplaceSpacesWithNbsp(),
                CertDate =
                    certificateInfoViewData.ValidFrom?.ReplaceSpacesWithNbsp() + "\u00A0— " +
                    certificateInfoViewData.ValidTo?.ReplaceSpacesWithNbsp(),
            };
            return GoTo<DssHelpNoOperationViewModel, DssHelpNoOperationViewModel.InitData>(certDate, ScreenHistory.Push);
        }

        public IActionResult GoToForgotKey()
        {
            return GoTo<DssHelpForgotKeyViewModel>(ScreenHistory.Push);
        }
    }
}
