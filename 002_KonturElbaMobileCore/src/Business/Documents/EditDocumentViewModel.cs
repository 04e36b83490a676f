/*
 * Drives the screen that creates, duplicates, edits and reviews a recognized document, keeping one
 * Document entity and an Items list as the shared state that every bound property reads and
 * writes. Init chooses a path: InitRecognizedDocument for a recognition result, or
 * InitNormalDocument for a new, stored or duplicated document. It then fills in templates, default
 * bank accounts, NDS rates and view flags, and last of all snapshots the old values that
 * HasChanges compares against. Pickers such as comboboxes, autocomplete, date pickers and the item
 * editor return through callbacks that change Document and rebuild DocumentItems through
 * UpdateItemsView. Save normalizes fields by document type, validates, checks linked payments,
 * persists through documentService and picks the next screen. Init must run before any property
 * that reads Document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.KdrLines.PaymentBillRelations;
using Kontur.Elba.Mobile.Core.Business.MainScreen;
using Kontur.Elba.Mobile.Core.Business.PlannedPayments;
using Kontur.Elba.Mobile.Core.Business.Requisites;
using Kontur.Elba.Mobile.Core.Common;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Helpers.Reflection;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Mobile.Core.UI.Validators;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Contractors;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;
using Kontur.Elba.Mobile.Core.Business.Contractors;
using Kontur.Elba.Mobile.Core.Synchronization.Commands;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
	using Kontur.Elba.Mobile.Core.Business.Modals.Autocomplete;
	using Kontur.Elba.Mobile.Core.PlatformDetecting;
	using Kontur.Elba.Mobile.Core.Logging;
	using Kontur.Elba.Mobile.Core.Api;
	using Kontur.Elba.Mobile.Core.DomainModel.BankAccounts;
	using Kontur.Elba.Mobile.Core.Synchronization;
	using Kontur.Elba.Mobile.Core.DomainModel;
	using System.IO;
	using Kontur.Elba.Mobile.Core.Business.Modals.Combobox;
	using Kontur.Elba.Mobile.Core.DomainModel.PaymentRepository;
	using Kontur.Elba.Mobile.Core.Analytics;
	using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
	using Kontur.Elba.Mobile.Core.DomainModel.Documents;
	using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
	using Business.Helpers;
	using Kontur.Elba.Mobile.Core.DomainModel.Groups;
	using Kontur.Elba.Mobile.Core.Storage;
	using Storage;

	/// <summary>
	/// View model for the document edit screen; it also supplies validation rules (Define), a modal
	/// result (Output) and asynchronous loading (LoadDataAsync).
	/// </summary>
	[ViewModelApiRestrictions(RestrictionType.Documents)]
	public class EditDocumentViewModel : ElbaViewModel, IDefineValidation, IModalPage, IInitableModel<EditDocumentInputModel>, IAsynchronousModel
	{
		private readonly IOrganizationContext organizationContext;
		private readonly DocumentMissingRequisites missingRequisites;
		private readonly OrganizationScope organizationScope;
		private readonly IDatabase database;
		private readonly IInstallationHistory installationHistory;
		private readonly IDocumentsQueries documentsQueries;
		private readonly IDocumentService documentService;
		private readonly IDialogs dialogs;
		private readonly PaymentBillRelationRepository paymentBillRelationRepository;
		private readonly IScreenNavigator screenNavigator;
		private readonly OfflineAnalytics offlineAnalitics;
		private readonly IGoToComboboxHelper comboboxHelper;
		private readonly OrganizationRepository organizationRepository;
		private readonly ContractorAutocompleteSource contractorAutocompleteSource;
		private readonly DocumentUpdatedMarker documentUpdatedMarker;
		private readonly DocumentNumberGenerator documentNumberGenerator;
		private readonly IDocumentPreviewCacheManager previewCacheManager;
		private readonly INetworkAvailability networkAvailability;
		private readonly IServer server;
		private readonly ExceptionsHandler exceptionsHandler;
		private readonly DocumentTemplateIndex documentTemplateIndex;
		private readonly ICurrentDateService currentDateService;
		private readonly IDocumentsImagesApi documentsImagesApi;
		private readonly DeadlineService deadlineService;
		private readonly IDocumentRecognitionManager documentRecognitionManager;
		private readonly ContractorRepository contractorRepository;
		private readonly DateTime MinimalDate;
		private readonly DocumentViewBuilder documentViewBuilder;
		private readonly ElbaWebLinkHelper elbaWebLinkHelper;
		private readonly WaitWindowHelper waitWindowHelper;
		private readonly ICurrentPlatformDetector currentPlatformDetector;
		private readonly IDeviceInfo deviceInfo;
		private readonly ElbaEndpoint elbaEndpoint;
		private readonly ActionResultExecutor actionResultExecutor;
		private readonly ILog log;

		/// <summary>
		/// Contractor captured at the end of Init; OnContractorSelected uses its short name in the
		/// reminder warning when the contractor is changed.
		/// </summary>
		private Contractor OldContractor { get; set; }
		private DocumentFactureListItem[] documentItems;
		private ContractorBankAccount selectedContractorBankAccount;
		private ContractorBankAccount selectedConsigneeBankAccount;
		
		private EditDocumentInputModel.DocumentCreatingMode CreatingMode { get; set; }
		/// <summary>
		/// The old* fields below are a snapshot taken at the end of Init, after all defaults are
		/// applied; HasChanges compares the current state against them.
		/// </summary>
		private DocumentItem[] oldItems;
		private DateTime? oldDate;
		private string oldNumber;
		private Guid? oldDocumentTemplate;
		private string oldComment;
		private List<Guid> oldImages;
		/// <summary>
		/// Images already on the server, as returned by the preview cache; currentLoadedImages
		/// holds uploads from this session and deletedFilesIds holds server images removed in the
		/// preview. The AttachedImages getter merges the three.
		/// </summary>
		private ServerFileStream[] attachedImages;
		private readonly List<ServerFileStream> currentLoadedImages;
		private bool oldStatusDeadline;
		private decimal? oldDeadlineDays;
		private bool oldStatusPriceWithNds;
		private bool oldStatusBillWithNds;
		private readonly MobileDocumentType[] MissingRequisitesForManagerDocumentTypes;
		private Contractor currentContractor;
		private readonly HashSet<Guid> deletedFilesIds;
		private readonly MinimumDateValidator dateValidator;
		private readonly DeadlineValidator deadlineValidator;
		private readonly bool isManager;

		public EditDocumentViewModel(
			IOrganizationContext organizationContext,
			DocumentMissingRequisites missingRequisites,
			OrganizationScope organizationScope,
			IDatabase database,
			IInstallationHistory installationHistory,
			IDocumentsQueries documentsQueries,
			IDocumentService documentService,
			IDialogs dialogs,
			PaymentBillRelationRepository paymentBillRelationRepository,
			IScreenNavigator screenNavigator,
			OfflineAnalytics offlineAnalitics,
			IGoToComboboxHelper comboboxHelper,
			OrganizationRepository organizationRepository,
			ContractorAutocompleteSource contractorAutocompleteSource,
			DocumentUpdatedMarker documentUpdatedMarker,
			DocumentNumberGenerator documentNumberGenerator,
			IDocumentPreviewCacheManager previewCacheManager,
			INetworkAvailability networkAvailability,
			IServer server,
			ExceptionsHandler exceptionsHandler,
			DocumentTemplateIndex documentTemplateIndex,
			ICurrentDateService currentDateService,
			IDocumentsImagesApi documentsImagesApi,
			DeadlineService deadlineService,
			IDocumentRecognitionManager documentRecognitionManager,
			ContractorRepository contractorRepository,
			DocumentViewBuilder documentViewBuilder,
			ElbaWebLinkHelper elbaWebLinkHelper,
			WaitWindowHelper waitWindowHelper,
			ICurrentPlatformDetector currentPlatformDetector,
			IDeviceInfo deviceInfo,
			ElbaEndpoint elbaEndpoint,
			ActionResultExecutor actionResultExecutor,
			ILog log,
			IAbonentContext abonentContext)
		{
			this.organizationContext = organizationContext;
			this.missingRequisites = missingRequisites;
			this.organizationScope = organizationScope;
			this.database = database;
			this.installationHistory = installationHistory;
			this.documentsQueries = documentsQueries;
			this.documentService = documentService;
			this.dialogs = dialogs;
			this.paymentBillRelationRepository = paymentBillRelationRepository;
			this.screenNavigator = screenNavigator;
			this.offlineAnalitics = offlineAnalitics;
			this.comboboxHelper = comboboxHelper;
			this.organizationRepository = organizationRepository;
			this.contractorAutocompleteSource = contractorAutocompleteSource;
			this.documentUpdatedMarker = documentUpdatedMarker;
			this.documentNumberGenerator = documentNumberGenerator;
			this.previewCacheManager = previewCacheManager;
			this.networkAvailability = networkAvailability;
			this.server = server;
			this.exceptionsHandler = exceptionsHandler;
			this.documentTemplateIndex = documentTemplateIndex;
			this.currentDateService = currentDateService;
			this.documentsImagesApi = documentsImagesApi;
			this.deadlineService = deadlineService;
			this.documentRecognitionManager = documentRecognitionManager;
			this.contractorRepository = contractorRepository;
			this.documentViewBuilder = documentViewBuilder;
			this.elbaWebLinkHelper = elbaWebLinkHelper;
			this.waitWindowHelper = waitWindowHelper;
			this.currentPlatformDetector = currentPlatformDetector;
			this.deviceInfo = deviceInfo;
			this.elbaEndpoint = elbaEndpoint;
			this.actionResultExecutor = actionResultExecutor;
			this.log = log;
			// Read once here, so a later change in the abonent context is not seen by
			// ShowMissingRequisites or the manager requisites check.
			isManager = abonentContext.IsManager();
			// The earliest date the app's period pickers offer; an earlier (recognized) date counts as none.
			MinimalDate = new DateTime(1940, 1, 1);
			dateValidator = new MinimumDateValidator("Укажите дату документа", MinimalDate);
			deadlineValidator = new DeadlineValidator();
			// The outgoing documents a user creates carry the organization's requisites.
			MissingRequisitesForManagerDocumentTypes = MobileDocumentTypesCanCreate.OutcomingTypes;
			Items = new List<DocumentItem>();
			documentItems = new DocumentFactureListItem[0];
			DocumentItemRecognitionInfo = new Dictionary<Guid, string[]>();
			deletedFilesIds = new HashSet<Guid>();
			currentLoadedImages = new List<ServerFileStream>();
		}

		public bool GoToWeb { get; set; }

		/// <summary> Нужно ли обновить список счетов после выхода с экрана редактирования счёта </summary>
		/// <remarks> Костыль для выхода с экрана редактирования дов. лица </remarks>
		public bool NeedReload { get; set; }

		// Если было напоминание на счет, то показываем предупреждене об удалении напоминания при смене клиента в счете
		private bool HaveReminder { get; set; }

		/// <summary>
		/// True when any recognition warning is present: a field warning text, an item with
		/// uncertain properties, or a recognized sum that does not match the item total.
		/// </summary>
		private bool NeedShowRecognitionErrors => StringHelpers.IsFilled(NumberWarningText) ||
		                                          StringHelpers.IsFilled(DateWarningText) ||
		                                          StringHelpers.IsFilled(CommentWarningText) ||
		                                          StringHelpers.IsFilled(ContractorWarningText) ||
		                                          DocumentItemRecognitionInfo.Any() || ShowSumRecognitionError;
		/// <summary>
		/// InnerRecognitionErrorsText is set only in InitRecognizedDocument, so for a normal
		/// document this stays false even when warnings such as ContractorWarningText are filled.
		/// </summary>
		public bool ShowRecognitionErrors => NeedShowRecognitionErrors && StringHelpers.IsFilled(InnerRecognitionErrorsText);

		//Отдельный флаг для того, чтобы Ios/Android платформы показывали/прятали блок, только раз изменив свойство
		public bool ShowWarningsBlock => (ShowMissingRequisites || ShowRecognitionErrors) &&
		                                                !ShowSimpleDocumentsRequisitesWarning &&
		                                                 !ShowSimpleDocumentsRequisitesError;

		public bool ShowMissingRequisitesForManager { get; private set; }

		public string MissingRequisitesForManager { get; private set; }

		/// <summary>
		/// Managers never see this block; LoadViewModelData gives them
		/// ShowMissingRequisitesForManager and its message instead.
		/// </summary>
		public bool ShowMissingRequisites => MissingRequisites.Status != FillMissingRequisitesStatus.Filled && !isManager;

		public bool ShowMissingRequisitesNumber => ShowMissingRequisites && ShowRecognitionErrors;

		public string MissingRequisitesText => MissingRequisites.Message;

		public string MissingRequisitesTextIos
		{
			get
			{
				// When both blocks are shown, the requisites message is numbered "1." and
				// RecognitionErrorsText is numbered "2."; otherwise the message has no prefix. The
				// anchor with FILL_REQUISITES is part of the text handed to the iOS view.
				return
					ShowRecognitionErrors ? ("1. " + MissingRequisites.Message + ". <a href='FILL_REQUISITES'>Заполнить</a>")
						: (MissingRequisites.Message + ". <a href='FILL_REQUISITES'>Заполнить</a>");
			}
		}

		public string RecognitionErrorsText => ShowMissingRequisites ? "2. " + InnerRecognitionErrorsText : InnerRecognitionErrorsText;

		private string InnerRecognitionErrorsText { get; set; }

		public bool ShowSumBlock
		{
			// DocumentItems holds only non-deleted items (see UpdateItemsView), so soft-deleted
			// rows do not count here.
			get { return DocumentItems.Length != 0; }
		}

		/// <summary>
		/// Deleted items are skipped, and Sum over decimal? ignores null sums. For example, items
		/// of 100, null and a deleted 50 give 100; with no items the result is 0.
		/// </summary>
		public decimal? Sum => Items.Where(x => !x.Deleted).Sum(x => x.Sum);

		/// <summary>
		/// Shown only for a positive recognized sum that differs from Sum. For example, a
		/// recognized 1200 against items totalling 1000 shows the warning; a recognized 0 never
		/// does.
		/// </summary>
		public bool ShowSumRecognitionError => SumRecognitionValue != null 
		                                       && SumRecognitionValue > 0 
		                                       && SumRecognitionValue != Sum;

		public decimal? SumRecognitionValue { get; private set; }
		
		public BankAccount[] BankAccounts { get; private set; }

		public bool ShowConsigneeSwitchBox { get; private set; }

		public string ContractorTitle { get; private set; }

		public Document Document { get; private set; }

		public bool IsNewDocument { get; private set; }

		public Action ContractorBankAccountIdReset { get; set; }

		private List<DocumentItem> Items { get; set; }
		private Dictionary<Guid, string[]> DocumentItemRecognitionInfo { get; set; }

		public DocumentFactureListItem[] DocumentItems
		{
			// Every read returns a fresh array sorted by Position. The setter also refreshes
			// DocumentItemsList in the order it was given, which UpdateItemsView has already
			// sorted.
			get => documentItems.OrderBy(w => w.Position).ToArray();
			private set
			{
				documentItems = value;
				DocumentItemsList = value.ToList();
			}
		}

		private BankAccount selectedBankAccount { get; set; }

		public List<DocumentFactureListItem> DocumentItemsList { get; private set; }

		private Guid? oldContractorId { get; set; }

		private bool isContractorChangedAndHasConnectedPayment { get; set; }

		private Guid? oldContractorBankAccountId { get; set; }

		public bool ShowSimpleDocumentsContractorRequisitesError => StringHelpers.IsFilled(SimpleDocumentsContractorRequisitesErrorText);

		public string SimpleDocumentsContractorRequisitesErrorText { get; private set; }

		#region  Шаблоны

		public bool ShowTemplatesSelector { get; private set; }

		public DocumentTemplate[] DocumentTemplates { get; private set; }

		public string ContractorName
		{
			get
			{
				if(CurrentContractor == null)
				{
					return "";
				}

				return CurrentContractor.GetShortName();
			}
		}

		private Contractor currentConsignee { get; set; }

		public DocumentTemplate DocumentTemplate { get; private set; }

		#endregion

		/// <summary>
		/// A document without a template always shows its items; a template can turn them off
		/// through WithFacture.
		/// </summary>
		public bool ShowDocumentItems => DocumentTemplate == null || DocumentTemplate.WithFacture;
			
		public bool ShowCustomPlaceholders => !IsIncoming && DocumentTemplate != null && DocumentTemplate.CustomPlaceholders.Any();

		public bool ShowNdsBlock
		{
			get
			{
				// Rules are checked in order. A UPD whose status is WithoutNds hides NDS. A
				// supplemental shows NDS exactly when it shows items. Any other non-incoming
				// document with items shows it, and everything else hides it.
				if(Document.Type == MobileDocumentType.InvoiceForPayment)
				{
					var documentFactureStatus = Document.SimplifiedDocumentStatus;
					if(documentFactureStatus != null && documentFactureStatus.Value == MobileSimplifiedDocumentStatus.WithoutNds)
					{
						return false;
					}
				}

				if(Document.Type == MobileDocumentType.Supplemental)
				{
					return ShowDocumentItems;
				}

				if(!IsIncoming && ShowDocumentItems)
				{
					return true;
				}

				return false;
			}
		}

		public bool ShowSimplifiedDocumentStatus => Document.Type == MobileDocumentType.InvoiceForPayment;

		public string SimplifiedDocumentStatusText
		{
			get
			{
				if(Document.SimplifiedDocumentStatus != null)
				{
					return EnumDescriptor.GetDescription(Document.SimplifiedDocumentStatus.Value).Capitalize();
				}

				return "";
			}
		}

		public bool ShowStateContractIdentifier
		{
			get
			{
				if (Document.Type == MobileDocumentType.InvoiceForPayment)
				{
					var documentFactureStatus = Document.SimplifiedDocumentStatus;
					if (documentFactureStatus != null && documentFactureStatus.Value == MobileSimplifiedDocumentStatus.ForPleasureClient)
					{
						return true;
					}
				}

				return false;
			}
		}

		public string[] CustomPlaceholders
		{
			get
			{
				if(DocumentTemplate == null)
				{
					return new string[0];
				}

				return DocumentTemplate.CustomPlaceholders;
			}
		}

		#region Срок оплаты

		public bool ShowDeadline
		{
			// Only bills have a payment deadline; Save and InitNormalDocument clear deadline
			// fields for every other type.
			get { return Document.Type == MobileDocumentType.Bill; }
		}

		private bool deadlineOn { get; set; }

		public bool ShowDeadlineUnderText
		{
			get { return DeadlineOn && ShowDeadlineNew && DeadlineDays != null; }
		}

		public bool DeadlineOn
		{
			get { return deadlineOn; }
			set
			{
				// Switching the deadline off resets the days to 5, so switching it back on starts
				// from 5. The comment is then regenerated or, if the user never edited it,
				// cleared.
				var norm = 5;
				deadlineOn = value;
				if(!value)
				{
					DeadlineDays = norm;
				}
				UpdateDeadlineComment();
			}
		}

		public bool ShowDeadlineNew
		{
			get { return IsNewDocument && DeadlineOn; }
		}

		public bool ShowDeadlineOld
		{
			get { return !IsNewDocument && DeadlineOn; }
		}

		public string DeadlineText
		{
			get { return GetDeadlineText(); }
		}

		private string GetDeadlineText(DeadlineMode mode = DeadlineMode.Notforce) 
		{ 
			// A non-negative day count is added to the document date. A null count, or the -1 that
			// InitNormalDocument sets for an expired bill, falls back to the stored Deadline date.
			// With neither, the text is empty.
			if (DeadlineDays != null && DeadlineDays >= 0)
			{
				return deadlineService.GetDeadlineText(Document.Date, DeadlineDays, mode);
			}
			else if (Document.Deadline != null)
			{
				return deadlineService.GetDeadlineText(Document.Deadline, mode);
			}
			else
			{
				return "";
			}
		}

		private decimal? deadline { get; set; }

		public decimal? DeadlineDays
		{
			get { return deadline; }
			// Every change of the day count regenerates the auto comment through
			// UpdateDeadlineComment, unless the user has written a comment of their own.
			set
			{
				deadline = value;
				UpdateDeadlineComment();
			}
		}

		#endregion

		/// <summary>
		/// Keeps only placeholders whose name and value are both non-blank after trimming, so a
		/// pair with an empty value is dropped from the list.
		/// </summary>
		public MobileCustomPlaceholder[] CustomPlaceholdersValues =>
			Document.CustomPlaceholders
		        .Where(x => StringHelpers.IsFilled(StringHelpers.TrimSafe(x.Name)) && StringHelpers.IsFilled(StringHelpers.TrimSafe(x.Value)))
		        .ToArray();

		public ServerFileStream[] AttachedImages
		{
			// Server images removed in the preview are filtered out, then this session's uploads
			// are appended. Save turns this merged list into Document.DocumentImages.
			get => (attachedImages ?? new ServerFileStream[0])
				.Where(x => !deletedFilesIds.Contains(x.ServerFileId))
				.Concat(currentLoadedImages).ToArray();
			set => attachedImages = value;
		}

		public bool IsIncoming => MobileDocumentTypesCanCreate.IncomingTypes.Contains(Document.Type);

		public bool CommentChanged { get; set; }

		public string Comment
		{
			get { return Document.Comment; }
			set
			{
				// Any edit clears the recognition warning. CommentChanged becomes true only for a
				// non-empty value that differs from the old one and is never reset here; while it
				// is set, UpdateDeadlineComment does not overwrite the comment.
				var oldComment = Document.Comment;

				CommentWarningText = null;
				Document.Comment = value;
				if(StringHelpers.IsFilled(value) && oldComment != value)
				{
					CommentChanged = true;
				}
			}
		}

		public string ReasonDateText
		{
			get
			{
				return Document.ReasonDate.FormatAsDateAndMonthAndOptionalYear();
			}
		}
		
		/// <summary>
		/// Only UPDs and closing documents with a comment offer a reason date; Save clears
		/// ReasonDate whenever this is false.
		/// </summary>
		public bool ShowReasonDate => 
			Comment.IsFilled() && (Document.Type == MobileDocumentType.InvoiceForPayment 
								|| Document.Type == MobileDocumentType.Closing);

		public bool NeedToDelete { get; set; }

		private bool HaveAllRequisitesForSimpleDocuments { get; set; }

		//Производим валидацию при уходе с экрана (lose focus)
		public bool ShowSimpleDocumentsRequisitesWarning
		{
			get
			{
				// Only a UPD with status WithoutNds warns about missing organization requisites
				// for simplified documents. The ForPleasureClient status raises the stronger error
				// below, which also makes Save cancel.
				if(Document.Type == MobileDocumentType.InvoiceForPayment)
				{
					var documentFactureStatus = Document.SimplifiedDocumentStatus;
					if(documentFactureStatus != null && documentFactureStatus.Value == MobileSimplifiedDocumentStatus.WithoutNds)
					{
						return !HaveAllRequisitesForSimpleDocuments;
					}
				}

				return false;
			}
		}

		public bool ShowSimpleDocumentsRequisitesError
		{
			get
			{
				if(Document.Type == MobileDocumentType.InvoiceForPayment)
				{
					var documentFactureStatus = Document.SimplifiedDocumentStatus;
					if(documentFactureStatus != null && documentFactureStatus.Value == MobileSimplifiedDocumentStatus.ForPleasureClient)
					{
						return !HaveAllRequisitesForSimpleDocuments;
					}
				}

				return false;
			}
		}

		// условия отображения WithRnpt/РНПТ
		public static readonly DateTime ShowWithRnptDate = new DateTime(2021, 7, 1);

		public bool ShowWithRnpt =>
			(Document.Type == MobileDocumentType.InvoiceForPayment || Document.Type == MobileDocumentType.Supplemental)
			&& Document.Date >= ShowWithRnptDate; // Дата документа >= 01.07.2021

		public string WithRnptTitle
			=> Document.Type == MobileDocumentType.InvoiceForPayment 
				? "Продаю прослеживаемый товар"
					: Document.Type == MobileDocumentType.Supplemental ? "Покупаю прослеживаемый товар" : "";
		
		public bool WithRnpt
		{
			get => Document.WithRnpt;
			set
			{
				Document.WithRnpt = value;

				RecalcAllItems(); // Что бы при изменнии свойства пересчитывались ставка Ставка НДС
			}
		}

		public ContractorBankAccount ContractorBankAccount
		{
			get
			{
				// The ContractorBankAccountIdReset callback is invoked on every read, whether or
				// not an account is set, so the view can refresh its binding.
				if(!Document.ContractorBankAccountId.HasValue)
				{
					ContractorBankAccountIdReset?.Invoke();

					return null;
				}

				// The loaded account is cached and looked up again only when the document points
				// to a different id. Closed accounts are not filtered out here.
				if(selectedContractorBankAccount == null || selectedContractorBankAccount.Id != Document.ContractorBankAccountId.Value)
				{
					selectedContractorBankAccount = organizationScope.Select<ContractorBankAccount>().SingleOrDefault(x => x.Id == Document.ContractorBankAccountId.Value);
				}

				ContractorBankAccountIdReset?.Invoke();

				return selectedContractorBankAccount;
			}
			private set
			{
				Document.ContractorBankAccountId = value?.Id;
			}
		}

		public ContractorBankAccount ConsigneeBankAccount
		{
			get
			{
				if(!Document.ConsigneeBankAccountId.HasValue)
				{
					return null;
				}

				if(selectedConsigneeBankAccount == null || selectedConsigneeBankAccount.Id != Document.ConsigneeBankAccountId.Value)
				{
					selectedConsigneeBankAccount = organizationScope.Select<ContractorBankAccount>().SingleOrDefault(x => x.Id == Document.ConsigneeBankAccountId.Value);
				}

				return selectedConsigneeBankAccount;
			}
			private set
			{
				Document.ConsigneeBankAccountId = value?.Id;
			}
		}

		public BankAccount BankAccount
		{
			get
			{
				if(!Document.BankAccountId.HasValue)
				{
					return null;
				}

				if(selectedBankAccount == null || selectedBankAccount.Id != Document.BankAccountId.Value)
				{
					selectedBankAccount = organizationScope.Select<BankAccount>().SingleOrDefault(x => x.Id == Document.BankAccountId.Value);
				}

				return selectedBankAccount;
			}
			private set
			{
				Document.BankAccountId = value?.Id;
			}
		}

		public bool ShowBankAccounts { get; private set; }

		public bool ShowContractorBankAccounts { get; private set; }

		public bool ShowConsigneeBankAccount { get; private set; }

		public bool ShowRecognitionSuccess
		{
			get
			{
				if (!ShowRecognitionErrors && RecognizedDocument?.Info?.UiState == MobileDocumentRecognitionUiState.Recognized)
				{
					return true;
				}

				return false;
			}
		}

		public DocumentMissingRequisitesDescriptor MissingRequisites { get; private set; }

		public string ContractorWarningText { get; private set; }

		private RecognizedDocument RecognizedDocument { get; set; }

		private Contractor CurrentContractor
		{
			get
			{
				if(Document.ContractorId == null)
				{
					return null;
				}

				// Reloaded only when the document's contractor id changes. For a recognized
				// document this field is set from the recognition result and may not exist in
				// storage; the matching id keeps that in-memory contractor in use.
				if(currentContractor == null || currentContractor.Id != Document.ContractorId.Value)
				{
					currentContractor = organizationScope.GetByIdOrDefault<Contractor>(Document.ContractorId.Value);
				}

				return currentContractor;
			}
		}

		private Contractor CurrentConsignee
		{
			get
			{
				if(Document.ConsigneeId == null)
				{
					return null;
				}

				// GetByIdOrDefault returns null for a removed consignee; the id check skips a null one,
				// so no consignee is shown.
				if(currentConsignee == null)
				{
					currentConsignee = organizationScope.GetByIdOrDefault<Contractor>(Document.ConsigneeId.Value);
				}
				if(currentConsignee != null && currentConsignee.Id != Document.ConsigneeId.Value)
				{
					currentConsignee = organizationScope.GetByIdOrDefault<Contractor>(Document.ConsigneeId.Value);
				}

				return currentConsignee;
			}
		}

		public bool IsRecognizedDocument { get; set; }

		public string ConsigneeName
		{
			get
			{
				if(CurrentConsignee == null)
				{
					return "";
				}

				return CurrentConsignee.GetShortName();
			}
		}

		public bool IsPriceWithNds
		{
			get
			{
				return Document.IsPriceWithNds;
			}
			set
			{
				// Items are recalculated only when the flag actually changes, so writing the same
				// value costs nothing.
				var oldValue = Document.IsPriceWithNds;
				Document.IsPriceWithNds = value;
				if(oldValue == value)
				{
					return;
				}
				RecalcAllItems();
			}
		}

		public string CommentHintText { get; private set; }

		public bool ShowNdsSwitch =>
			IsIncoming
				? Document.Type == MobileDocumentType.Supplemental
				: Document.Type != MobileDocumentType.InvoiceForPayment;
						
		public string WithNdsName => Document.Type.GetWithNDSTitle();

		public bool IsDocumentWithNds
		{
			get
			{
				return Document.WithNds;
			}
			set
			{
				// Switching NDS off also clears IsPriceWithNds directly on Document, without going
				// through the property, so only the single recalculation below runs.
				Document.WithNds = value;
				if (!Document.WithNds)
				{
					Document.IsPriceWithNds = value;
				}

				RecalcAllItems();
			}
		}
		
		private void RecalcAllItems()
		{
			// Deleted items are recalculated as well, so their sums stay consistent if Save sends
			// them.
			foreach (var item in Items)
			{
				item.Sum = RecalcItemSum(item);
			}

			UpdateItemsView();

			return;
		}
		
		private bool useConsignee { get; set; }

		public bool UseConsignee
		{
			get
			{
				return useConsignee;
			}
			set
			{
				// Switching the consignee off clears both the consignee and its bank account.
				// Switching it on changes no ids; the user then chooses through ChangeConsignee.
				useConsignee = value;
				if(!value)
				{
					Document.ConsigneeId = null;
					ConsigneeBankAccount = null;
				}
			}
		}

		public string ConsigneeBankAccountName
		{
			get
			{
				if(ConsigneeBankAccount != null)
				{
					return ConsigneeBankAccount.BankName;
				}

				return "";
			}
		}

		public string ConsigneeBankAccountAccount
		{
			get
			{
				if(ConsigneeBankAccount != null)
				{
					return ConsigneeBankAccount.AccountNumber;
				}

				return "";
			}
		}

		public string BankAccountNumber
		{
			get
			{
				if(BankAccount != null)
				{
					return BankAccount.AccountNumber;
				}

				return "";
			}
		}

		public string BankAccountName
		{
			get
			{
				if(BankAccount != null)
				{
					return BankAccount.BankName;
				}

				return "";
			}
		}

		public string ContractorBankAccountAccount
		{
			get
			{
				if(ContractorBankAccount != null)
				{
					return ContractorBankAccount.AccountNumber;
				}

				return "";
			}
		}

		public string ContractorBankAccountBankName
		{
			get
			{
				if(ContractorBankAccount != null)
				{
					return ContractorBankAccount.BankName;
				}

				return "";
			}
		}

		public string BankAccountTitle =>
			BankAccount != null ? BankAccount.ToShortTitle() : "";

		public string ContractorBankAccountTitle =>
			ContractorBankAccount != null ? ContractorBankAccount.ToShortTitle() : "";

		public string ConsigneeBankAccountTitle =>
			ConsigneeBankAccount != null ? ConsigneeBankAccount.ToShortTitle() : "";

		// если был расстроен Reactive страниса пропадал ее тайтл. Убираем привязку (ElbaViewModel.Title)
		public override string Title
		{
			get
			{
				// A new document with no template, or with one named like the standard title, gets
				// the new-document title; all others show the document's own title.
				if (IsNewDocument && (DocumentTemplate == null || DocumentTemplate.Name == Document.GetStandardTitle()))
                {
					return Document.GetNewTitle();
				}
                else
                {
					return Document.GetTitle();
                }
			}
		}

		public string TemplateTitle
		{
			get
			{
				return Document.GetTitle();
			}
		}

		public bool PreviewLoaded { get; set; }

		public bool ReallyDataLoaded { get; private set; }
		
		public string NumberWarningText { get; set; }

		public string DateWarningText { get; set; }

		public string CommentWarningText { get; set; }

		public string Number
		{
			get
			{
				return Document.Number;
			}
			set
			{
				if(StringHelpers.IsFilled(value))
				{
					NumberWarningText = null;
				}
				Document.Number = value;
			}
		}

		public string Date => 
			Document.Date.GetDDMMYYYY();



		public async Task<IActionResult> LoadDataAsync(CancellationToken? cancelationToken)
		{
			// When no token is passed, a local source is created so the catch blocks can cancel it
			// after a failure.
			CancellationTokenSource cancellationTokenSource = null;

			if (cancelationToken == null)
			{
				cancellationTokenSource = new CancellationTokenSource();
				cancelationToken = cancellationTokenSource.Token;
			}

			PreviewLoaded = false;
			ReallyDataLoaded = false;
			// Offline with no cached image, loading ends at once with PreviewLoaded set, so the
			// view stops waiting.
			if (!networkAvailability.IsAvailable() && !previewCacheManager.IsCacheDocumentImageAvailable(Document))
			{
				PreviewLoaded = true;
				return new NoActionResult();
			}

			try 
			{ 
				if(Document == null)
				{

					return new NoActionResult();
				}

				// Waits for this document's pending create and save commands and a finished pull,
				// so the server holds the latest version before its images are fetched.
				await server.WaitForCompletion(new CreateDocumentCommand(Document.Id), cancelationToken.Value);
				await server.WaitForCompletion(new SaveDocumentCommand(Document.Id), cancelationToken.Value);
				await server.WaitPullEnds();

				AttachedImages = await previewCacheManager.GetOrDownloadAndCacheDocumentAttachedImages(Document, cancelationToken.Value);

				ReallyDataLoaded = true;
			}
			catch (NetworkUnavailableException)
			{
				if (cancellationTokenSource != null && cancelationToken.Value.CanBeCanceled)
				{
					cancellationTokenSource.Cancel();
				}
			}
			catch (Exception e)
			{
				if (cancellationTokenSource != null && cancelationToken.Value.CanBeCanceled)
				{
					cancellationTokenSource.Cancel();
				}
				exceptionsHandler.Handle(e);
			}
			finally
			{
				PreviewLoaded = true;
			}
			return new NoActionResult();
		}

		private DocumentTemplate[] GetDocumentTemplatesWithHidden(MobileDocumentType documentType,
		                                                                                    MobileLegalFormType legalForm)
		{
			// Templates for the given type that are either for every legal form (null LegalForm)
			// or for the organization's form, including hidden ones.
			return documentTemplateIndex
			       .Select()
			       .Where(x => (x.DocumentType == documentType) &&
			                   ((x.LegalForm == null) ||
			                    (x.LegalForm == legalForm))
			)
			       .ToArray();
		}

		public void Init(EditDocumentInputModel inputData)
		{
			// Order matters. The document is built first, then templates, number, bank accounts,
			// consignee and NDS are adjusted, view data is loaded, and the snapshot is taken last
			// so these defaults do not count as user changes.
			CreatingMode = inputData.CreatingMode;
			var organizationLegalForm = organizationRepository.Get().LegalForm;

			if(inputData.Recognition)
			{
				InitRecognizedDocument(inputData);
			}
			else
			{
				InitNormalDocument(inputData, organizationLegalForm);
			}

			var templates = GetDocumentTemplatesWithHidden(Document.Type, organizationLegalForm);

			// Only visible templates are offered, sorted by template type and then by name,
			// ignoring case in the current culture.
			DocumentTemplates =
				templates
					.Where(x => !x.Hidden)
					.OrderBy(x => x.TemplateType)
					.ThenBy(x => x.Name, StringComparer.CurrentCultureIgnoreCase)
					.ToArray();

			if (Document.CustomTemplateId != null)
			{
				// The current template is looked up among all templates, hidden ones included, so
				// a document with a hidden template keeps it.
				DocumentTemplate = templates.FirstOrDefault(x => x.Id == Document.CustomTemplateId.Value);
			}

			// The selector appears for outgoing documents with more than one visible template, or
			// when the current template is hidden and cannot be changed back otherwise.
			ShowTemplatesSelector = !IsIncoming && (DocumentTemplates.Length > 1 || (DocumentTemplate != null && DocumentTemplate.Hidden));

			// For another document the passed template always wins. Otherwise, with
			// several templates and none found, the first sorted one is applied.
			if(inputData.Type == MobileDocumentType.OtherDocuments)
			{
				Document.CustomTemplateId = inputData.DocumentTemplate.Id;
				Document.Title = inputData.DocumentTemplate.Name;
				DocumentTemplate = inputData.DocumentTemplate;
			}
			else if(DocumentTemplates.Length > 1 && DocumentTemplate == null)
			{
				var firstTemplate = DocumentTemplates.First();
				Document.CustomTemplateId = firstTemplate.Id;

				Document.Title = firstTemplate.Name;
				DocumentTemplate = firstTemplate;
			}

			if(IsNewDocument)
			{
				// Runs for duplicates too, because InitNormalDocument sets IsNewDocument and
				// clears the number when duplicating.
				Document.Number = documentNumberGenerator.Generate(Document.Type, null);
			}

			// Covers new documents and duplicates whose closed account was dropped in
			// InitNormalDocument.
			if(BankAccount == null)
			{
				BankAccount = organizationScope.GetDefaultBankAccount();
			}

			if (ContractorBankAccount == null)
			{
				if (Document.ContractorId != null)
				{
					// Picks the contractor's open account, with the default account first and then
					// the earliest created.
					ContractorBankAccount = organizationScope.Select<ContractorBankAccount>().Where(x => !x.Closed && x.ContractorId == Document.ContractorId.Value).OrderByDescending(x => x.IsDefault).ThenBy(x => x.Created).FirstOrDefault();
				}
				
			}

			if (Document.Type == MobileDocumentType.InvoiceForPayment || Document.Type == MobileDocumentType.Closing)
			{
				// Only UPDs and closing documents have a consignee; a stored consignee switches
				// the toggle on and primes the consignee cache.
				ShowConsigneeSwitchBox = true;
				if(Document.ConsigneeId != null)
				{
					UseConsignee = true;
					currentConsignee = organizationScope.GetByIdOrDefault<Contractor>(Document.ConsigneeId.Value);
				}
			}

			if(Document.Date >= NdsHelpers.Nds20Date)
			{
				// For a document dated on or after NdsHelpers.Nds20Date, each Nds10 item is moved
				// to Nds20 and its sum recalculated; ChangeDateComplete makes the same swap in
				// both directions.
				foreach(var item in Items)
				{
					if(item.NdsRate == MobileNdsRate.Nds10)
					{
						item.NdsRate = MobileNdsRate.Nds20;
						item.Sum = RecalcItemSum(item);
					}
				}
			}

			LoadViewModelData();

			ContractorTitle = Document.Type.GetContractorTitle();
			CommentHintText = Document.Type.GetCommentTitle();

			// The snapshot starts here, after every Init default has been applied.
			oldContractorId = Document.ContractorId;
			OldContractor = CurrentContractor;
			oldContractorBankAccountId = ContractorBankAccount?.Id;
			SetOldDocumentItems();

			oldDate = Document.Date;
			oldNumber = Document.Number;
			oldDocumentTemplate = Document.CustomTemplateId;
			oldComment = StringHelpers.EmptyIfNull(Document.Comment);
			oldImages = Document.DocumentImages;
			oldStatusDeadline = DeadlineOn;
			oldDeadlineDays = DeadlineDays;
			oldStatusPriceWithNds = Document.IsPriceWithNds;
			oldStatusBillWithNds = IsDocumentWithNds;
		}

		private void InitRecognizedDocument(EditDocumentInputModel inputData)
		{
			// Every warning is reset first, then set again only for properties listed as uncertain
			// by the recognition result.
			NumberWarningText = null;
			CommentWarningText = null;
			DateWarningText = null;
			ContractorWarningText = null;
			IsNewDocument = false;
			IsRecognizedDocument = true;

			RecognizedDocument = organizationScope.GetByIdOrDefault<RecognizedDocument>(inputData.Id);

			// The entity from the recognition result is taken over under the recognized document's
			// id, which is later passed to documentRecognitionManager.Complete.
			Document = RecognizedDocument.Document.Entity.ToLocal();
			Document.Id = inputData.Id;

			if(RecognizedDocument.Document.UncertaintyPropertiesNames.Contains("Number"))
			{
				NumberWarningText = StringHelpers.IsFilled(Number) ? "Проверьте номер" : "Не распознан";
			}

			if(RecognizedDocument.Document.UncertaintyPropertiesNames.Contains("Comment"))
			{
				CommentWarningText = StringHelpers.IsFilled(Comment) ? "Ждёт проверки" : null;
			}

			// A recognized date earlier than MinimalDate is treated as not recognized; the date is
			// cleared so the date validator asks for one.
			if(RecognizedDocument.Document.Entity.Date < MinimalDate.Date)
			{
				DateWarningText = "Не распознана";
				Document.Date = null;
			}
			else if(RecognizedDocument.Document.UncertaintyPropertiesNames.Contains("Date"))
			{
				DateWarningText = StringHelpers.IsFilled(Date) ? "Проверьте дату" : "Не распознана";
			}

			if(RecognizedDocument.DocumentItems != null)
			{
				var documentItemResults = RecognizedDocument.DocumentItems;
				foreach(var act in documentItemResults)
				{
					// Items get fresh ids before conversion, so DocumentItemRecognitionInfo is
					// keyed by the ids the local items will carry.
					act.Entity.Id = Guid.NewGuid();
				}
				Items = documentItemResults.Select(x => x.Entity.ToLocal()).ToList();
				// Only items with at least one non-blank uncertain property name get an entry;
				// EditDocumentItem and UpdateItemsView look warnings up by item id.
				DocumentItemRecognitionInfo =
					documentItemResults
						.Where(x => x.UncertaintyPropertiesNames.Any(y => y.IsFilled()))
						.ToDictionary(x => x.Entity.Id, x => x.UncertaintyPropertiesNames.ToArray());
			}

			//Валидация только текста, так как новый клиент про ID не знает. А контракт у всех свой.
			if(RecognizedDocument.Contractor?.Entity == null)
			{
				ContractorWarningText = "Ждёт проверки";
			} 
			else
			{
				var contractorEntity = RecognizedDocument.Contractor.Entity;
				// A contractor with no id is given the input id; at Save, a contractor whose id
				// matches the recognition result and is not in storage is saved before the
				// document.
				if(contractorEntity.Id == Guid.Empty)
				{
					contractorEntity.Id = inputData.Id;
					RecognizedDocument.Contractor = new RecognitionResult<MobileContractor>
					                                {
						                                Entity = contractorEntity,
						                                UncertaintyPropertiesNames = RecognizedDocument.Contractor.UncertaintyPropertiesNames
					                                };
				}

				currentContractor = contractorEntity.ToLocal();
				Document.ContractorId = currentContractor.Id;

				if(RecognizedDocument.Contractor.UncertaintyPropertiesNames != null)
				{
					if(RecognizedDocument.Contractor.UncertaintyPropertiesNames.Any(x => x.IsFilled()))
					{
						ContractorWarningText = "Ждёт проверки";
					}
				}
			}

			SumRecognitionValue = RecognizedDocument.Sum;

			// A failed recognition shows the server's error text; otherwise the generic prompt
			// appears only when some warning exists, which ShowRecognitionErrors needs in order to
			// turn on.
			switch (RecognizedDocument.Info.ResultState)
			{
				case MobileDocumentRecognitionResultState.Fail:
					InnerRecognitionErrorsText = RecognizedDocument.Info.ErrorMessage.Body;
					break;
				default:
					if (NeedShowRecognitionErrors)
						InnerRecognitionErrorsText = "Проверьте подсвеченные поля";
					break;
			}

			// A recognized comment is marked as user-written, so deadline handling never replaces
			// it.
			CommentChanged = StringHelpers.IsFilled(Document.Comment);
		}

		private void InitNormalDocument(EditDocumentInputModel inputData, MobileLegalFormType organizationLegalForm)
		{
			// Three cases: an empty id creates a new document, otherwise the stored document is
			// loaded, and a duplicate is then re-identified as a new document.
			var defaultDeadlineDays = 5;
			var expiredDeadlineDays = -1;
			if(inputData.Id == Guid.Empty)
			{
				IsNewDocument = true;

				Document =
					new Document()
					{
						Id = Guid.NewGuid(),
						Date = currentDateService.Today(),
						Type = inputData.Type.Value,
						Title = inputData.Type.GetStandardTitle(),
						Status = inputData.Type.Value.GetDefaultStatus(),
						WithFacture = true
					};

				if(inputData.Type == MobileDocumentType.InvoiceForPayment)
				{
					Document.SimplifiedDocumentStatus = MobileSimplifiedDocumentStatus.WithoutNds;
				}

				if(inputData.Type == MobileDocumentType.Act)
				{
					Document.Comment = "Заказчик не имеет претензий по срокам, качеству и объему товаров и услуг.";
				}

				if(inputData.ContractorId != null)
				{
					Document.ContractorId = inputData.ContractorId.Value;
				}
			}
			else
			{
				// Remembered so that changing the contractor warns about, and Save deletes,
				// reminders on this document.
				HaveReminder = organizationScope.Select<Reminder>().Any(x => x.DocumentId == inputData.Id);

				IsNewDocument = false;
				Document = organizationScope.GetByIdOrDefault<Document>(inputData.Id);
				if(Document == null)
				{
					throw new EntityNotFoundException("Документ был удалён на сервере");
				}

				// Stored items are ordered by position; items passed in the input data replace
				// them, so edits carried back from another screen are kept.
				Items = organizationScope.Select<DocumentItem>().Where(x => x.DocumentId == inputData.Id).OrderBy(x => x.Position).ToArray().ToList();
				if(inputData.Items != null)
				{
					Items = inputData.Items.ToList();
				}

				// A lone empty item is hidden as deleted; Save restores it before persisting.
				if(Items.Count == 1 && Items[0].IsEmpty())
				{
					Items[0].Deleted = true;
				}

				if(Document.ContractorId != null)
				{
					currentContractor = organizationScope.GetByIdOrDefault<Contractor>(Document.ContractorId.Value);
				}

				if(inputData.Duplicate)
				{
					var type = Document.Type;

					if(inputData.Type != null)
					{
						if(inputData.Type.Value != MobileDocumentType.Act && type == MobileDocumentType.Act)
						{
							// The fixed act sentence is removed with a trailing CRLF, then a
							// trailing LF, then on its own, so no blank line is left before the
							// rest of the comment.
							Document.Comment = Document.Comment?
							                           .Replace("Заказчик не имеет претензий по срокам, качеству и объему товаров и услуг." + "\r\n", "")
							                           .Replace("Заказчик не имеет претензий по срокам, качеству и объему товаров и услуг." + "\n", "")
							                           .Replace("Заказчик не имеет претензий по срокам, качеству и объему товаров и услуг.", "")
							                           .Trim();
						}

						if(inputData.Type.Value == MobileDocumentType.Act && type != MobileDocumentType.Act)
						{
							var oldComment = Document.Comment;
							Document.Comment = "Заказчик не имеет претензий по срокам, качеству и объему товаров и услуг.";
							if(StringHelpers.IsFilled(oldComment))
							{
								Document.Comment += "\n" + oldComment;
							}
						}

						if(inputData.Type.Value == MobileDocumentType.Closing && type != MobileDocumentType.Closing)
						{
							var oldComment = Document.Comment;
							// This runs before Number and Date are reset below, so the comment
							// names the source document. For example, a bill numbered 15 gives its
							// title, " №15 от " and its date, followed by the old comment on a new
							// line.
							Document.Comment = Document.GetTitle() + " №" + Document.Number + " от " + Document.Date.GetDDMMYYYY();
							if(StringHelpers.IsFilled(oldComment))
							{
								Document.Comment += "\n" + oldComment;
							}
						}

						if(inputData.Type.Value == MobileDocumentType.InvoiceForPayment && type != MobileDocumentType.InvoiceForPayment)
						{
							// A duplicate that becomes a UPD gets ForPleasureClient if any item
							// carries NDS, and WithoutNds otherwise.
							Document.SimplifiedDocumentStatus = Items.Any(x => x.NdsRate != MobileNdsRate.NoNds)
							                                        ? MobileSimplifiedDocumentStatus.ForPleasureClient
							                                        : MobileSimplifiedDocumentStatus.WithoutNds;
						}
					}

					// The duplicate gets a new identity and no server revision; the number is
					// cleared so Init generates a new one, and the date becomes today.
					IsNewDocument = true;
					Document.Id = Guid.NewGuid();
					Document.RemoteUpdated = 0;
					Document.RemoteRevision = 0;
					Document.Number = "";
					Document.Date = currentDateService.Today();
					Document.WasMarkedAsExpired = false;
					Document.Created = currentDateService.Now();

					if(inputData.Type != null)
					{
						Document.Type = inputData.Type.Value;
					}

					if(Document.Type != type)
					{
						// A template belongs to one document type, so a changed type drops it and
						// the title falls back to the standard one below.
						Document.CustomTemplateId = null;
					}

					foreach(var add in Items)
					{
						// Items are re-identified and re-parented so that saving the duplicate
						// does not touch the source document's items.
						add.Id = Guid.NewGuid();
						add.RemoteRevision = 0;
						add.Updated = 0;
						add.Created = currentDateService.Now();
						add.DocumentId = Document.Id;
					}

					Document.Title = Document.GetStandardTitle();
					if(Document.CustomTemplateId != null)
					{
						var template =
							GetDocumentTemplatesWithHidden(Document.Type, organizationLegalForm)
								.FirstOrDefault(x => x.Id == Document.CustomTemplateId.Value);
						if(template != null)
						{
							Document.Title = template.Name;
						}
					}

					if(Document.Type != MobileDocumentType.InvoiceForPayment && Document.Type != MobileDocumentType.Closing)
					{
						Document.ConsigneeId = null;
						Document.ConsigneeBankAccountId = null;
					}

					Document.Status = Document.GetDefaultStatus();

					// A closed account is dropped, and Init then picks the organization's default
					// account.
					if(BankAccount != null && BankAccount.Closed)
					{
						selectedBankAccount = null;
						Document.BankAccountId = null;
					}

					// When the target type is not given, the state contract fields are kept; when
					// a non-UPD type is given, they are cleared.
					if(inputData.Type != MobileDocumentType.InvoiceForPayment)
					{
						if(inputData.Type != null)
						{
							Document.StateContractIdentifier = null;
							Document.SimplifiedDocumentStatus = null;
						}
					}
				}
			}

			if(inputData.Id != Guid.Empty)
			{
				if(inputData.Duplicate)
				{
					if(inputData.Type == null || inputData.Type == MobileDocumentType.Bill)
					{
						// A duplicated bill with a deadline restarts at 5 days. A comment equal to
						// the source's generated deadline text, in either year format, is cleared
						// so the new deadline text can replace it.
						if(Document.Deadline != null)
						{
							deadline = defaultDeadlineDays;
							deadlineOn = true;
							if (StringHelpers.IsFilled(Comment))
							{
								if (Comment == GetCurrentDocumentDeadlineDateComment(DeadlineMode.ForceWithoutYear) 
								|| Comment == GetCurrentDocumentDeadlineDateComment(DeadlineMode.ForceYear))
								{
									Document.Comment = "";
								}
							}
							if(Document.Comment.IsFilled())
							{
								CommentChanged = true;
							}
							UpdateDeadlineComment();
						}
					}
				}
				else if(Document.Type == MobileDocumentType.Bill)
				{
					if(Document.Deadline != null)
					{
						// An expired bill gets -1 days, which makes GetDeadlineText show the
						// stored date and Save keep the stored deadline. Otherwise the service
						// computes the remaining days, defaulting to 1.
						if(Document.WasMarkedAsExpired || deadlineService.IsExpired(Document.Deadline))
						{
							deadline = expiredDeadlineDays;
						}
						else
						{
							deadline = deadlineService.GetDeadlineDays(Document) ?? 1;
						}
						deadlineOn = true;
					}
				}
				if(Document.Type != MobileDocumentType.Bill)
				{
					// Non-bills drop all deadline state, matching what Save does.
					deadlineOn = false;
					deadline = null;
					Document.ExpirationDate = null;
					Document.WasMarkedAsExpired = false;
				}
			}
			// A comment counts as user-written unless it equals the generated deadline comment in
			// either format. For example, a generated "Срок оплаты …" text leaves CommentChanged
			// false, so it keeps tracking the deadline.
			if (Comment.IsFilled() && Comment != GetDateComment(DeadlineMode.ForceYear) && Comment != GetDateComment(DeadlineMode.ForceWithoutYear))
			{
				CommentChanged = true;
			}
			else
			{
				CommentChanged = false;
			}
			UpdateDeadlineComment();
		}

		public async Task ReloadData()
		{
			await waitWindowHelper.Load(
				async () =>
				{
					// Pulls from the server and then reloads selectors, requisites and the
					// contractor from local storage, inside the wait window.
					await server.Pull();

					LoadViewModelData();

					return new NoActionResult();
				});
		}

		public void ReloadSimpleDocumentContractorData()
		{
			LoadViewModelData();
			SimpleDocumentContractorRequisitesSuccess();
		}

		public void LoadViewModelData()
		{
			// Selector visibility is computed from local storage; incoming documents never show
			// the organization or contractor account selectors.
			ShowBankAccounts = !IsIncoming && Document.BankAccountId.IsNeedShowBankAccountSelector(organizationScope);

			ShowContractorBankAccounts = !IsIncoming && Document.ContractorBankAccountId.IsNeedShowContractorBankAccountSelector(Document.ContractorId, organizationScope);

			ShowConsigneeBankAccount = !IsIncoming && ShowConsigneeSwitchBox && Document.ConsigneeBankAccountId.IsNeedShowContractorBankAccountSelector(Document.ConsigneeId, organizationScope);

			var request = new DocumentMissingRequisitesModel
			              {
				              Accounts = organizationScope.Select<BankAccount>().ToArray(),
				              Organization = database.GetByIdOrDefault<Organization>(organizationContext.Require())
			              };

			MissingRequisites = missingRequisites.Get(request);

			var message = "";
			// message stays empty unless all three conditions hold, because the short-circuit
			// skips the call that fills it.
			ShowMissingRequisitesForManager = isManager
			                                  && MissingRequisitesForManagerDocumentTypes.Contains(Document.Type)
			                                  && missingRequisites.HaveMissingRequisitesForDocumentEditing(request, out message);
			MissingRequisitesForManager = message;

			// Only open rouble accounts are offered, with the default first and then the earliest
			// created.
			BankAccounts = organizationScope.Select<BankAccount>()
			                                .Where(x => !x.Closed && x.CurrencyCharCode == "RUB")
			                                .OrderByDescending(x => x.IsDefault)
			                                .ThenBy(x => x.Created)
			                                .ToArray();

			HaveAllRequisitesForSimpleDocuments = organizationRepository.Get().HaveAllRequisitesForSimpleDocuments;

			if(CurrentContractor != null)
			{
				// Refreshes the contractor after edits on other screens. A recognized contractor
				// not yet in storage returns null and is kept as is.
				var contractor = organizationScope.GetByIdOrDefault<Contractor>(CurrentContractor.Id);
				if(contractor != null)
				{
					currentContractor = contractor;
				}
			}

			UpdateItemsView();
		}

		public IActionResult Save()
		{
			// Requisites problems set needCancel but do not stop here; trimming and validation
			// still run, so field errors are shown before the method returns without saving.
			bool needCancel = false;
			if(ShowSimpleDocumentsRequisitesError)
			{
				needCancel = true;
			}

			// Trimming runs before validation, so the validators see the trimmed number and
			// comment.
			NumberLostFocus();
			CommentLostFocus();

			//Если уже показывали алерт про отсутсвие сети, то больше не надо
			var needToShowNoNetworkAlert = NeedToShowNoNetworkAlert();
			if(needToShowNoNetworkAlert)
			{
				NetworkStateAvailability.Instance.AllertAppeared();
			}

			//Проверка реквизитов для упрощенки. Перепроверяем на случай изменения реквизитов на другом экране
			if(!SimpleDocumentContractorRequisitesSuccess())
			{
				needCancel = true;
			}

			if(!ShowReasonDate)
			{
				Document.ReasonDate = null;
			}

			if(!WithRnpt)
			{
				foreach(var item in Items)
				{
					item.Rnpt = null;
				}
			}

			// Validation runs even when needCancel is already set.
			validation.AssertValidation();

			if(needCancel)
			{
				return new NoActionResult();
			}

			// Documents whose template hides items are saved with an empty comment.
			if(!ShowDocumentItems)
			{
				Document.Comment = "";
			}

			if (Document.Type != MobileDocumentType.Bill)
			{
				Document.ExpirationDate = null;
				Document.WasMarkedAsExpired = false;
				Document.Deadline = null;
			}

			if(Document.Type != MobileDocumentType.InvoiceForPayment)
			{
				Document.StateContractIdentifier = null;
				Document.SimplifiedDocumentStatus = null;
			}

			if(Document.Type == MobileDocumentType.InvoiceForPayment &&
			   Document.SimplifiedDocumentStatus == MobileSimplifiedDocumentStatus.WithoutNds)
			{
				Document.StateContractIdentifier = null;
			}

			// Only a non-negative day count rewrites Deadline. For example, a document dated the
			// 10th with 5 days gets the date from SetDate; the -1 of an expired bill keeps the
			// stored deadline.
			if(DeadlineDays != null && DeadlineDays >= 0)
			{
				if (DeadlineOn)
				{
					Document.Deadline = deadlineService.SetDate(Document.Date, (int)DeadlineDays.Value);
				}
				else
				{
					Document.Deadline = null;
				}
			}

			//Удаляем напоминания, если сменился контрагент
			if(HaveReminder && oldContractorId != null && (CurrentContractor == null || oldContractorId != CurrentContractor.Id))
			{
				// Every reminder on the document is deleted when the original contractor was
				// removed or replaced.
				var reminders = organizationScope.Select<Reminder>().Where(x => x.DocumentId == Document.Id).ToArray();
				foreach(var reminder in reminders)
				{
					organizationScope.Delete(reminder);
				}
			}

            //сбрасываем Истёк срок
            if (Document.ExpirationDate > currentDateService.Today())
            {
                // A future expiration date clears the expired mark.
                Document.WasMarkedAsExpired = false;
            }

			// Recognized takes priority over new, so a recognized document always logs its own
			// event.
			offlineAnalitics.SendEvent(IsRecognizedDocument ? "SaveRecognizedDocument" : IsNewDocument ? "CreateNewDocument" : "UpdateDocument");

			if(IsNewDocument || IsRecognizedDocument)
			{
				installationHistory.DocumentCreated();
			}
			
			if (Items.Count == 1 && Items[0].IsEmpty() && Items[0].Deleted)
			{
				// Undoes the hiding done in InitNormalDocument, so the lone empty item is saved as
				// it was stored.
				Items[0].Deleted = false;
			}

			if (!ShowDocumentItems)
			{
				// New documents simply drop their items; stored ones mark them deleted so the
				// deletion is persisted.
				if(IsNewDocument)
				{
					Items.Clear();
				}
				else
				{
					foreach(var item in Items)
					{
						item.Deleted = true;
					}
				}
			}

			Document.DocumentImages = AttachedImages.Select(x => x.ServerFileId).ToList();

			// Payment checks run after all fields are normalized but before saving; both alerts do
			// their own saving or reverting and close the screen.
			if(CheckDocSumAndConnectedPayments())
			{
				ShowAlertAboutChangeSum();
				return new NoActionResult();
			}

			if(isContractorChangedAndHasConnectedPayment)
			{
				ShowAlertAboutChangeContractor();
				return new NoActionResult();
			}
			
			Document.WithDiscount = false;
			
			Document.WithNds = IsDocumentWithNds;
			
			//проверяем, нет ли в базе контрагента с таким же id  
			if(IsRecognizedDocument)
			{
				// A contractor created from recognition is saved first when it is not in storage,
				// so the document does not point to a missing contractor.
				if(Document.ContractorId != null &&
				   Document.ContractorId == RecognizedDocument.Contractor?.Entity?.Id)
				{
					if(organizationScope.GetByIdOrDefault<Contractor>(Document.ContractorId.Value) == null)
					{
						contractorRepository.Save(currentContractor);
					}
				}
			}

			if(IsRecognizedDocument)
			{
				Document.RemoteUpdated = 0;
			}
			
			// The document and all items, deleted ones included, are saved in one call.
			documentService.Save(Document, Items.ToArray(), IsRecognizedDocument);

			if(IsRecognizedDocument)
			{
				documentRecognitionManager.Complete(Document.Id);

				documentUpdatedMarker.SetUpdated();

				return Close();
			}

			documentUpdatedMarker.SetUpdated();

			if(!IsNewDocument)
			{
				return Close();
			}

			var loginHappend = installationHistory.LoggedInAtLeastOnce;

			var count = documentsQueries.GetCount(DocumentsQuerieMode.Outcoming);

			// The very first outgoing document of a user who never logged in leads to the main
			// tabs with the screen history reset.
			if(!loginHappend && count == 1)
			{
				return new GoToFullscreenActionResult(typeof(MainPageTabbedModel), ScreenHistory.Reset);
			}

			var documentInputData = new DetailDocumentViewModel.InitData
									{
										DocumentId = Document.Id,
										ShowNoNetworkAlert = needToShowNoNetworkAlert
									};
			
			// A document created from the planned payment flow goes back to planned payment
			// editing; any other new document opens its detail screen, and this screen is dropped
			// from history.
			if (CreatingMode == EditDocumentInputModel.DocumentCreatingMode.ForPlannedPayment)
			{
				return GoTo<EditPlannedPaymentViewModel, EditPlannedPaymentViewModel.InitData>(EditPlannedPaymentViewModel.InitData.CreateFromDocument(Document, true), 
					ScreenHistory.SkipMyself);
			}
			else
			{
				return GoTo<DetailDocumentViewModel, DetailDocumentViewModel.InitData>(documentInputData, ScreenHistory.SkipMyself);
			}
		}

		public async Task<IActionResult> ChangeRequisitesForSimplifiedDocument()
		{
			return await waitWindowHelper.Wait(async () =>
			{
				GoToWeb = true;
				return RequisitesHelpers.GoToConfigurationOfRequisites(elbaWebLinkHelper, deviceInfo, elbaEndpoint);
			}, "Готовимся к переходу в браузер");
		}

		public Task<IActionResult> ChangeSimplifiedDocumentStatus()
		{
			// A missing status is set to ForPleasureClient before the picker opens, so .Value
			// below always has a value. Android also offers an empty choice.
			if (Document.SimplifiedDocumentStatus == null)
				Document.SimplifiedDocumentStatus = MobileSimplifiedDocumentStatus.ForPleasureClient;
			var chips = new List<MobileSimplifiedDocumentStatus?>(new MobileSimplifiedDocumentStatus?[] {MobileSimplifiedDocumentStatus.ForPleasureClient, MobileSimplifiedDocumentStatus.WithoutNds});
			if (currentPlatformDetector.GetPlatform() == MobilePlatform.Android) chips.Add(null);

			ComboboxViewModelInputData<MobileSimplifiedDocumentStatus?> cbxModel = new ComboboxViewModelInputData<MobileSimplifiedDocumentStatus?> { Title = "Тип" };
			cbxModel.Items = ComboboxDataWrapHelpers.WrapToComboboxDataWrapDictionary(chips, Document.SimplifiedDocumentStatus.Value);

			var input = cbxModel;
			
			return comboboxHelper.GoToCombobox(
				input, (result) =>
				{
					if (result.NeedSave)
					{
						var oldVal = Document.SimplifiedDocumentStatus;
						Document.SimplifiedDocumentStatus = result.SelectedValue;
						// Switching to WithoutNds turns NDS off; switching back to
						// ForPleasureClient turns NDS and price-with-NDS on. Any other change,
						// such as to the empty choice, leaves both flags as they are.
						if (oldVal == MobileSimplifiedDocumentStatus.ForPleasureClient && result.SelectedValue == MobileSimplifiedDocumentStatus.WithoutNds)
						{
							IsDocumentWithNds = false;
						}
						else if (oldVal == MobileSimplifiedDocumentStatus.WithoutNds && result.SelectedValue == MobileSimplifiedDocumentStatus.ForPleasureClient)
						{
							IsDocumentWithNds = true;
							IsPriceWithNds = true;
						}
						validation.RevalidateIfValidated();
					}
				});
		}

		private bool CheckDocSumAndConnectedPayments()
		{
			//Сумма документа
			var documentSum = Items.Where(x => !x.Deleted).Sum(x => x.Sum);

			//Список связанных платежей с документом
			var paymentBillRelations = database.Select<PaymentBillRelation>().Where(x => x.BillId == Document.Id).ToArray();

			// A recognized document is new to the server, so it is treated as having no linked
			// payments.
			if(IsRecognizedDocument)
			{
				paymentBillRelations = new PaymentBillRelation[] { };
			}
			// Also sets isContractorChangedAndHasConnectedPayment as a side effect. For example,
			// items totalling 800 against 1000 already used by linked payments return true.
			var sumUsedInPayment = paymentBillRelations.Sum(x => x.UsedSum);

			isContractorChangedAndHasConnectedPayment = oldContractorId != Document.ContractorId && paymentBillRelations.Any();

			return documentSum < sumUsedInPayment;
		}

		private void ShowAlertAboutChangeSum()
		{
			var message =
				IsIncoming
					? "Сумма документа меньше, чем сумма связываемых с ним списаний"
					: "Сумма счёта меньше, чем сумма связанных с ним поступлений";

			dialogs
				.NewAlert()
				.SetMessage(message)
				.SetMainButton(new ButtonForAlert(
						"Редактировать связи",
						() =>
						{
							// The bill-relations editor receives the document's current, unsaved
							// Sum.
							var documentViewData = documentViewBuilder.GetById(Document.Id).Data;
							documentViewData.Sum = Sum;

							var goto1 = new GoToModalFullScreenActionResult(typeof(BillRelationsViewModel), documentViewData,
								(data) => { });

							var inputData = new BillRelationsViewModel.InitData(documentViewData);
							screenNavigator.GoTo(
								goto1.TargetViewModel, ScreenHistory.Push,
								inputData, goto1.Callback,
								true, false, false, true);
						}), false).SetHideButton(
					new ButtonForAlert("Отвязать деньги от счёта",
						() =>
						{
							// Unlinking removes every relation, resets the status to no payment
							// and no shipping, then saves and closes the screen.
							paymentBillRelationRepository.DeleteByDocument(Document);
							Document.Status = MobileDocumentStatus.NoPaymentNoShipping;
							documentUpdatedMarker.SetUpdated();
							documentService.Save(Document, Items.ToArray(), IsRecognizedDocument);

							screenNavigator.Close();
						}), true).Show();
		}

		private void ShowAlertAboutChangeContractor()
		{
			var message =
				IsIncoming
					? "Вы сменили контрагента, но с этим документом есть связанные списания"
					: "Вы сменили контрагента, но с этим документом есть связанные поступления.";

			dialogs
				.NewAlert()
				.SetMessage(message)
				.SetMainButton(new ButtonForAlert(
					"Не менять контрагента",
					() =>
					{
						// The contractor and its bank account are put back to the values from Init
						// before saving, so the payment links stay valid.
						Document.ContractorId = oldContractorId;
						Document.ContractorBankAccountId = oldContractorBankAccountId;
						documentUpdatedMarker.SetUpdated();
						documentService.Save(Document, Items.ToArray(), IsRecognizedDocument);

						screenNavigator.Close();
					}), false).SetHideButton(
				new ButtonForAlert("Отвязать деньги от счёта",
					() =>
					{
						paymentBillRelationRepository.DeleteByDocument(Document);
						Document.Status = MobileDocumentStatus.NoPaymentNoShipping;
						documentUpdatedMarker.SetUpdated();
						documentService.Save(Document, Items.ToArray(), IsRecognizedDocument);

						screenNavigator.Close();
					}), true).Show();
		}

		private bool NeedToShowNoNetworkAlert()
		{
			var isNetAvailable = networkAvailability.IsAvailable();
			var netFirstTimeUnavailable = NetworkStateAvailability.Instance.NetFirstTimeUnavailable();

			// True when offline and the first-offline alert was not already shown; Save then
			// records the alert as shown.
			return !isNetAvailable && !netFirstTimeUnavailable;
		}

		public IActionResult EditDocumentItem(DocumentItem documentItem = null)
		{
			string[] documentItemRecognitionInfo = {};
			if(documentItem != null)
			{
				// A missing key makes TryGetValue set null, so an existing item without warnings
				// passes null, while a new item passes the empty array.
				DocumentItemRecognitionInfo.TryGetValue(documentItem.Id, out documentItemRecognitionInfo);
			}
			return GoToModal<EditDocumentItemViewModel, EditDocumentItemViewModelInputData>(
				new EditDocumentItemViewModelInputData(
					documentItem: documentItem,
					documentIsPriceWithNds: Document.IsPriceWithNds,
					documentWithNds: Document.WithNds,
					documentIsIncoming: IsIncoming,
					documentLastNdsRate: Items.LastOrDefault()?.NdsRate,
					recognitionInfo: documentItemRecognitionInfo,
					documentDate: Document.Date,
					withNumberOrder: Document.Type == MobileDocumentType.InvoiceForPayment || Document.Type == MobileDocumentType.Supplemental,
					withRnpt: Document.WithRnpt && ShowWithRnpt),
				(data) => { AddOrUpdateItem((EditDocumentItemViewModel)data); });
		}

		public ContractorBankAccount[] GetCurrentContractorBankAccounts()
		{
			return organizationScope.Select<ContractorBankAccount>()
			                        .Where(x => !x.Closed && x.ContractorId == Document.ContractorId)
			                        .OrderByDescending(x => x.IsDefault)
			                        .ThenBy(x => x.Created)
			                        .ToArray();
		}

		public IActionResult GoToFillRequisites() => new GoToModalFullScreenActionResult(
			typeof(RequisitesViewModel),
			null,
			_ =>
			{
				LoadViewModelData();

				if(BankAccount == null)
				{
					// After requisites are filled, an empty selection takes the single open
					// default rouble account.
					BankAccount = organizationScope.Select<BankAccount>()
					                               .SingleOrDefault(x =>
						                                                x.CurrencyCharCode == "RUB"
						                                                && x.IsDefault
						                                                && !x.Closed);
				}
			});

		public async Task<IActionResult> ChangeDate()
		{
			return await dialogs.NewDatePicker().SetInitialDate(Document.Date).SetAction(ChangeDateComplete).ShowAsync();
		}

		public async Task<IActionResult> ChangeReasonDate()
		{
			return await dialogs.NewDatePicker().SetInitialDate(Document.ReasonDate).SetAction(ChangeReasonDateComplete).ShowAsync();
		}

		public void ChangeReasonDateComplete(DateTime date)
		{
			Document.ReasonDate = date;
		}

		public void ChangeDateComplete(DateTime date)
		{
			Document.Date = date;
			DateWarningText = null;
			foreach(var item in Items)
			{
				var needRevalidate = false;
				// Items are moved to Nds20 on or after NdsHelpers.Nds20Date and back to Nds10
				// before it, with sums recalculated each time.
				if(date >= NdsHelpers.Nds20Date && item.NdsRate == MobileNdsRate.Nds10)
				{
					item.NdsRate = MobileNdsRate.Nds20;
					item.Sum = RecalcItemSum(item);
					needRevalidate = true;
				}
				if(date < NdsHelpers.Nds20Date && item.NdsRate == MobileNdsRate.Nds20)
				{
					item.NdsRate = MobileNdsRate.Nds10;
					item.Sum = RecalcItemSum(item);
					needRevalidate = true;
				}
				if(Document.Type == MobileDocumentType.InvoiceForPayment || Document.Type == MobileDocumentType.Supplemental)
				{
					needRevalidate = true;
				}
				if(needRevalidate)
				{
					// UpdateItemsView may run once per item. UPDs and supplementals always
					// refresh so the RNPT column follows the date.
					UpdateItemsView();
				}
			}

			// The date shifts the deadline, so the generated deadline comment is refreshed.
			UpdateDeadlineComment();
		}

		private decimal? RecalcItemSum(DocumentItem item)
		{
			// Uses the document's current NDS flags, so the NDS setters must change Document
			// before calling RecalcAllItems.
			return DocumentExtensions.CalcSum(item.NdsRate, IsDocumentWithNds, Document.IsPriceWithNds, item.Price, item.Quantity,
			                        item.Discount);
		}

		public IActionResult DeleteItem(DocumentFactureListItem document)
		{
			var documentFactureItem = document.DocumentItem;
			// Soft delete; the item stays in Items and is sent to documentService.Save marked as
			// deleted.
			var documentItem = Items.SingleOrDefault(x => x.Id == documentFactureItem.Id);
			if (documentItem != null)
				documentItem.Deleted = true;
			UpdateItemsView();
			return new NoActionResult();
		}

		public void Define(ValidationRules validationRules)
		{
			validationRules.Add(() => Number, new NonEmptyValidator("Укажите номер документа"));
			// The bound string is ignored; the rule checks Document.Date itself, so a null or
			// too-early date fails.
			validationRules.Add(() => Date, date =>
			{
				return dateValidator.Validate(Document.Date);
			});

			// UPD numbers skip the uniqueness check because they are assigned automatically.
			// NumberLostFocus still shows a warning.
			validationRules.Add(() => Number, number => Document.Type == MobileDocumentType.InvoiceForPayment ?
																		ValidationResult.Success() : //На номер упрощенки не ругаемся, так как он будет проставлен автоматически
				new UniqueNumberValidator(organizationScope, Document).Validate(number));

			// Only active for bills with the deadline switched on that are not marked as expired;
			// see ValidateDaysCounter.
			validationRules.Add(() => DeadlineDays, days =>
			{
				return ValidateDaysCounter();
			});
			validationRules.Add(() => ContractorName, name =>
			{
				// A client is required only for a UPD whose status is ForPleasureClient.
				if(Document.Type == MobileDocumentType.InvoiceForPayment)
				{
					var status = Document.SimplifiedDocumentStatus;
					if(status != null && status.Value == MobileSimplifiedDocumentStatus.ForPleasureClient)
					{
						if(StringHelpers.IsNotFilled(name))
						{
							return ValidationResult.Error("Укажите клиента");
						}
					}
				}

				return ValidationResult.Success();
			});
		}
		
		private bool SimpleDocumentContractorRequisitesSuccess()
		{
			var contractorName = ContractorName;
			if(Document.Type == MobileDocumentType.InvoiceForPayment)
			{
				var factureSimplifiedStatus = Document.SimplifiedDocumentStatus;
				// Requisites are checked only for a ForPleasureClient UPD with a contractor. A
				// КПП is required only for legal entities.
				if(factureSimplifiedStatus == MobileSimplifiedDocumentStatus.ForPleasureClient && contractorName.IsFilled())
				{
					// Collects the missing fields in order. For example, a legal entity with an
					// INN but no address and no KPP gives "адрес, КПП", and the method returns
					// false.
					var contractor = CurrentContractor;
					var missingRequisites = new List<string>();
					if(contractor != null)
					{
						if(contractor.Address.IsNotFilled())
						{
							missingRequisites.Add("адрес");
						}
						if(contractor.Inn.IsNotFilled())
						{
							missingRequisites.Add("ИНН");
						}
						if(contractor.IsUl() && contractor.Kpp.IsNotFilled())
						{
							missingRequisites.Add("КПП");
						}
					}

					if(missingRequisites.Any())
					{
						SimpleDocumentsContractorRequisitesErrorText =
							"Не заполнены реквизиты контрагента: " + String.Join(", ", missingRequisites);
						return false;
					}
				}
			}

			// Every other case clears the error text, so the error disappears once the contractor
			// is fixed.
			SimpleDocumentsContractorRequisitesErrorText = "";
			return true;
		}

		public object Output()
		{
			// Read by the caller when the screen closes; NeedToDelete is set only by
			// DeleteDocument.
			return new EditDocumentResultData
			       {
				       NeedToDelete = NeedToDelete,
			       };
		}

		private void AddOrUpdateItem(EditDocumentItemViewModel data)
		{
			if(data == null)
			{
				return;
			}

			if (data.NeedDelete)
			{
				// Deletion is soft, and it also drops the item's recognition warnings.
				var dieItem = Items.SingleOrDefault(x => x.Id == data.DocumentItem.Id);
				if (dieItem != null)
				{
					dieItem.Deleted = true;
					if (DocumentItemRecognitionInfo.ContainsKey(dieItem.Id))
					{
						DocumentItemRecognitionInfo.Remove(dieItem.Id);
					}
				}
				UpdateItemsView();
				return;
			}
			
			if (!data.Complete)
				return;

			var documentItem = Items.FirstOrDefault(x => x.Id == data.DocumentItem.Id);
			if(documentItem == null)
			{
				// A new item takes the current highest position. For example, positions 0, 1 and 2
				// give the new item 2, and the stable sort in UpdateItemsView keeps it after the
				// existing one. An empty list gives 0.
				data.DocumentItem.Position = Items.Any() ? Items.Max(w => w.Position) : 0;
				Items.Add(data.DocumentItem);
			}
			else
			{
				var documentItemIndex = Items.IndexOf(documentItem);
				// The edited copy replaces the original in place, and its recognition warnings are
				// cleared because the user has reviewed it.
				Items[documentItemIndex] = data.DocumentItem;
				if(DocumentItemRecognitionInfo.ContainsKey(documentItem.Id))
				{
					DocumentItemRecognitionInfo.Remove(documentItem.Id);
				}
			}
			UpdateItemsView();
		}

		public IActionResult EditContractorForSimpleDocument()
		{
			NeedReload = true;
			// NeedReload is set so the list is refreshed after returning from the contractor
			// editor.
			return GoToFullscreen<EditContractorViewModel, EditContractorViewModel.InputData>(
				new EditContractorViewModel.InputData(CurrentContractor.Id, EditContractorViewModel.ScreenMode.FromSimpleDocumentOrPlannedPayment),
				ScreenHistory.Push);
		}

		public Task<IActionResult> ChangeBankAccount()
		{
			ComboboxViewModelInputData<BankAccount> cbxModel = new ComboboxViewModelInputData<BankAccount>();

			cbxModel.Title = "Выбор счёта";
			cbxModel.Items = ComboboxDataWrapHelpers.WrapToComboboxDataWrapDictionary<BankAccount>(
				organizationScope.Select<BankAccount>()
				                 .Where(x => !x.Closed && x.CurrencyCharCode == "RUB")
				                 .OrderByDescending(x => x.IsDefault)
				                 .ThenBy(x => x.Created)
				                 .ToArray(), BankAccount, (x, y) => x.Id == y.Id);

			var input = cbxModel;

			return comboboxHelper.GoToCombobox(input, (data) => { if(data.NeedSave) { BankAccount = data.SelectedValue; } });
		}
		
		private void OnConsigneeSelected(AutocompleteResult<ContractorAutocompleteItem> data)
		{
			if(!data.NeedSave)
			{
				return;
			}

			if(data.SelectedValue?.ContractorId != null)
			{
				// A new consignee gets its open account, with the default first and then the
				// earliest created; with no open account, or with no selection, the account is
				// cleared.
				Document.ConsigneeId = data.SelectedValue.ContractorId;
				var currentAccounts = organizationScope.Select<ContractorBankAccount>()
				                                       .Where(x =>
					                                              x.ContractorId == Document.ConsigneeId.Value
					                                              && !x.Closed)
				                                       .ToArray();

				if(currentAccounts.Any())
				{
					Document.ConsigneeBankAccountId = currentAccounts
					                                  .OrderByDescending(x => x.IsDefault)
					                                  .ThenBy(x => x.Created)
					                                  .First()
					                                  .Id;
				}
				else
				{
					Document.ConsigneeBankAccountId = null;
				}
			}
			else
			{
				Document.ConsigneeId = null;
				Document.ConsigneeBankAccountId = null;
			}

			// Unlike LoadViewModelData, this check does not look at IsIncoming.
			ShowConsigneeBankAccount =
				ShowConsigneeSwitchBox && Document.ConsigneeBankAccountId.IsNeedShowContractorBankAccountSelector(
					Document.ConsigneeId, organizationScope);
		}

		public GoToModalScreenActionResult ChangeConsignee()
		{
			// The picker always opens with an empty current value, whatever consignee is set.
			AutocompleteViewModelInputData<ContractorAutocompleteItem> autocompleteInputData =
				new AutocompleteViewModelInputData<ContractorAutocompleteItem>
				{
					CurrentValue = new ContractorAutocompleteItem
					               {
						               ContractorId = null,
						               ContractorName = ""
					               },
					Title = "Грузополучатель",
					Source = contractorAutocompleteSource,
					Placeholder = "Название или ИНН",
					OnlySelect = true
				};
      
			return this.GoToAutocomplete(autocompleteInputData, OnConsigneeSelected);
		}

		public Task<IActionResult> ChangeTemplate()
		{
			// Own templates are the Standard ones; on Android an extra entry with an empty id is
			// added.
			var templates = DocumentTemplates.Where(x => x.TemplateType == MobileDocumentTemplateType.Standard).ToArray();
			if (currentPlatformDetector.GetPlatform() == MobilePlatform.Android)
				templates = templates.Append(new DocumentTemplate { Id = Guid.Empty, TemplateType = MobileDocumentTemplateType.Standard, Name = "" }).ToArray();
			var templatesDict = new Dictionary<string, ComboboxDataWrap<DocumentTemplate>[]>
			{
				{ "Шаблоны Эльбы", 
					DocumentTemplates.Where(x => x.TemplateType == MobileDocumentTemplateType.Fixed)
					.WrapToComboboxDataWrapArray(DocumentTemplate, (x, y) => x.Id == y.Id)
				},
				{ "Собственные шаблоны",
					templates.WrapToComboboxDataWrapArray(DocumentTemplate, (x, y) => x.Id == y.Id)
				}
			};

			ComboboxViewModelInputData<DocumentTemplate> templatesInput = new ComboboxViewModelInputData<DocumentTemplate>
			{
				Title = "Шаблон",
				Items = templatesDict,
			};

			return comboboxHelper.GoToCombobox(templatesInput, (data) =>
			{
				if (!data.NeedSave) return;

				// Choosing the empty-id entry opens the web template list instead of applying a
				// template; a failure there is only logged.
				if (data.SelectedValue.Id == Guid.Empty)
				{
					try
					{
						actionResultExecutor.Execute(new GoToUrlActionResult(() => elbaWebLinkHelper.Get("name=DocumentTemplateList"), true, false));
					}
					catch (Exception ex)
					{
						log.Warning("chnange document teplate", ex);
					}
					return;
				}

				// The template, the title and the template id change together, so Title and
				// HasChanges see the new template.
				DocumentTemplate = data.SelectedValue;
				Document.Title = data.SelectedValue.Name;
				Document.CustomTemplateId = data.SelectedValue.Id;
			});
		}

		public GoToModalScreenActionResult ChangeContractor()
		{
			AutocompleteViewModelInputData<ContractorAutocompleteItem> autocompleteInputData =
				new AutocompleteViewModelInputData<ContractorAutocompleteItem>
				{
					CurrentValue = new ContractorAutocompleteItem
					               {
						               ContractorId = null,
						               ContractorName = ""
					               },
					Title = "Контрагент",
					Source = contractorAutocompleteSource,
					Placeholder = "Название или ИНН",
					OnlySelect = true
				};

			return this.GoToAutocomplete(autocompleteInputData, OnContractorSelected);
		}

		private void OnContractorSelected(AutocompleteResult<ContractorAutocompleteItem> data)
		{
			if(data == null)
			{
				return;
			}

			if(!data.NeedSave)
			{
				return;
			}

			if(data.SelectedValue?.ContractorId != null)
			{
				// A new contractor gets its open account, with the default first and then the
				// earliest created; clearing the contractor clears the account.
				Document.ContractorId = data.SelectedValue.ContractorId;
				var currentAccounts = organizationScope.Select<ContractorBankAccount>()
				                                       .Where(x =>
					                                              x.ContractorId == Document.ContractorId.Value
					                                              && !x.Closed)
				                                       .ToArray();

				if(currentAccounts.Any())
				{
					Document.ContractorBankAccountId = currentAccounts
					                                   .OrderByDescending(x => x.IsDefault)
					                                   .ThenBy(x => x.Created)
					                                   .First()
					                                   .Id;
				}
				else
				{
					Document.ContractorBankAccountId = null;
				}
			}
			else
			{
				Document.ContractorId = null;
				Document.ContractorBankAccountId = null;
			}

			//Если повздыхаем из за изменения контрагента, и выбрали прежнего, то сбрасываем флаг
			//Раз есть напоминание на документе, и был контрагент
			if(HaveReminder && oldContractorId != null)
			{
				//Если контрагента убрали или сменили
				if(CurrentContractor == null || oldContractorId != CurrentContractor.Id)
				{
					// The old name is cut to 60 characters plus an ellipsis before it goes into
					// the reminder warning.
					var oldContractorName = OldContractor.GetShortName();
					if(oldContractorName.Length > 60)
					{
						oldContractorName = oldContractorName.Substring(0, 60) + "...";
					}

					ContractorWarningText =
						"Вы собирались напомнить «" + oldContractorName + "» об\u00A0оплате этого счёта. После изменения клиента напоминание удалится. Вы сможете настроить новое в\u00A0веб-версии Эльбы.";
				}
				else
				{
					//Если контрагента выбрали прежнего, то предупреждение не нужно
					ContractorWarningText = null;
				}
			}
			else
			{
				// Without a reminder, any earlier contractor warning, including a recognition one,
				// is cleared by a new choice.
				ContractorWarningText = null;
			}

			// The selector, the requisites error and any shown validation are refreshed for the
			// new contractor.
			ShowContractorBankAccounts = !IsIncoming && Document.ContractorBankAccountId.IsNeedShowContractorBankAccountSelector(Document.ContractorId, organizationScope);

			SimpleDocumentContractorRequisitesSuccess();

			validation.RevalidateIfValidated();
		}

		public class EditDocumentResultData
		{
			public bool NeedToDelete { get; set; }
		}

		private void UpdateItemsView()
		{
			// Rebuilds the displayed rows from non-deleted items, attaching any recognition
			// warnings and the RNPT column flag, sorted by Position.
			DocumentItems = Items.Where(x => !x.Deleted)
				.Select(x =>
				{
					DocumentItemRecognitionInfo.TryGetValue(x.Id, out var recognitionInfo);
					return new DocumentFactureListItem(x, true, WithRnpt && ShowWithRnpt, recognitionInfo);
				})
				.OrderBy(x => x.Position).ToArray();
		}

		private void SetOldDocumentItems()
		{
			// we have to copy items because on init, android doesn't make copy of them, which leads to wrong HaveChange calculation
			if (oldItems.IsEmpty())
				oldItems = Items.ToArray();
		}

		//Методы ниже не должны вызывать WriteError, только показывать предуреждения, так как модель не закрыта
		//и мы можем еще все починить
		public IActionResult NumberLostFocus()
		{
			//Триммим руками, так как не можем делать расчеты после триммирования данных в кеше
			if(Document.Number.IsFilled())
			{
				// Trims by hand, and only a filled number, so an empty number stays as it is.
				Document.Number = Document.Number.TrimSafe();
			}

			// For UPDs the uniqueness check is shown only as a warning, because Define skips that
			// rule for this type.
			if(Document.Type == MobileDocumentType.InvoiceForPayment)
			{
				var validator = new UniqueNumberValidator(organizationScope, Document);
				var validation = validator.Validate(Document.Number);
				if(validation.IsError)
				{
					NumberWarningText = validation.Descriptions.First();
				}
			}

			return new NoActionResult();
		}

		public IActionResult CommentLostFocus()
		{
			//Триммим руками, так как не можем делать расчеты после триммирования данных в кеше
			if(Document.Comment.IsFilled())
			{
				// Goes through the Comment setter, so a changed trimmed value also sets
				// CommentChanged and clears the comment warning.
				Comment = Document.Comment.TrimSafe();
			}

			return new NoActionResult();
		}

		public Task<IActionResult> ChangeContractorBankAccount()
		{
			ComboboxViewModelInputData<ContractorBankAccount> cbxModel = new ComboboxViewModelInputData<ContractorBankAccount>();

			cbxModel.Title = "Расчётный счёт контрагента";
			cbxModel.Items = ComboboxDataWrapHelpers.WrapToComboboxDataWrapDictionary(
				organizationScope.Select<ContractorBankAccount>()
				                 .Where(x => !x.Closed && x.ContractorId == Document.ContractorId)
				                 .OrderByDescending(x => x.IsDefault)
				                 .ThenBy(x => x.Created)
				                 .ToArray(), ContractorBankAccount, (x, y) => x.Id == y.Id);

			var input = cbxModel;

			// A confirmed choice writes only the account id; the getter reloads the entity on the
			// next read.
			return comboboxHelper.GoToCombobox(input, (data) => { if(data.NeedSave) { ContractorBankAccount = data.SelectedValue; } });
		}

		public Task<IActionResult> ChangeConsigneeBankAccount()
		{
			ComboboxViewModelInputData<ContractorBankAccount> cbxModel = new ComboboxViewModelInputData<ContractorBankAccount>();
			cbxModel.Title = "Выбор счёта";
			cbxModel.Items = ComboboxDataWrapHelpers.WrapToComboboxDataWrapDictionary(
				organizationScope.Select<ContractorBankAccount>()
				                 .Where(x => !x.Closed && x.ContractorId == Document.ConsigneeId)
				                 .OrderByDescending(x => x.IsDefault)
				                 .ThenBy(x => x.Created)
				                 .ToArray(), ConsigneeBankAccount, (x, y) => x.Id == y.Id);

			var input = cbxModel;

			return comboboxHelper.GoToCombobox(input, (data) => { if(data.NeedSave) { ConsigneeBankAccount = data.SelectedValue; } });
		}

		public ContractorBankAccount[] GetCurrentConsigneeBankAccounts()
		{
			return organizationScope.Select<ContractorBankAccount>()
			                        .Where(x => !x.Closed && x.ContractorId == Document.ConsigneeId)
			                        .OrderByDescending(x => x.IsDefault)
			                        .ThenBy(x => x.Created)
			                        .ToArray();
		}

		public void SaveCustomPlaceholders(MobileCustomPlaceholder[] placeholders)
		{
			// Only names among the current template's placeholders are kept; a null or empty array
			// leaves the stored values as they are.
			if(placeholders != null && placeholders.Any())
			{
				//Это старый функционал на всякий случай
				Document.CustomPlaceholders =
					placeholders.Where(x => CustomPlaceholders.Contains(x.Name)).ToArray();
			}
		}

		public IActionResult OpenAttachedImagePreview(Guid imageId)
		{
			return GoToModalFullScreen<DocumentAttachedImagesPreviewViewModel, DocumentAttachedImagesPreviewViewModel.InputData>(
				new DocumentAttachedImagesPreviewViewModel.InputData
				{
					StartImageId = imageId, Streams = AttachedImages,
				},
				dataObject =>
				{
					if(dataObject is HashSet<Guid> deleteIds)
					{
						foreach (var id in deleteIds)
						{
							// A removed upload from this session has its stream disposed and is
							// dropped from the list; a removed server image is remembered by id
							// and filtered out of AttachedImages.
							var stream = currentLoadedImages.FirstOrDefault(x => x.ServerFileId == id);
							if (stream != null)
							{
								using (stream.Stream)
								{

									currentLoadedImages.Remove(stream);
								}

							}
							else
							{
								deletedFilesIds.Add(id);
							}
						}
					}
				});
		}

		public async Task<IActionResult> AttachImage()
		{
			return await dialogs.NewImagesMultiselect().WithCamera(true).WithAction(DoSend).ShowAsync();
		}

		private async Task<IActionResult> DoSend(FileAttachResult[] files)
		{
			// Failed or empty files are reported before oversize ones, and nothing is uploaded if
			// either is present.
			var someErrors = files.Any(x => x.IsFailed || x.IsEmpty);
			var someTooLarge = files.Any(x => x.IsLarge);
			var attachedValidFiles = files.Where(x => x.IsSuccess).ToArray();

			var messages = files.Where(x => x.AttachStatus != FileAttachResult.Status.Success && x.ErrorMessage.IsFilled()).Select(x => x.ErrorMessage).ToArray();
			var errorMessage = messages.Any() ? string.Join("\n", messages) : "Попробуйте снова";
			if(someErrors)
			{
				return new AlertActionResult(new AlertData("Не получается прикрепить файл", errorMessage));
			}

			if(someTooLarge)
			{
				return new AlertActionResult(new AlertData("Не получается прикрепить файл больше 100 Мб", "Загрузите файл меньшего размера"));
			}
			foreach(var file in attachedValidFiles)
			{
				// Files are uploaded one at a time; an upload that returns no id stops the loop,
				// and files already uploaded stay attached.
				var imageIds = await documentsImagesApi.LoadImages(new[] { file });
				if (imageIds.IsEmpty())
					return new AlertActionResult(new AlertData("Ошибка", "Сервер не смог обработать это изображение, попробуйте загрузить другое"));

				var imageGuid = imageIds.First();
				
				var imageResult = new ServerFileStream
				{
					Stream = file.FileName?.FileNameIsImage() ?? true
						? file.Stream
						: (await previewCacheManager.GetFileResult(imageGuid, CancellationToken.None))?.Stream,
					ServerFileId = imageGuid
				};
				
				lock (currentLoadedImages)
				{
					currentLoadedImages.Add(imageResult);
				}
			}
			return NoActionResult.Instance;
		}

		public IActionResult ChangeDeadline()
		{
			var dateDocument = Document.Date;
			// New documents pass no deadline date, so the editor starts from the day count alone.
			var dateDeadline = IsNewDocument ? null : Document.Deadline;
			return GoToModal<EditDocumentDeadlineViewModel, EditDocumentDeadlineViewModel.InitData>(new EditDocumentDeadlineViewModel.InitData(dateDocument, dateDeadline, DeadlineDays),
				data =>
				{ 
					if (data == null)
					{
						return;
					}
					// A null result means the editor was cancelled; otherwise the day count is set
					// and the comment regenerated.
					var days = (decimal)data;
					DeadlineDays = days;
					UpdateDeadlineComment();
				});
		}

		public async Task<IActionResult> DeleteDocument()
		{
			return await dialogs.NewAlert().SetMessage("Вы хотите удалить черновик документа?").SetMainButton(new ButtonForAlert("Удалить", () =>
			{
				// The screen only closes here; the caller reads NeedToDelete from Output.
				NeedToDelete = true;
				return new CloseScreenActionResult();
			}), true).ShowAsync();
		}
	
		private void UpdateDeadlineComment()
		{
			if(Document.Type != MobileDocumentType.Bill)
			{
				return;
			}

			// Cases in order: non-bills are never touched. A comment the user never wrote is
			// cleared while the deadline is off. A user-written non-empty comment, or no day
			// count, is left alone. Otherwise the generated deadline text is written and counted
			// as not user-written.
			if(!CommentChanged && !DeadlineOn)
			{
				Document.Comment = "";
				return;
			}

			if(CommentChanged && Document.Comment.IsFilled() || DeadlineDays == null)
			{
				return;
			}

			Document.Comment = GetDateComment(DeadlineMode.Notforce);
			CommentChanged = false;
		}

		private string GetDateComment(DeadlineMode mode = DeadlineMode.Notforce)
		{
			return GetDeadlineCommeFormat(GetDeadlineText(mode));
		}
		private string GetCurrentDocumentDeadlineDateComment(DeadlineMode mode)
		{
			return GetDeadlineCommeFormat(deadlineService.GetDeadlineText(Document.Deadline, (mode)));
		}
		private string GetDeadlineCommeFormat(string date)
		{
			return "Срок оплаты " + date;
		}

		private ValidationResult ValidateDaysCounter()
		{
			// Days are not validated for non-bills, when the deadline is off, or for a bill
			// already marked as expired.
			if(!ShowDeadline || !DeadlineOn || Document.WasMarkedAsExpired)
			{
				return ValidationResult.Success();
			}
			return deadlineValidator.Validate(DeadlineDays);
		}

		public IActionResult ShowAlertAboutUnsavedChanges()
		{
			// With unsaved changes the user is asked to save or discard; without changes the
			// screen closes at once.
			if(HasChanges() == true)
			{
				dialogs
					.NewAlert()
					.SetData("Изменения не сохранены", "Сохраните изменения, прежде чем закрыть документ")
					.SetMainButton(new ButtonForAlert(
										"Сохранить",
										() =>
										{
											try
											{
												var saveequest = Save();

												// Save returns NoActionResult when it cancels or
												// shows a payment alert, and the screen stays open
												// then. On success the payment checks run again
												// before closing.
												if (saveequest?.GetType() != typeof(NoActionResult))
												{
														if (!CheckDocSumAndConnectedPayments() && !isContractorChangedAndHasConnectedPayment)
														screenNavigator.Close();
												}
											}
											catch (ValidationException)
											{
											}
											catch (Exception e)
											{
												exceptionsHandler.Handle(e);
											}
										}), false)
					.SetHideButton(new ButtonForAlert("Не сохранять", () => { screenNavigator.Close(); }), true)
					.Show();
			}
			else
			{
				return Close();
			}

			return new NoActionResult();
		}

		public bool HasChanges()
		{
			var result = false;

			// Scalar fields are compared first: contractor, date, number, template, comment,
			// deadline and both NDS flags; any difference returns true.
			if(oldContractorId == Document.ContractorId)
			{
				if(oldDate == Document.Date)
				{
					if(oldNumber == Document.Number)
					{
						if(oldDocumentTemplate == Document.CustomTemplateId)
						{
							if(oldComment == StringHelpers.EmptyIfNull(Document.Comment))
							{
								if (oldStatusDeadline == DeadlineOn && oldDeadlineDays == DeadlineDays)
								{
									if (oldStatusPriceWithNds == Document.IsPriceWithNds)
									{
										if (oldStatusBillWithNds == IsDocumentWithNds)
										{
											result = false;
										}
										else
										{
											result = true;
										}
									}
									else
									{
										result = true;
									}
								}
								else
								{
									result = true;
								}
							}
							else
							{
								result = true;
							}
						}
						else
						{
							result = true;
						}
					}
					else
					{
						result = true;
					}
				}
				else
				{
					result = true;
				}
			}
			else
			{
				result = true;
			}

			if(result)
			{
				return result;
			}

			//Сравниваем товары
			// а также добавление-удаление товаров
			if((oldItems.Any(x => x.Deleted)
			   || Items.Where(x => !x.Deleted).Except(oldItems.Where(x => !x.Deleted)).Any())
					&& !Items[0].IsEmpty())
			{
				// Items count as changed when any snapshot item was deleted, or a live item is
				// missing from the snapshot under DocumentItem's equality, unless the first item
				// is empty.
				return true;
			}

			//Сравниваем позиции товаров, отдельный цикл так как при не равных товаров, все товары сохраняют из за перестановки позиций
			foreach(var item in Items.Where(x => !x.Deleted && !x.IsEmpty()))
			{
				// A live item whose index in Items differs from its Position also counts as a
				// change.
				if(Items.IndexOf(item) != item.Position)
				{
					return true;
				}
			}

			//Сравниваем прикрепленные картинки
			if(oldImages.Except(AttachedImages.Select(x => x.ServerFileId)).Any()
			   || AttachedImages.Select(x => x.ServerFileId).Except(oldImages).Any())
			{
				// The images compare as sets in both directions, so any addition or removal counts
				// as a change.
				return true;
			}

			return false;
		}

		public string DeadlineInformationText => 
			"Если оплаты нет до конца срока, статус счета меняется на «Истёк срок оплаты». " +
			"<a href=#>Подробнее в статье</a>";

		public IActionResult GoToDeadlineInformationInWeb()
		{
			return new GoToUrlActionResult("https://support.example/enquiry/1314", true);
		}
	}
}
