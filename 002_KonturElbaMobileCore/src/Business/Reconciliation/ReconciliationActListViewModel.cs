/*
 * Lists the reconciliation acts of one contractor, with list loading and most screen behaviour
 * coming from MainListElbaViewModel. Init stores the contractor id both here and on the list
 * builder. AddNew uses that id to start creating an act, and tapping an item opens
 * DetailReconciliationActViewModel for that act. Filtering and the header are switched off.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.Business.Contractors;
using Kontur.Elba.Mobile.Core.Business.ElbaContent;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.OrganizationSelection;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.DomainModel.ReconciliationAct;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting;

namespace Kontur.Elba.Mobile.Core.Business.Reconciliation
{
    public class ReconciliationActListViewModel : MainListElbaViewModel<ReconciliationActViewData>,
        IInitableModel<Guid>
    {
        
        private readonly ReconciliationDateNavigator reconciliationDateNavigator;

        /// <summary>
        /// The base class's list source provider, cast to ReconciliationListBuilder so the
        /// contractor id can be handed to it.
        /// </summary>
        private ReconciliationListBuilder ViewBuilder { get; set; }

        public override string Title => "Все акты сверки";

        private Guid ContractorId { get; set; }

        public override bool ShowHeader()
        {
            return false;
        }

        public ReconciliationActListViewModel(
            IServer server,
            Func<IListSourceProvider<ReconciliationActViewData>> sourceProviderFactory,
            ICurrentPlatformDetector currentPlatformDetector,
            OrganizationSelectionService organizationSelectionService,
            OrganizationRepository organizationRepository,
            AnalyticsWrapper analytics,
            ExceptionsHandler exceptionsHandler,
            IOrganizationScope organizationScope,
            FilterRepository filterRepository,
            ReconciliationDateNavigator reconciliationDateNavigator,
            IWhatsNewBannerService whatsNewBannerService)
            : base(server, sourceProviderFactory,
                currentPlatformDetector,
                organizationSelectionService, organizationRepository, analytics, exceptionsHandler,
                organizationScope,
                filterRepository,
                whatsNewBannerService)
        {
            this.reconciliationDateNavigator = reconciliationDateNavigator;
            // Throws InvalidCastException if the injected factory yields any provider other than
            // ReconciliationListBuilder.
            ViewBuilder = (ReconciliationListBuilder) sourceProvider;
        }

        public override async Task UpdateListIfEdited()
        {
            // Any edit triggers a full reload through the base class, passing true.
            await ReloadData(true);
        }

        public override bool IHaveNoItemsAndIMustShowPanel()
        {
            // The empty-list panel is shown exactly when the list source has no items.
            return !ListSource.Any();
        }

        /// <summary>
        /// Left empty because FilterTurnedOn is always false, so there is no filter to clear.
        /// </summary>
        public override void ClearFilterWithoutReloading()
        {
        }

        public override Task<IActionResult> GoToDetail(ReconciliationActViewData item)
        {
            // Navigation happens synchronously; the result is only wrapped in a completed task to
            // satisfy the async base signature.
            return Task.FromResult<IActionResult>(GoTo<DetailReconciliationActViewModel, Guid>(
                item.ReconciliationAct.Id,
                ScreenHistory.Push));
        }

        public override bool FilterTurnedOn => false;

        public override Task<IActionResult> AddNew()
        {
            // Starts creating a new act for the stored contractor; the navigator receives both
            // flags as false.
            return Task.FromResult(reconciliationDateNavigator.Create(ContractorId, false, false));
        }

        public void Init(Guid contractorId)
        {
            // AddNew reads ContractorId, so Init must run first; otherwise the id is Guid.Empty.
            ContractorId = contractorId;
            ViewBuilder.ContractorId = contractorId;
        }
    }
}
