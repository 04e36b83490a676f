/*
 * Screen model that offers two actions, opening the mobile app's store page and sharing the FAQ
 * link, and both go to the injected DssHelper. It also shows a button label that names the current
 * platform's store.
 */
using Kontur.Elba.Mobile.Core.ModelBinding;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using SimpleContainer.Interface;

namespace Kontur.Elba.Mobile.Core.Business.DSS
{
    public class DssHelpNoApplicationViewModel : ElbaViewModel
    {
        private readonly DssHelper dssHelper;
        public override string Title => "";

        /// <summary>
        /// This is recomputed on each read from the detected platform, so it always matches the
        /// store that DownloadApplication opens.
        /// </summary>
        public string DownloadApplicationText => dssHelper.DownloadApplicationText();

        public DssHelpNoApplicationViewModel(DssHelper dssHelper)
        {
            this.dssHelper = dssHelper;
        }
        
        public IActionResult DownloadApplication()
        {
            return dssHelper.DownloadApplication();
        }
        
        public IActionResult SaveLink()
        {
            return dssHelper.SaveLink();
        }
    }
}
