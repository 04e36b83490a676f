/*
 * Builds display models for a document list and a document detail screen from locally stored
 * documents, contractors, items, sent markers, payment links and Diadoc statuses. List pages come
 * from GetItems, which applies FilterData, or from GetFilteredByTextItems, which takes ids from
 * the search index. Both batch-load contractors for the page and pass everything to BuildViews. On
 * the first page of incoming documents, recognition tasks are put at the top. Detail screens go
 * through GetById or GetByIdOrDefault into formatDocumentViewDataDetail. FilterData and
 * ShowRecognitions are caller-set state, read again on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Common;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Profiler;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Xamarin.DataContracts.CrossplatformEnums;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
	public class DocumentViewBuilder : IListSourceProvider<DocumentViewData>
	{
		private readonly IProfiler profiler;
		private readonly OrganizationRepository organizationRepository;
		private readonly IDocumentsQueries documentsQueries;
		private readonly DeadlineService deadlineService;
		private readonly IDocumentRecognitionManager documentRecognitionManager;
		private readonly IDateTimeService dateTimeService;
		private readonly IOrganizationScope organizationScope;
		private readonly DocumentSearchIndexRepository documentSearchIndexRepository;

		/// <summary>
		/// Starts as an empty outgoing filter from the constructor. Its Mode picks the document
		/// source on both list paths and gates the recognition rows.
		/// </summary>
		public DocumentListFilterData FilterData { get; set; }
		/// <summary>
		/// Write-only from outside; read only to decide whether recognition tasks are put in front
		/// of the first page.
		/// </summary>
		public bool ShowRecognitions { private get; set; }

		public DocumentViewBuilder(
			IOrganizationScope organizationScope,
			DocumentSearchIndexRepository documentSearchIndexRepository,
			IProfiler profiler,
			OrganizationRepository organizationRepository,
			IDocumentsQueries documentsQueries,
			DeadlineService deadlineService,
			IDocumentRecognitionManager documentRecognitionManager,
			IDateTimeService dateTimeService)
		{
			this.organizationScope = organizationScope;
			this.documentSearchIndexRepository = documentSearchIndexRepository;
			this.profiler = profiler;
			this.organizationRepository = organizationRepository;
			this.documentsQueries = documentsQueries;
			this.deadlineService = deadlineService;
			this.documentRecognitionManager = documentRecognitionManager;
			this.dateTimeService = dateTimeService;
			// Gives FilterData a value before any call, since both list paths dereference
			// FilterData.Mode.
			FilterData = DocumentListFilterData.CreateEmpty(DocumentsQuerieMode.Outcoming);
		}

		public IEnumerable<DocumentViewData> GetItems(int skip, int take)
		{
			return GetItems(skip, take, true);
		}

		/// <summary>
		/// With useFilter false, only the Mode from FilterData is kept; the contractor, type,
		/// period and need-attention conditions are dropped. The empty-search path uses this.
		/// </summary>
		private IEnumerable<DocumentViewData> GetItems(int skip, int take, bool useFilter)
		{
			using (profiler.Step("GetDocumentList"))
			{
				// Newest date first, with ties broken by local and then remote update time, so
				// Skip and Take cut pages from one fixed order.
				var query = documentsQueries.Request(FilterData.Mode)
					.OrderByDescending(x => x.Date)
					.ThenByDescending(x => x.LocalUpdated)
					.ThenByDescending(x => x.RemoteUpdated);
				if (useFilter)
				{
					// A contractor whose Id is Guid.Empty stands for documents without a
					// contractor, so it matches a null ContractorId instead of comparing ids.
					if (FilterData.Contractor != null)
						query = FilterData.Contractor.Id == Guid.Empty
							? query.Where(x => x.ContractorId == null)
							: query.Where(x => x.ContractorId == FilterData.Contractor.Id);
					if (FilterData.Type != null)
					{
						// One filter type maps to a set of document types, so membership in that
						// set is tested.
						var types = FilterDocumentTypeHelper.MapToTypes(FilterData.Type.Value);
						query = query.Where(x => types.Contains(x.Type));
					}
					if (FilterData.Period != null)
						query = query.Where(x => x.Date >= FilterData.Period.StartDate && x.Date <= FilterData.Period.EndDate);
					if (FilterData.NeedAttention)
						query = query.Where(x => MobileDocumentStatusNeedAttention.Statuses.Contains(x.Status));
				}
				// Paging is done before contractors and items are loaded, so only the rows of this
				// page are looked up.
				Document[] documents = query.Skip(skip).Take(take).ToArray();
				var contractors = GetContractors(documents);
				var result = BuildViews(documents, contractors).ToList();
				// Recognition tasks are added only when skip is 0, so they appear once, above the
				// first page, and are not counted in take.
				if (skip == 0 && ShowRecognitions && FilterData.Mode == DocumentsQuerieMode.Incoming)
				{
					var recognizedDocs = documentRecognitionManager.GetTasks(FilterData).ToArray();
					bool isHasOnlyRecognizedItems = !result.Select(x => !x.IsRecognitionItem).Any();
					if (recognizedDocs.Length > 0)
						result.InsertRange(0, GetArrayWithChangedFirstAndLastItems(recognizedDocs, isHasOnlyRecognizedItems));
				}
				// Flags the final element of the combined list. Each page marks its own last row.
				if (result.Any())
					result.LastOrDefault().IsLastItem = true;
				return result;
			}
		}

		/// <summary>
		/// A null or empty search text falls back to the plain list, with FilterData conditions
		/// ignored.
		/// </summary>
		public IEnumerable<DocumentViewData> GetFilteredByTextItems(int skip, int take, string searchText)
		{
			if (string.IsNullOrEmpty(searchText))
			{
				return GetItems(skip, take, false);
			}
			using (profiler.Step("SearchDocuments"))
			{
				// The search index applies skip and take itself, so paging happens on ids.
				// FilterData contributes only its Mode here.
				Guid[] documentIds = documentSearchIndexRepository.GetDocumentIds(skip, take, searchText, FilterData.Mode).ToArray();
				using (profiler.Step("GetDocuments"))
				{
					// Ids that have no local document simply drop out, so a page can be shorter
					// than take. The rows are then re-sorted by the same keys as the unfiltered
					// list.
					Document[] documents = organizationScope.Select<Document>()
						.Where(x => documentIds.Contains(x.Id))
						.OrderByDescending(x => x.Date)
						.ThenByDescending(x => x.LocalUpdated)
						.ThenByDescending(x => x.RemoteUpdated).ToArray();
					var contractors = GetContractors(documents);
					var result = BuildViews(documents, contractors, searchText).ToList();
					if (skip == 0 && ShowRecognitions && FilterData.Mode == DocumentsQuerieMode.Incoming)
					{
						// Here the recognition tasks are selected by the search text instead of by
						// FilterData.
						var recognizedDocs = documentRecognitionManager.GetTasks(searchText).ToArray();
						bool isHasOnlyRecognizedItems = !result.Select(x => !x.IsRecognitionItem).Any();
						if (recognizedDocs.Length > 0)
							result.InsertRange(0, GetArrayWithChangedFirstAndLastItems(recognizedDocs, isHasOnlyRecognizedItems));
					}
					if (result.Any())
						result.LastOrDefault().IsLastItem = true;
					return result;
				}
			}
		}

		/// <summary>
		/// Mutates the flags on the passed items and returns them as a list. First and Last throw
		/// on an empty array, so callers call it only when the length is above 0. With a single
		/// task, that one item gets both markers.
		/// </summary>
		private List<DocumentViewData> GetArrayWithChangedFirstAndLastItems(DocumentViewData[] recognizedDocs, bool isHasOnlyRecognizedItems)
		{
			recognizedDocs.First().IsFirstRecognizedItem = true;
			recognizedDocs.Last().IsLastRecognizedItem = !isHasOnlyRecognizedItems;
			return recognizedDocs.ToList();
		}

		public DocumentViewDataDetail GetById(Guid id)
		{
			Document document = organizationScope.GetByIdOrDefault<Document>(id);
			// The detail path treats a missing local document as deleted on the server.
			if (document == null)
				throw new EntityNotFoundException("Документ был удалён на сервере");
			return formatDocumentViewDataDetail(document);
		}

		/// <summary>
		/// Same lookup as GetById, but a missing document gives null instead of an exception.
		/// </summary>
		public DocumentViewDataDetail GetByIdOrDefault(Guid id)
		{
			Document document = organizationScope.GetByIdOrDefault<Document>(id);
			if (document != null)
				return formatDocumentViewDataDetail(document);
			return null;
		}

		private DocumentViewDataDetail formatDocumentViewDataDetail(Document document)
		{
			Document[] documents = {document};
			var contractors = GetContractors(documents);
			// For invoice documents, builds the payment document text: "№" plus the number, the
			// date alone, or both joined by " от ". With neither filled it stays empty, and
			// ShowInvoiceDocument is then false.
			StringBuilder invoiceDocumentBuilder = new StringBuilder();
			if (document.Type == MobileDocumentType.InvoiceDocument)
			{
				if (document.PaymentDocumentNumber.IsFilled())
				{
					invoiceDocumentBuilder.Append("№").Append(document.PaymentDocumentNumber);
				}
				if (document.PaymentDocumentDate != null)
				{
					if (document.PaymentDocumentNumber.IsFilled())
					{
						invoiceDocumentBuilder.Append(" от ");
					}
					invoiceDocumentBuilder.Append(document.PaymentDocumentDate.GetDDMMYYYY());
				}
			}
			int? deadlineDays = deadlineService.GetDeadlineDays(document);
			// A deadline is hidden for Sent documents even when the service returns a day count.
			bool showDeadline = deadlineDays != null && document.Status != MobileDocumentStatus.Sent;
			// Takes the status with the highest RemoteRevision. If there is none, diadocStatus is
			// null, which hides the status and leaves the hint without a date.
			DocumentDiadocStatus diadocStatus = organizationScope.Select<DocumentDiadocStatus>()
				.Where(x => x.DocumentId == document.Id)
				.OrderByDescending(x => x.RemoteRevision)
				.FirstOrDefault();
			// Data reuses BuildViews for the single document, so Single always finds exactly one
			// view.
			var viewData = new DocumentViewDataDetail
			{
				Data = BuildViews(documents, contractors).Single(),
				ConsigneeNameShow = document.ConsigneeId != null && document.ConsigneeId != document.ContractorId,
				ConsigneeName = GetContractorName(document.ConsigneeId, contractors),
				PrincipalName = GetContractorName(document.PrincipalId, contractors),
				PrincipalNameShow = document.PrincipalId != null,
				FromContractorName = GetContractorName(document.FromContractor, contractors),
				FromContractorNameShow = document.Type == MobileDocumentType.InvoiceDocument,
				FromContractorClickable = document.FromContractor != Guid.Empty,
				ContractorNameShow = document.ContractorId != null,
				ContractorName = GetContractorName(document.ContractorId, contractors),
				ContractorNameClickable = document.ContractorId != Guid.Empty,
				CanShare = document.Type.CanShare(),
				ShowInvoiceDocument = document.Type == MobileDocumentType.InvoiceDocument && (document.PaymentDocumentDate.HasValue || document.PaymentDocumentNumber.IsFilled()),
				InvoiceDocumentText = document.Type == MobileDocumentType.InvoiceDocument ? invoiceDocumentBuilder.ToString() : "",
				ShowNdsOperationTypeTitle = document.NdsOperationType.HasValue && document.Type != MobileDocumentType.DiadocBill,
				SellerInvoiceNumberHint = document.NdsOperationType == NdsOperationType.OperationWithPrincipalAccounting ? "Номер счёта-фактуры продавца-принципала" : "Номер счёта-фактуры, полученного от продавца",
				ShowSellerInvoiceNumber = document.Type == MobileDocumentType.InvoiceDocument && document.SellerInvoiceNumber.IsFilled(),
				SellerInvoiceNumber = document.SellerInvoiceNumber,
				CanEdit = MobileDocumentTypesCanEdit.Types.Contains(document.Type),
				ShowDeadline = showDeadline,
				DeadlineDaysText = showDeadline ? deadlineService.GetDeadlineText(document.Deadline, DeadlineMode.Notforce) : null,
				CanChangeStatus = document.CanChangeStatus(),
				DiadocStatus = diadocStatus?.StatusCaption.EmptyIfNull(),
				DiadocStatusHint = FormatDiadocStatusHint(diadocStatus?.SentDate),
				ShowDiadocStatus = diadocStatus != null
			};
			// A custom outgoing document with no CustomTemplateId cannot be edited, whatever the
			// type list in the initializer says.
			if (document.Type == MobileDocumentType.CustomOutcomingDocument)
			{
				if (document.CustomTemplateId == null)
				{
					viewData.CanEdit = false;
				}
			}
			return viewData;
		}

		/// <summary>
		/// A null date yields the hint with no date part. A date equal to the local today yields "
		/// сегодня". Any other date is formatted by the date-and-month helper.
		/// </summary>
		private string FormatDiadocStatusHint(DateTime? date)
		{
			string optionalDateText = date == null
				? ""
				: (date.Value.Date == dateTimeService.GetLocalToday().Date)
					? " сегодня"
					: " " + date.Value.FormatAsDateAndMonthAndOptionalYear(false);
			return "Отправлен в Диадок" + optionalDateText + ". Статус";
		}

		/// <summary>
		/// Sent markers, payment links, Diadoc statuses and items are each fetched once for the
		/// whole page instead of once per document. The result is a lazy Select, so callers
		/// materialize it with ToList or Single.
		/// </summary>
		private IEnumerable<DocumentViewData> BuildViews(Document[] documents, IDictionary<Guid, Contractor> contractors, string searchText = null)
		{
			Guid[] ids = documents.Select(x => x.Id).ToArray();
			Guid[] sentDocuments = organizationScope.Select<SentDocument>().Where(x => ids.Contains(x.DocumentId)).ToArray().Select(x => x.DocumentId).ToArray();
			// Collects the bill ids that have at least one linked payment. Distinct removes
			// duplicates when a bill has several payments.
			IEnumerable<Guid> haveConnectedMoneys = organizationScope.Select<PaymentBillRelation>().Where(x => ids.Contains(x.BillId)).ToArray().Select(x => x.BillId).Distinct();
			Guid[] haveDiadocStatus = organizationScope.Select<DocumentDiadocStatus>().Where(x => ids.Contains(x.DocumentId)).ToArray().Select(x => x.DocumentId).ToArray();
			// The lookup returns an empty sequence for a document without items. Sum is then 0,
			// and FirstItem falls back to the "nothing here yet" phrase.
			var items = GetDocumentItems(documents);
			return documents.Select(
				x => new DocumentViewData
				{
					Document = x,
					ContractorName = GetContractorName(SelectRightContractor(x), contractors),
					HaveContractorName = SelectRightContractor(x) != null,
					Sum = items[x.Id].Sum(y => y.Sum),
					NdsSum = items[x.Id].Sum(y => y.Sum.GetNdsPart(y.NdsRate)),
					Comment = x.Comment,
					HavePreview = !MobileDocumentTypesForWarehouseOnly.Types.Contains(x.Type) || x.DocumentImages.Any(),
					ShowComment = x.Type != MobileDocumentType.InvoiceDocument && x.Comment.IsFilled(),
					HaveScan = x.DocumentImages.Any(),
					Status = x.GetStatusName(),
					ShowDiadocImage = haveDiadocStatus.Contains(x.Id),
					FirstItem = items[x.Id].OrderBy(y => y.Position).Select(y => y.ProductName).FirstOrDefault(y => y.IsFilled()) ?? "В " + x.GetPrepositionalTitle().ToLowerInvariant() + " пока ничего нет",
					HighlightedText = (searchText.TrimSafe().ToLowerInvariant().Replace("ё", "е").Replace("  ", " ").Replace("*", "")).Split(new[] {' ', '-', '_'}),
					HaveSent = sentDocuments.Contains(x.Id),
					HaveConnectedMoney = haveConnectedMoneys.Contains(x.Id)
				});
		}

		/// <summary>
		/// Prefers a real ContractorId, then a non-empty FromContractor. A null result makes
		/// GetContractorName return the no-contractor placeholder.
		/// </summary>
		private Guid? SelectRightContractor(Document document)
		{
			if (document.ContractorId != null && document.ContractorId != Guid.Empty)
				return document.ContractorId;
			if (document.FromContractor != Guid.Empty)
				return document.FromContractor;
			return null;
		}

		private ILookup<Guid, DocumentItem> GetDocumentItems(IEnumerable<Document> documents)
		{
			var documentIds = documents.Select(x => x.Id).ToArray();
			using (profiler.Step("GetDocumentItems"))
				return organizationScope.Select<DocumentItem>().Where(x => documentIds.Contains(x.DocumentId)).ToArray().ToLookup(x => x.DocumentId);
		}

		private IDictionary<Guid, Contractor> GetContractors(Document[] documents)
		{
			// Guid.Empty ids are left out because GetContractorName resolves them to the current
			// organization, not to a contractor row.
			Guid?[] contractorIds = documents.Where(x => x.ContractorId != null && x.ContractorId != Guid.Empty).Select(x => x.ContractorId).ToArray();
			Guid?[] consigneeIds = documents.Where(x => x.ConsigneeId != null && x.ConsigneeId != Guid.Empty).Select(x => x.ConsigneeId).ToArray();
			Guid[] fromContractorIds = documents.Where(x => x.FromContractor != Guid.Empty).Select(x => x.FromContractor).ToArray();
			Guid?[] principalIdIds = documents.Where(x => x.PrincipalId != null && x.PrincipalId != Guid.Empty).Select(x => x.PrincipalId).ToArray();
			using (profiler.Step("GetContractors"))
			{
				// One query covers all four id sets. The result is keyed by contractor Id for
				// lookup by the name helper.
				return organizationScope.Select<Contractor>()
					.Where(x => contractorIds.Contains(x.Id) || consigneeIds.Contains(x.Id) || fromContractorIds.Contains(x.Id) || principalIdIds.Contains(x.Id))
					.ToArray()
					.ToDictionary(x => x.Id);
			}
		}

		private string GetContractorName(Guid? contractorId, IDictionary<Guid, Contractor> contractors)
		{
			// The organization is loaded on every call, even when the id resolves to a contractor.
			Organization currentOrganization = organizationRepository.Get();
			// Guid.Empty means the current organization, so its formatted name is returned. For
			// example, a detail screen whose FromContractor is Guid.Empty shows the organization's
			// own name.
			if (contractorId != null && contractorId == Guid.Empty)
				return currentOrganization.FormatName();
			string rt = contractorId != null && contractors.ContainsKey(contractorId.Value) ? contractors[contractorId.Value].GetShortName() : null;
			// A null id, an id missing from the dictionary or a blank short name all give the "Без
			// контрагента" placeholder.
			return (rt.IsFilled() == false) ? "Без контрагента" : rt;
		}
	}
}
