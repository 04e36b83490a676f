/*
 * Backs the document detail screen. Init loads one document by id and derives the labels, custom
 * placeholders, item rows and linked-payment total that the view binds to. LoadDataAsync then
 * waits for the document's pending create and save commands and a server pull to finish, rebuilds
 * the document data and fetches preview images. The edit, status, money-relation and delete
 * actions change the document through the document service and mark documents as updated. After an
 * edit screen closes, the model re-runs Init and LoadDataAsync through Reload and asks the view to
 * redraw through ReloadViewBadHack.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Business.Contractors;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.KdrLines.PaymentBillRelations;
using Kontur.Elba.Mobile.Core.Business.MainScreen;
using Kontur.Elba.Mobile.Core.Business.Modals.Combobox;
using Kontur.Elba.Mobile.Core.Business.PlannedPayments;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.DomainModel.Groups;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.DomainModel.PaymentRepository;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Helpers.Reflection;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.Synchronization.Commands;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Xamarin.DataContracts.CrossplatformEnums;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
	public class DetailDocumentViewModel : ElbaViewModel, IInitableModel<DetailDocumentViewModel.InitData>, IModalPage, IAsynchronousModel
	{
		/// <summary>
		/// Document types for which the "create based on" button may appear; ShowCreateBaseOnButton
		/// also requires CanEdit.
		/// </summary>
		public static readonly MobileDocumentType[] СreateBaseOnDocumentTypes =
		{
			MobileDocumentType.Bill,
			MobileDocumentType.Invoice,
			MobileDocumentType.Act,
			MobileDocumentType.ActCommonNotNds,
			MobileDocumentType.Contract,
			MobileDocumentType.Waybill,
			MobileDocumentType.WayBillDefault,
			MobileDocumentType.ReceiptWaybillDefault
		};

		/// <summary>
		/// Copied from the document data at the end of Init; HasRelatedMoney treats null the same
		/// as zero, because a lifted comparison with null is false.
		/// </summary>
		public decimal? Sum;

		/// <summary>
		/// Callback the view sets so the model can force a redraw after a status change or a reload
		/// finishes; every call site uses ?. so it may be left null.
		/// </summary>
		public Action ReloadViewBadHack;

		/// <summary>
		/// Types whose Diadoc status is shown at the bottom of the screen instead of the top;
		/// ShowTopDiadocStatus and ShowBottomDiadocStatus split on membership here.
		/// </summary>
		private readonly MobileDocumentType[] DiadocBottomStatusModeForDocumentTypes =
		{
			MobileDocumentType.Undefined,
			MobileDocumentType.SalesReceiptDefault,
		};

		private readonly IOrganizationScope organizationScope;
		private readonly IInstallationHistory installationHistory;
		private readonly DocumentViewBuilder documentViewBuilder;
		private readonly IDocumentService documentService;
		private readonly IDocumentsQueries documentsQueries;
		private readonly IDocumentPreviewCacheManager documentPreviewCacheManager;
		private readonly DocumentDuplicateScreenService documentDuplicateScreenService;
		private readonly OfflineAnalytics offlineAnalitics;
		private readonly AnalyticsWrapper analytics;
		private readonly IGoToComboboxHelper comboboxHelper;
		private readonly IServer server;
		private readonly ExceptionsHandler exceptionsHandler;
		private readonly OrganizationRepository organizationRepository;
		private readonly IDialogs dialogs;
		private readonly INetworkAvailability networkAvailability;
		private readonly IScreenNavigator screenNavigator;
		private readonly DocumentUpdatedMarker documentUpdatedMarker;
		private readonly DocumentTemplateIndex documentTemplateIndex;
		private readonly PaymentBillRelationRepository paymentBillRelationRepository;
		private readonly IAbonentContext abonentContext;
		private readonly PlannedPaymentHelper plannedPaymentHelper;

		/// <summary>
		/// Sum of UsedSum over the payment-bill relations that point to this document, computed by
		/// GetAmountIncomingMoney.
		/// </summary>
		public decimal RelatedAmountMoney { get; private set; }
		public bool PreviewLoaded { get; set; }
		public CancellationToken CancellationToken { get; set; }
		public bool PreviewAlreadyLoaded { get; set; }

		/// <summary>
		/// Document title followed by " №" and its number; reads DocumentData, so it is only valid
		/// after Init.
		/// </summary>
		public override string Title => string.Concat(DocumentData.Data.Document.GetTitle(), " №", DocumentData.Data.Document.Number);

		public Stream[] Previews { get; set; }

		public bool HasRelatedMoney
		{
			get
			{
				// True only when the sum is positive and the type is one that can be linked with
				// money; GoToCreateRelationWithMoney does nothing when this is false.
				return Sum > 0 && MobileDocumentTypesCanRelateWithMoney.AllTypes.Contains(DocumentData.Data.Document.Type);
			}
		}

		public bool ShowMoney
		{
			get
			{
				return DocumentData.Data.Document.HaveSum();
			}
		}

		/// <summary>
		/// Set true only when LoadDataAsync finishes every step without an exception, unlike
		/// PreviewLoaded, which is also set on failure or skip.
		/// </summary>
		public bool ReallyDataLoaded { get; private set; }

		public bool ShowCreateBaseOnButton
		{
			get
			{
				return СreateBaseOnDocumentTypes.Contains(DocumentData.Data.Document.Type) &&
				       CanEdit;
			}
		}

		public string ContractorTitle { get; private set; }

		public bool CanEdit
		{
			get { return DocumentData.CanEdit; }
		}

		public bool ShowCreatePlannedPayment
		{
			get
			{
				// Only outgoing payments offer a planned payment, and never for a user the abonent
				// context marks as a manager.
				return DocumentData.Data.Document.Type == MobileDocumentType.OutgoingPaymentDefault &&
				       !ContextHelpers.IsManager(this.abonentContext);
			}
		}

		public DocumentViewDataDetail DocumentData { get; private set; }

		public string Date { get; private set; }
		public DocumentFactureListItem[] Items { get; private set; }

		public bool ShowPreview
		{
			get
			{
				// A preview exists if the document can render one or already carries attached
				// images.
				return DocumentData.Data.Document.CanGetPreview() ||
				       DocumentData.Data.Document.DocumentImages.Any();
			}
		}

		public bool HaveItems
		{
			get
			{
				// One row that DocumentItemHelpers.IsEmpty accepts counts as no items, so a
				// document with a single blank line shows no item list; two or more rows always
				// count.
				if (Items.Length == 0)
					return false;
				if (Items.Length > 1)
					return true;
				return !DocumentItemHelpers.IsEmpty(Items[0].DocumentItem);
			}
		}

		public string CommentHintText { get; private set; }

		public string GetInvoiceOperationTypeText
		{
			get
			{
				if (DocumentData.Data.Document.NdsOperationType != null)
				{
					return EnumDescriptor.GetDescription(DocumentData.Data.Document.NdsOperationType.Value).Capitalize();
				}

				return "";
			}
		}

		public bool CanCreateBaseOn
		{
			get
			{
				return true;
			}
		}

		public bool ShowStatus
		{
			get
			{
				return DocumentData.Data.Document.CanChangeStatus();
			}
		}

		public bool HaveCustomPlaceholders
		{
			get
			{
				return CustomPlaceholders.Any();
			}
		}

		public string SimplifiedDocumentStatusText
		{
			get
			{
				// Empty string when the document has no simplified status, so the view gets text
				// rather than null.
				if (DocumentData.Data.Document.SimplifiedDocumentStatus.HasValue)
					return EnumDescriptor.GetDescription(DocumentData.Data.Document.SimplifiedDocumentStatus.Value).Capitalize();

				return "";
			}
		}

		public MobileCustomPlaceholder[] CustomPlaceholders { get; private set; }
		public bool ShowNoNetworkAlert { get; private set; }

		public string Deadline
		{
			get
			{
				return DocumentData.DeadlineDaysText;
			}
		}

		public bool ShowDeadline
		{
			get
			{
				return DocumentData.ShowDeadline;
			}
		}

		public bool ShowTopDiadocStatus
		{
			get
			{
				// Example: a SalesReceiptDefault with the Diadoc status on shows it at the bottom
				// only; a Bill with the status on shows it at the top only.
				return ShowDiadocStatus && !this.DiadocBottomStatusModeForDocumentTypes.Contains(DocumentData.Data.Document.Type);
			}
		}

		public bool ShowBottomDiadocStatus
		{
			get
			{
				return this.ShowDiadocStatus && this.DiadocBottomStatusModeForDocumentTypes.Contains(DocumentData.Data.Document.Type);
			}
		}

		public bool ShowDiadocStatus
		{
			get
			{
				return DocumentData.ShowDiadocStatus;
			}
		}

		public string StatusHintText
		{
			get
			{
				// The shorter label is used when no Diadoc status is shown or the type is
				// Undefined; otherwise the longer label tells the in-app status apart from the
				// Diadoc one.
				if (!DocumentData.ShowDiadocStatus || DocumentData.Data.Document.Type == MobileDocumentType.Undefined)
					return "Статус";
			
				return "Статус в Эльбе";
			}
		}

		public DetailDocumentViewModel(
			IOrganizationScope organizationScope,
			IInstallationHistory installationHistory,
			DocumentViewBuilder documentViewBuilder,
			IDialogs dialogs,
			INetworkAvailability networkAvailability,
			IScreenNavigator screenNavigator, 
			DocumentUpdatedMarker documentUpdatedMarker, 
			IDocumentService documentService,
			IDocumentsQueries documentsQueries, 
			IDocumentPreviewCacheManager documentPreviewCacheManager, 
			DocumentDuplicateScreenService documentDuplicateScreenService, 
			OfflineAnalytics offlineAnalitics, 
			AnalyticsWrapper analytics, 
			IGoToComboboxHelper comboboxHelper, 
			IServer server, 
			ExceptionsHandler exceptionsHandler,
			OrganizationRepository organizationRepository,
			DocumentTemplateIndex documentTemplateIndex, 
			PaymentBillRelationRepository paymentBillRelationRepository,
			IAbonentContext abonentContext,
			PlannedPaymentHelper plannedPaymentHelper)
		{
			this.organizationScope = organizationScope;
			this.installationHistory = installationHistory;
			this.documentViewBuilder = documentViewBuilder;
			this.dialogs = dialogs;
			this.networkAvailability = networkAvailability;
			this.screenNavigator = screenNavigator;
			this.documentUpdatedMarker = documentUpdatedMarker;
			this.documentService = documentService;
			this.documentsQueries = documentsQueries;
			this.documentPreviewCacheManager = documentPreviewCacheManager;
			this.documentDuplicateScreenService = documentDuplicateScreenService;
			this.offlineAnalitics = offlineAnalitics;
			this.analytics = analytics;
			this.comboboxHelper = comboboxHelper;
			this.server = server;
			this.exceptionsHandler = exceptionsHandler;
			this.organizationRepository = organizationRepository;
			this.documentTemplateIndex = documentTemplateIndex;
			this.paymentBillRelationRepository = paymentBillRelationRepository;
			this.abonentContext = abonentContext;
			this.plannedPaymentHelper = plannedPaymentHelper;
		}

		/// <summary>
		/// DocumentData must be assigned first, because every later step and most properties read
		/// from it.
		/// </summary>
		public void Init(InitData data)
		{
			ShowNoNetworkAlert = data.ShowNoNetworkAlert;

			var id = data.DocumentId;

			PreviewLoaded = false;

			DocumentData = this.documentViewBuilder.GetById(id);
			
			Date = "от " + DocumentData.Data.Document.Date.FormatDayMonthGenitiveYear();

			// Without a custom template, or with an id the template index does not know, this
			// stays empty, so the filter below drops every placeholder.
			var templateCustomPlaceholders = new string[0];
			if (DocumentData.Data.Document.CustomTemplateId.HasValue)
			{
				var documentTemplate = this.documentTemplateIndex.GetByIdOrDefault(DocumentData.Data.Document.CustomTemplateId.Value);
				if (documentTemplate != null)
					templateCustomPlaceholders = documentTemplate.CustomPlaceholders;
			}
			// Keeps a placeholder only if its trimmed name and value are both filled and the
			// template still declares that name.
			CustomPlaceholders = DocumentData.Data.Document.CustomPlaceholders.Where(x => x.Name.TrimSafe().IsFilled() && x.Value.TrimSafe().IsFilled() && templateCustomPlaceholders.Contains(x.Name)).ToArray();

			// The item query is materialized with ToArray before the projection, so the row
			// objects are built in memory over the fetched, position-ordered items.
			Items = organizationScope
				.Select<DocumentItem>()
				.Where(x => x.DocumentId == id)
				.OrderBy(x => x.Position)
				.ToArray()
				.Select(x => new DocumentFactureListItem(x,
				                                         DocumentData.Data.Document.Type != MobileDocumentType.Receipt,
				                                         DocumentData.Data.Document.WithRnpt, 
				                                         null))
				.ToArray();
			
			ContractorTitle = DocumentTypeHelpers.GetContractorTitle(DocumentData.Data.Document.Type);
			CommentHintText = DocumentTypeHelpers.GetCommentTitle(DocumentData.Data.Document.Type);

			// Read before LoadDataAsync so the view can tell whether a cached preview already
			// matches the document.
			PreviewAlreadyLoaded = this.documentPreviewCacheManager.HaveActualCache(DocumentData.Data.Document);

			// A missing organization gives null here, and EmptyIfNull turns it into an empty
			// string for the analytics event.
			var organizationId = this.organizationRepository.Get()?.Id.ToString();
			var documentState = DocumentHelpers.IsOutcoming(DocumentData.Data.Document.Type) ?
				"Outcoming" : "Incoming";
			analytics.SendEvent("View DetailDocument", documentState, organizationId.EmptyIfNull());

			RelatedAmountMoney = GetAmountIncomingMoney(DocumentData.Data.Document);

			Sum = DocumentData.Data.Sum;
		}

		/// <summary>
		/// Documents with a Diadoc status cannot be edited here and open an explanatory screen
		/// instead of the editor.
		/// </summary>
		public IActionResult GoToDocumentEdit()
		{
			if (DocumentData.ShowDiadocStatus)
			{
				return GoTo<DiadocCantEditViewModel, Guid>(DocumentData.Data.Document.Id, ScreenHistory.Push);
			}

			this.offlineAnalitics.SendEvent("GoToDocumentEdit");
			
			return GoToModalFullScreen<EditDocumentViewModel, EditDocumentInputModel>(
				EditDocumentInputModel.EditDocument(DocumentData.Data.Document.Id), async data =>
			{
				try
				{
					// GetByIdOrDefault returns null for a missing document, while an
					// EntityNotFoundException from Reload is shown to the user and also closes the
					// screen.
					DocumentData = this.documentViewBuilder.GetByIdOrDefault(DocumentData.Data.Document.Id);
					if (DocumentData == null)
					{
						this.screenNavigator.Close();
						return;
					}
					await Reload();
					this.ReloadViewBadHack?.Invoke();
				}
				catch (EntityNotFoundException ex)
				{
					this.dialogs.NewAlert().SetMessage(ex.UserExceptionText).Show();
					this.screenNavigator.Close();
				}
			});
		}

		public IActionResult GoToShareDocument()
		{
			this.offlineAnalitics.SendEvent("ShareDocument");
			return ShareDocumentService.GoToShareDocuments(new[] { DocumentData.Data.Document });
		}

		public IActionResult GoToPreview()
		{
			this.offlineAnalitics.SendEvent("DocumentPreview");
			// Offline with no cached image, the preview screen is not opened and an alert is
			// returned instead.
			if (!this.networkAvailability.IsAvailable() && !this.documentPreviewCacheManager.IsCacheDocumentImageAvailable(DocumentData.Data.Document))
			{
				var data = new AlertData
				{
					Message = "Изменения сохранены в приложении и будут отражены в системе при обновлении данных",
					Title = "Нет соединения с интернетом"
				};
				return new AlertActionResult(data);
			}
			return GoTo<DocumentPreviewViewModel, Guid>(DocumentData.Data.Document.Id, ScreenHistory.Push);
		}

		/// <summary>
		/// The delete itself runs in PerformDelete only when the user confirms with the main button
		/// of the alert.
		/// </summary>
		public async Task<IActionResult> DeleteDocument()
		{
			this.offlineAnalitics.SendEvent("DeleteDocument");
			
			return await
				this.dialogs
					.NewAlert()
					.SetTitle("Удалить документ?")
					.AsMenuWhenIos()
					.SetMainButton(new ButtonForAlert("Удалить", PerformDelete), true)
					.ShowAsync();
		}

		public async Task<IActionResult> ChangeStatus()
		{
			this.offlineAnalitics.SendEvent("ChangeStatus");
			var typeString = DocumentData.Data.Document.Type.GetGenetiveTitle();
			// Every type title except Deadline is lowercased so it reads as part of the combobox
			// title.
			if (DocumentData.Data.Document.Type != MobileDocumentType.Deadline)
				typeString = typeString.ToLowerInvariant();
			var comboboxData = new ComboboxViewModelInputData<MobileDocumentStatus?>
			{
				Title = "Статус " + typeString,
				Items = DocumentData.Data.Document.GetStatusesByDocument().WrapToComboboxDataWrapDictionary(DocumentData.Data.Document.Status),
				AnyAdditionalObject = DocumentData.ShowDiadocStatus,
			};

			return await
				this.comboboxHelper
					.GoToCombobox(comboboxData, data =>
					{
						// A dismissed combobox, with NeedSave false, leaves the status unchanged.
						if (!data.NeedSave)
							return;

						this.offlineAnalitics.SendEvent("ChangeStatusComplete");

						// Holds the current view data so the alert button callbacks below set the
						// status on the same object that is then saved.
						var document = DocumentData;

						var paymentBillRelations = this.organizationScope
							.Select<PaymentBillRelation>()
							.Where(x => x.BillId == DocumentData.Data.Document.Id)
							.ToArray();

						// Setting a bill back to awaiting payment while payments are linked to it
						// asks whether to keep or remove those links before saving.
						if (data.SelectedValue == MobileDocumentStatus.Awaiting &&
						    paymentBillRelations.Any())
						{
							this.dialogs.NewAlert()
							    .SetMessage("Вы поставили статус «Ждёт оплаты» для счёта, к которому привязаны поступления.\nЧто с ним сделать?")
							    .SetMainButton(new ButtonForAlert("Оставить привязку", () =>
							    {
								    document.Data.Document.Status = data.SelectedValue;
								    Save(document);
								    ReloadViewBadHack?.Invoke();
							    }), false)
							    .SetHideButton(new ButtonForAlert("Отвязать деньги от счёта", () =>
							    {
								    // Links are removed before the status is saved, and
								    // RelatedAmountMoney is recomputed afterwards so the view
								    // shows the amount left after unlinking.
								    this.paymentBillRelationRepository.DeleteByDocument(DocumentData.Data.Document);
								    document.Data.Document.Status = data.SelectedValue;
								    Save(document);
								    RelatedAmountMoney = this.GetAmountIncomingMoney(DocumentData.Data.Document);
								    ReloadViewBadHack?.Invoke();
							    }), true)
							    .Show();
						}
						else
						{
							document.Data.Document.Status = data.SelectedValue;
							
							Save(document);
							ReloadViewBadHack?.Invoke();
						}
					});
		}

		/// <summary>
		/// This screen returns no result to the screen that opened it.
		/// </summary>
		public object Output()
		{
			return null;
		}

		public async Task<IActionResult> CreateDocumentBaseOn()
		{
			this.offlineAnalitics.SendEvent("CreateDocumentBaseOn");
			return await this.documentDuplicateScreenService.CreateDocumentBaseOn(DocumentData.Data.Document);
		}

		public string GetStatusTitle()
		{
			return DocumentData.Data.Document.Status.GetStatusName();
		}

		public IActionResult GoToContractor()
		{
			if (DocumentData.Data.Document.ContractorId.HasValue)
			   return GoToFullscreen<DetailContractorViewModel, DetailContractorViewModel.InitData>(DocumentData.Data.Document.ContractorId.Value, ScreenHistory.Push);
			return new NoActionResult();
		}

		public IActionResult GoToConsignee()
		{
			if (DocumentData.Data.Document.ConsigneeId.HasValue)
			   return GoToFullscreen<DetailContractorViewModel, DetailContractorViewModel.InitData>(DocumentData.Data.Document.ConsigneeId.Value, ScreenHistory.Push);
			return new NoActionResult();
		}

		public IActionResult GoToFromContractor()
		{
			// Uses the precomputed FromContractorClickable flag rather than an id check and
			// converts FromContractor to the contractor screen's init data.
			if (DocumentData.FromContractorClickable)
				return GoToFullscreen<DetailContractorViewModel, DetailContractorViewModel.InitData>((DetailContractorViewModel.InitData)DocumentData.Data.Document.FromContractor, ScreenHistory.Push);
			return new NoActionResult();
		}

		public IActionResult GoToPrincipal()
		{
			if (DocumentData.Data.Document.PrincipalId.HasValue)
			   return GoToFullscreen<DetailContractorViewModel, DetailContractorViewModel.InitData>(DocumentData.Data.Document.PrincipalId.Value, ScreenHistory.Push);
			return new NoActionResult();
		}
		

		public IActionResult GoToCreateRelationWithMoney()
		{
			if (!HasRelatedMoney)
				return new NoActionResult();

			var organization = this.organizationRepository.Get();
			var organizationId = organization?.Id.ToString();
			this.analytics.SendEvent("CountClicksDetailviewcontroller", "GoToCreateRelations", organizationId.EmptyIfNull());
			
			// After the relations screen closes, the same refetch, close-or-reload path runs as
			// after editing, since links change RelatedAmountMoney.
			return GoToModalFullScreen<BillRelationsViewModel, BillRelationsViewModel.InitData>(
				new BillRelationsViewModel.InitData(DocumentData.Data), async data =>
				{
					try
					{
						DocumentData = this.documentViewBuilder.GetByIdOrDefault(DocumentData.Data.Document.Id);
						if (DocumentData == null)
						{
							this.screenNavigator.Close();
							return;
						}
						await Reload();
						ReloadViewBadHack?.Invoke();
					}
					catch (EntityNotFoundException ex)
					{
						this.dialogs.NewAlert().SetMessage(ex.UserExceptionText).Show();
						this.screenNavigator.Close();
					}
				});
		}

		/// <summary>
		/// Without a caller token, a private CancellationTokenSource supplies one, and this method
		/// cancels it if loading fails.
		/// </summary>
		public async Task<IActionResult> LoadDataAsync(CancellationToken? cancelationToken)
		{
			CancellationTokenSource cancellationTokenSource = null;
			if (cancelationToken == null)
			{
				cancellationTokenSource = new CancellationTokenSource();
				cancelationToken = cancellationTokenSource.Token;
			}
			PreviewLoaded = false;
			ReallyDataLoaded = false;

			// Documents with nothing to preview finish at once with PreviewLoaded true and
			// ReallyDataLoaded false.
			if (!ShowPreview)
			{
				PreviewLoaded = true;
				return new NoActionResult();
			}

			if (!this.networkAvailability.IsAvailable() && !this.documentPreviewCacheManager.IsCacheDocumentImageAvailable(DocumentData.Data.Document))
			{
				PreviewLoaded = true;
				return new NoActionResult();
			}
			
			try
			{
				// This return is inside the try, so the finally block still sets PreviewLoaded.
				if (DocumentData.Data.Document == null)
				{
					return new NoActionResult();
				}
				
				// The document's pending create and save commands must finish, and then the server
				// pull, before the preview is fetched, so the preview reflects the latest saved
				// state.
				await this.server.WaitForCompletion(new CreateDocumentCommand(DocumentData.Data.Document.Id), cancelationToken.Value);
				await this.server.WaitForCompletion(new SaveDocumentCommand(DocumentData.Data.Document.Id), cancelationToken.Value);

				await this.server.WaitPullEnds();

				// DocumentData is rebuilt after syncing because the server may have changed fields
				// that the preview cache uses.
				DocumentData = this.documentViewBuilder.GetById(DocumentData.Data.Document.Id);
				
				Previews = await this.documentPreviewCacheManager.GetOrDownloadAndCacheDocumentImage(
					DocumentData.Data.Document, 
					cancelationToken.Value);

				ReallyDataLoaded = true;
			}
			catch (NetworkUnavailableException)
			{
				if (cancellationTokenSource != null)
				{
					if(cancelationToken.Value.CanBeCanceled)
						cancellationTokenSource.Cancel();
				}
			}
			catch (Exception ex)
			{
				// Other failures cancel the private token source, when one was created here, and
				// are then passed to the exceptions handler.
				if (cancellationTokenSource != null)
				{
					if(cancelationToken.Value.CanBeCanceled)
						cancellationTokenSource.Cancel();
				}
				this.exceptionsHandler.Handle(ex);
			}
			finally
			{
				// Runs on success, failure and the early null return alike, so the view can always
				// leave its loading state.
				PreviewLoaded = true;
			}

			return new NoActionResult();
		}

		public IActionResult CreatePlannedPayment()
		{
			return this.plannedPaymentHelper.CreatePlannedPaymentFromDocumentIfCan(DocumentData.Data.Document);
		}

		/// <summary>
		/// The id converts implicitly to InitData with ShowNoNetworkAlert false, and the
		/// CancellationToken property is passed, so LoadDataAsync does not create its own source.
		/// </summary>
		public async Task Reload()
		{
			this.Init(DocumentData.Data.Document.Id);
			await this.LoadDataAsync(CancellationToken);
		}

		private IActionResult PerformDelete()
		{
			this.offlineAnalitics.SendEvent("DeleteDocumentComplete");
			this.documentService.Delete(DocumentData.Data.Document.Id);
			this.documentUpdatedMarker.SetUpdated();
			// Before the first login, deleting the last outgoing document resets navigation: to
			// the document list if the free-document limit was already hit, otherwise to the main
			// page.
			if (!this.installationHistory.LoggedInAtLeastOnce && !this.documentsQueries.IsHaveAnyDocs(DocumentsQuerieMode.Outcoming))
			{
				if (this.installationHistory.FreeDocumentLimitReachedBeforeLogin)
				{
					return GoTo<DocumentsListViewModel>(ScreenHistory.Reset);
				}
				return GoTo<MainPageTabbedModel>(ScreenHistory.Reset);
			}
			return Close();
		}

		private void Save(DocumentViewDataDetail document)
		{
			// SetUpdated follows every save so other screens know document data has changed.
			this.documentService.Save(document.Data.Document, null, false);
			this.documentUpdatedMarker.SetUpdated();
		}

		public struct InitData
		{
			public Guid DocumentId { get; set; }
			public bool ShowNoNetworkAlert { get; set; }

			/// <summary>
			/// Lets a bare document id stand in for InitData, as Reload does.
			/// </summary>
			public static implicit operator InitData(Guid id)
			{
				return new InitData { DocumentId = id, ShowNoNetworkAlert = false };
			}
		}

		private decimal GetAmountIncomingMoney(Document document)
		{
			// Adds up UsedSum over every relation whose BillId equals this document's id; with no
			// relations the result is zero, so HasRelatedMoney then depends only on Sum.
			return this.organizationScope
				.Select<PaymentBillRelation>()
				.Where(x => x.BillId == document.Id)
				.Sum("UsedSum");
		}

	}
}
