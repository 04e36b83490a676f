/*
 * Backs a screen for a document that cannot be edited in the app. Init stores the document id.
 * GoToWeb either returns a no-connection alert or passes two id-bearing paths to
 * GoToWebWithAuthHelper, and CloseScreen only closes the screen.
 */
using System;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    public class DiadocCantEditViewModel : ElbaViewModel, IInitableModel<Guid>
    {
        private readonly GoToWebWithAuthHelper goToWebHelper;
        private readonly INetworkAvailability networkAvailability;

        private Guid DocumentId { get; set; }

        /// <summary>
        /// Display texts read by the view; they are public mutable fields, not properties.
        /// </summary>
        public string Text1 = "Вы отправляли этот документ в\u00A0Диадок";
        public string Text2 = "Если вы хотите отредактировать документ, перейдите в\u00A0веб\u00A0версию";
        public string GoToWebButtonTitle = "Перейти в веб версию";
        public string CloseScreenButtonTitle = "Не сейчас";

        public DiadocCantEditViewModel(
            GoToWebWithAuthHelper goToWebHelper,
            INetworkAvailability networkAvailability)
        {
            this.goToWebHelper = goToWebHelper;
            this.networkAvailability = networkAvailability;
        }

        public void Init(Guid documentId)
        {
            DocumentId = documentId;
        }

        public IActionResult CloseScreen()
        {
            return Close();
        }

        public IActionResult GoToWeb()
        {
            // The network is checked first so the helper is never called offline; the alert result
            // is returned in its place.
            if (!networkAvailability.IsAvailable())
            {
                return new AlertActionResult("Нет соединения с интернетом");
            }
            // Both strings interpolate the same DocumentId set by Init, and the third argument is
            // passed unchanged to the helper.
            return goToWebHelper.GoToWeb(
                $"Business/Documents/Preview/DocumentPreview?id={DocumentId}",
                $"name=DocumentPreview&id={DocumentId}",
                true);
        }
    }
}
