/*
 * Screen model that shows a certificate's name and validity period, which it receives through
 * Init, and can share the FAQ link through DssHelper. DssHelpViewModel.GoToNoOperation fills the
 * InitData.
 */
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using SimpleContainer.Interface;

namespace Kontur.Elba.Mobile.Core.Business.DSS
{
    public class DssHelpNoOperationViewModel : ElbaViewModel, IInitableModel<DssHelpNoOperationViewModel.InitData>
    {
        private readonly DssHelper dssHelper;

        public string CertDate { get; private set; }
        public string CertName { get; private set; }

        public DssHelpNoOperationViewModel(DssHelper dssHelper)
        {
            this.dssHelper = dssHelper;
        }

        public IActionResult SaveLink()
        {
            return dssHelper.SaveLink();
        }
        
        /// <summary>
        /// The values are copied as they are, so the caller must pass text that is already
        /// formatted. DssHelpViewModel uses non-breaking spaces and a dash between the two dates.
        /// </summary>
        public void Init(InitData data)
        {
            CertName = data.CertName;
            CertDate = data.CertDate;
        }

        public class InitData
        {
            public string CertName { get; set; }
            public string CertDate { get; set; }
        }

    }
}
