/*
 * Screen model with one action, SaveLink, which passes straight to the injected DssHelper and
 * returns its share result for the FAQ link; DssHelpViewModel.GoToForgotKey pushes it.
 */
using Kontur.Elba.Mobile.Core.ModelBinding;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using SimpleContainer.Interface;

namespace Kontur.Elba.Mobile.Core.Business.DSS
{
    public class DssHelpForgotKeyViewModel : ElbaViewModel
    {
        private readonly DssHelper dssHelper;
        public DssHelpForgotKeyViewModel(DssHelper dssHelper)
        {
            this.dssHelper = dssHelper;
        }
        
        /// <summary>
        /// Produces the same result as SaveLink on the other help screens, because all of them
        /// delegate to DssHelper.
        /// </summary>
        public IActionResult SaveLink()
        {

            return dssHelper.SaveLink();
        }
    }
}
