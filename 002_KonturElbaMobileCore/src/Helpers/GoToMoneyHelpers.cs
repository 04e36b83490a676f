using System.Linq;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;

namespace Kontur.Elba.Mobile.Core.Helpers
{
    public class GoToMoneyHelpers : ElbaViewModel
    {
        private readonly PaymentReferencesProvider paymentReferencesProvider;
        private readonly OrganizationRepository organizationRepository;

        public GoToMoneyHelpers(
            OrganizationRepository organizationRepository,
            PaymentReferencesProvider paymentReferencesProvider)
        {
            this.organizationRepository = organizationRepository;
            this.paymentReferencesProvider = paymentReferencesProvider;
        }

        /// <summary>
        /// Without an organization, the reference lists are looked up as for LegalService.
        /// </summary>
        private MobileLegalFormType LegalForm => organizationRepository.Get()?.LegalForm ?? MobileLegalFormType.LegalService;

        /// <summary>
        /// Opens the editor only if the line's operation type and document type are still in the
        /// reference lists for its form of money, direction and legal form. A blank document type
        /// code is allowed. SingleOrDefault throws if two entries share a key. rvoPlanInfo, a plan the
        /// line pays, has no field in the editor: it opens the line alone.
        /// </summary>
        public Task<IActionResult> GoToDetail(KdrLine kdrLine, KdrLineListFilterData filterData = null, System.Action<EditKdrLineViewModel> onModalResult = null, object rvoPlanInfo = null)
        {
            if (kdrLine == null)
                return Task.FromResult((IActionResult) new NoActionResult());

            var operationTypeIsOK = paymentReferencesProvider.GetOperationTypesList(kdrLine.FormOfMoney, !kdrLine.IsCredit, LegalForm)
                .SingleOrDefault(x => x.Key == kdrLine.OperationTypeCode) != null;

            var documentTypeIsOk = paymentReferencesProvider.GetDocumentTypesList(kdrLine.FormOfMoney, !kdrLine.IsCredit, LegalForm)
                .SingleOrDefault(x => x.Key == kdrLine.KdrDocumentTypeCode) != null;

            if (operationTypeIsOK && (documentTypeIsOk || kdrLine.KdrDocumentTypeCode.IsNotFilled()))
            {
                // The modal variant hands the editor back to the caller, cast to
                // EditKdrLineViewModel.
                if (onModalResult != null)
                    // ReSharper disable once RedundantTypeArgumentsOfMethod
                    // В данном случае явное указание TViewModelResult является обязательным,
                    // т.к. IIntent.Callback является Action<object>,
                    // без указания типа компилятор выводит тип объекта как EditKdrLineViewModel, что приводит к ошибкам
                    return Task.FromResult((IActionResult)GoToModalFullScreen<EditKdrLineViewModel, EditKdrLineViewModelInputData>(
                        new EditKdrLineViewModelInputData(
                            kdrLine.Id,
                            false,
                            filterData),
                        result =>
                        {
                            onModalResult((EditKdrLineViewModel) result);
                        }));
                
                return Task.FromResult((IActionResult) GoToFullscreen<EditKdrLineViewModel, EditKdrLineViewModelInputData>(
                    new EditKdrLineViewModelInputData(
                        kdrLine.Id,
                        false,
                        filterData)));
            }

            // The line no longer matches the cached lists. The cache timer is invalidated so a
            // refresh reloads them, and the user is asked to refresh.
            paymentReferencesProvider.InvalidateCacheTimer();
            return Task.FromResult((IActionResult) new AlertActionResult("Данные немного устарели. Пожалуйста, обновите страницу."));
        }
    }
}
