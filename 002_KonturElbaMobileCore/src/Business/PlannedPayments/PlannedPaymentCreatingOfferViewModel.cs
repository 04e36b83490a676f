/*
 * Offers two ways to start a new planned payment: picking a source document from a list, or
 * opening an empty edit form from InitData.Create(). Both navigate with ScreenHistory.SkipMyself,
 * and the class attribute ties the screen to the PlannedPayment API restriction.
 */
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.Core.Business.PlannedPayments
{
    [ViewModelApiRestrictions(RestrictionType.PlannedPayment)]
    public class PlannedPaymentCreatingOfferViewModel : ElbaViewModel
    {
        public override string Title
        {
            get { return "Новая платёжка"; }
        }

        public IActionResult SelectDocument()
        {
            return GoTo<DocumentsForCreatingPlannedPaymentListViewModel>(ScreenHistory.SkipMyself);
        }

        public IActionResult CreateManually()
        {
            return GoTo<EditPlannedPaymentViewModel, EditPlannedPaymentViewModel.InitData>(EditPlannedPaymentViewModel.InitData.Create(), ScreenHistory.SkipMyself);
        }
    }
}
