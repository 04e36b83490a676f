/*
 * Shows incoming bills as a list from which the user starts a planned payment (a payment order).
 * The constructor takes the base list's source provider as a DocumentViewBuilder and fixes its
 * filter to incoming bills, with recognitions hidden. Picking a bill opens
 * EditPlannedPaymentViewModel prefilled from that document. AddNew goes through
 * CreateDocumentService to create a bank statement in planned-payment mode, and CreateManually
 * opens the editor with empty data. Every navigation passes ScreenHistory.SkipMyself.
 */
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.Business.ElbaContent;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.OrganizationSelection;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.ElbaContent;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Kontur.Elba.Mobile.Core.Business.PlannedPayments
{
	[ViewModelApiRestrictions(RestrictionType.PlannedPayment)]
	public class DocumentsForCreatingPlannedPaymentListViewModel : MainListElbaViewModel<DocumentViewData>
	{
		private readonly CreateDocumentService createDocumentService;

		public override string Title => "Платёжка на основе счёта";

		protected override WhatsNewTopic WhatsNewBannerTopic => WhatsNewTopic.Undefined;
	    public override bool FilterTurnedOn => false;
		DocumentViewBuilder DocumentViewBuilder { get; set; }

		public DocumentsForCreatingPlannedPaymentListViewModel(IServer server,
															   Func<IListSourceProvider<DocumentViewData>> sourceProviderFactory,
															   ICurrentPlatformDetector currentPlatformDetector,
															   OrganizationSelectionService organizationSelectionService,
															   OrganizationRepository organizationRepository,
															   AnalyticsWrapper analitics,
															   ExceptionsHandler exceptionsHandler,
															   IOrganizationScope organizationScope,
															   FilterRepository filterRepository,
															   CreateDocumentService createDocumentService,
															   IWhatsNewBannerService whatsNewBannerService)
			: base(server,
				   sourceProviderFactory,
				   currentPlatformDetector,
				   organizationSelectionService,
				   organizationRepository,
				   analitics,
				   exceptionsHandler,
				   organizationScope,
				   filterRepository,
				   whatsNewBannerService)
		{
			this.createDocumentService = createDocumentService;

			// The source provider built from sourceProviderFactory must be a DocumentViewBuilder;
			// any other type makes this cast throw InvalidCastException during construction.
			DocumentViewBuilder = (DocumentViewBuilder)sourceProvider;
			// The filter is set once here. FilterTurnedOn is false and ClearFilterWithoutReloading
			// does nothing, so the list stays limited to incoming bills.
			DocumentViewBuilder.FilterData = DocumentListFilterData
				.CreateEmpty(DocumentsQuerieMode.Incoming)
				.ChangeType(FilterDocumentType.IncomingBill);
			DocumentViewBuilder.ShowRecognitions = false;
		}

		public override Task UpdateListIfEdited()
		{
			// Reloads every time it is called, without checking whether anything was actually
			// edited.
			return ReloadData(true);
		}

		public override bool IHaveNoItemsAndIMustShowPanel()
		{
			// The empty-list panel is requested exactly when ListSource has no items.
			return !ListSource.Any();
		}

		public override void ClearFilterWithoutReloading() { }

		public override Task<IActionResult> GoToDetail(DocumentViewData item)
		{
			// Wraps the synchronous navigation result in a completed task to satisfy the async
			// override.
			return Task.FromResult<IActionResult>(GoTo<EditPlannedPaymentViewModel, EditPlannedPaymentViewModel.InitData>(EditPlannedPaymentViewModel.InitData.CreateFromDocument(item.Document, false), ScreenHistory.SkipMyself));
		}

		public override Task<IActionResult> AddNew()
		{
			return CreateDocument();
		}

		public async Task<IActionResult> CreateDocument()
		{
			// Asks for a bank statement document in ForPlannedPayment mode and leaves the three
			// optional arguments null.
			return await createDocumentService.GoToCreateDocument(MobileDocumentType.BankStatement, null, null, null, ScreenHistory.SkipMyself, EditDocumentInputModel.DocumentCreatingMode.ForPlannedPayment);
		}

		public IActionResult CreateManually()
		{
			// Opens the editor with InitData.Create() rather than data taken from a document.
			return GoTo<EditPlannedPaymentViewModel, EditPlannedPaymentViewModel.InitData>(EditPlannedPaymentViewModel.InitData.Create(), ScreenHistory.SkipMyself);
		}
	}
}
