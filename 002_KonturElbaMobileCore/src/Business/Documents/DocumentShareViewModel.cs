/*
 * View model for the share screen, which serves either a set of documents or a set of
 * reconciliation acts. Init must run first. It loads the entities by id and sets the visible
 * stamp, signature and QR-code options, the title, one subject per item and a contractor email.
 * UpdateWithQrCodeBlock works out whether the QR option can be enabled and which hint to show,
 * then calls ReloadView. The send methods pass the ids, subjects, email and option flags to
 * ShareDocumentService, or open an email screen.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.Reconciliation;
using Kontur.Elba.Mobile.Core.Business.Requisites;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.DomainModel.ReconciliationAct;
using Kontur.Elba.Mobile.Core.DomainModel.BankAccounts;
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.ApplicationState;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    public class DocumentShareViewModel : ElbaViewModel, IInitableModel<DocumentShareViewModel.InitData>
    {
        private readonly OrganizationRepository organizationRepository;
        private readonly IOrganizationScope organizationScope;
        private readonly ShareDocumentService shareDocumentService;
        private string[] subjects;
        private string email;

        public Document[] Documents { get; private set; }

        public ReconciliationAct[] ReconciliationActs { get; private set; }

        public bool IsReconciliationAct { get; set; }

        /// <summary>
        /// Callback set from outside. UpdateWithQrCodeBlock invokes it after changing the QR state.
        /// </summary>
        public Action ReloadView = null;

        public bool IsSingleItem { get; private set; }

        public override string Title { get; set; }

        public bool ShowWithStampsAndSigns { get; set; }

        public bool WithStampsAndSigns { get; set; }

        public bool WithQrCode { get; set; }

        public bool ShowWithQrCode { get; private set; }

        public string WithStampsAndSignsName { get; private set; }

        public string WithQrCodeName { get; private set; }

        public string WithQrCodeSubtitleText { get; set; }

        public string WithQrCodeSubtitleUrl { get; set; }

        private bool withQrCodeEnabled = false;

        /// <summary>
        /// Disabling this also clears WithQrCode, so a disabled QR option cannot stay selected.
        /// Enabling it leaves WithQrCode unchanged.
        /// </summary>
        public bool WithQrCodeEnabled
        {
            get => withQrCodeEnabled;
            set
            {
                withQrCodeEnabled = value;
                if (!value)
                {
                    WithQrCode = false;
                }
            }
        }

        public DocumentShareViewModel(
            OrganizationRepository organizationRepository,
            IOrganizationScope organizationScope,
            ShareDocumentService shareDocumentService)
        {
            this.organizationRepository = organizationRepository;
            this.organizationScope = organizationScope;
            this.shareDocumentService = shareDocumentService;
        }

        /// <summary>
        /// data.Ids are read as acts or as documents depending on the flag, and the other array is
        /// left empty.
        /// </summary>
        public void Init(InitData data)
        {
            IsReconciliationAct = data.ReconciliationAct;
            IsSingleItem = data.SingleItem;

            Documents = IsReconciliationAct
                ? Array.Empty<Document>()
                : organizationScope.SelectByIdArray<Document>(data.Ids);

            ReconciliationActs = IsReconciliationAct
                ? organizationScope.SelectByIdArray<ReconciliationAct>(data.Ids)
                : Array.Empty<ReconciliationAct>();

            // Only bills count here. The QR option appears only when at least one bill is being
            // shared.
            var docCount = Documents.Count(x => x.Type == MobileDocumentType.Bill);
            ShowWithQrCode = docCount > 0;
            // True when every document is an Upd. This picks the signature-only label over the
            // stamp-and-signature label. Because All is true for an empty set, it is also true
            // when no documents were loaded.
            var showIndividual = !IsReconciliationAct && Documents.All(x => x.Type == MobileDocumentType.Upd);
            var organization = organizationRepository.Get();

            // The stamp and signature option appears only if the organization has uploaded them.
            // Otherwise ShowWithStampsAndSigns stays false.
            if (organization?.IsStampOrSignsUploaded == true)
            {
                ShowWithStampsAndSigns = true;
                WithStampsAndSignsName = showIndividual
                    ? organization?.IsIp() == true ? "С подписью" : "С подписями"
                    : organization?.IsIp() == true ? "С печатью и подписью" : "С печатью и подписями";
            }

            var documentsCount = IsReconciliationAct ? ReconciliationActs.Length : Documents.Length;

            if (ShowWithQrCode)
            {
                // A single item gets the generic label. Otherwise the plural bill label is used
                // only when more than one bill is present. For example, three documents that
                // include one bill get the singular label.
                WithQrCodeName = IsSingleItem ? "С QR-кодом" : docCount > 1 ? "Счета с QR-кодом" : "Счёт с QR-кодом";
                // The default comes from the organization setting. The call below may still switch
                // it off through WithQrCodeEnabled.
                WithQrCode = organization?.SendBillsWithQrCode == true;

                UpdateWithQrCodeBlock(organization);
            }

            // Several items show a count with the matching plural form, chosen by Plural from
            // three forms. A single item names its document type in instrumental form, or says it
            // is an act.
            Title = !IsSingleItem
                        ? $"{documentsCount} {documentsCount.Plural("документ", "документа", "документов")}"
                        : !IsReconciliationAct
                            ? "Поделиться " + Documents.FirstOrDefault()?.Type.GetInstrumentalTitle()
                            : "Поделиться актом";

            // Subjects line up one-to-one with the loaded arrays, in the same order as GetIds.
            subjects = IsReconciliationAct
                ? ReconciliationActs.Select(GetSubjectFromAct).ToArray()
                : Documents.Select(GetSubjectFromDocument).ToArray();
            // For acts, the contractor comes from the first act. For documents, it comes from the
            // first document that has a contractor.
            var contractorId = IsReconciliationAct
                ? ReconciliationActs.FirstOrDefault()?.ContractorId
                : Documents.FirstOrDefault(x => x.ContractorId != null)?.ContractorId;

            // With no contractor id the email is empty. Otherwise it is the contractor's Emails,
            // with null turned into empty.
            email = !contractorId.HasValue
                ? string.Empty
                : organizationScope.GetByIdOrDefault<Contractor>(contractorId.Value)?.Emails.EmptyIfNull();
        }

        /// <summary>
        /// Does nothing when the QR option is hidden. Loads the organization when the caller did
        /// not pass one.
        /// </summary>
        public void UpdateWithQrCodeBlock(Organization organization = null)
        {
            if (!ShowWithQrCode)
            {
                return;
            }

            if (organization == null)
            {
                organization = organizationRepository.Get();
            }

            // A missing organization is handled as an individual entrepreneur.
            var isIp = organization?.IsIp() ?? true;

            // An individual entrepreneur needs the full name filled in. Otherwise the
            // organization's full name must be filled in.
            var fioFilled = isIp
                ? organization?.FullFioIsFilled() == true
                : organization.OrganizationFullName.IsFilled();
            // At least one open bank account must exist, and every bill being shared must
            // reference a bank account. Documents that are not bills are ignored in this check.
            var hasBankAccounts = organizationScope.GetCount<BankAccount>(x => !x.Closed) > 0;
            var allDocsWithBankAccount = Documents
                .Where(x => x.Type == MobileDocumentType.Bill)
                .All(x => x.BankAccountId.HasValue);

            // All three conditions are needed. When any one fails, WithQrCode is also cleared.
            WithQrCodeEnabled = fioFilled && hasBankAccounts && allDocsWithBankAccount;

            (WithQrCodeSubtitleText, WithQrCodeSubtitleUrl) = WithQrCodeEnabled
                ? ("С QR-кодом клиент не перепутает реквизиты и быстрее оплатит в приложении банка. Если вам заплатят со счёта физлица — выдайте чек, <a href=\"#\">об этом в статье.</a>",
                "https://docs.example/enquiry/1332/online-kkt#whatif")
                : !isIp
                    ? ("Чтобы в счетах был QR-код, проверьте, что <a href=\"#\">заполнено наименование организации и банковский счёт</a> и пересохраните документ.", null)
                    : ("Чтобы в счетах был QR-код, проверьте, что <a href=\"#\">заполнено ФИО и банковский счёт</a> и пересохраните документ.", null);

            // The view is refreshed only when a callback has been set.
            ReloadView?.Invoke();
        }

        /// <summary>
        /// When the subtitle URL fails IsValidUrl, which covers the disabled hints with a null URL,
        /// the link opens the requisites screen. Otherwise the URL itself is opened.
        /// </summary>
        public IActionResult WithQrCodeSubtitleClick()
            => !WithQrCodeSubtitleUrl.IsValidUrl()
                ? GoToFullscreen<RequisitesViewModel>(ScreenHistory.Push)
                : new GoToUrlActionResult(WithQrCodeSubtitleUrl, true, false);

        public async Task<IActionResult> SendDocAsync()
        {
            return await shareDocumentService.SharePdfOrDocx(GetIds(), subjects, email, WithStampsAndSigns, WithQrCode,
                                                             FileExtension.Doc);
        }

        /// <summary>
        /// A link is created only for the first item with its first subject. The stamps flag is not
        /// passed here.
        /// </summary>
        public async Task<IActionResult> SendLinkAsync()
        {
            return await shareDocumentService.CreateDocumentLink(GetFirstId(), subjects?.FirstOrDefault(), email,
                                                                 WithQrCode);
        }

        public async Task<IActionResult> SendPdfAsync()
        {
            return await shareDocumentService.SharePdfOrDocx(GetIds(), subjects, email, WithStampsAndSigns, WithQrCode,
                                                             FileExtension.Pdf);
        }

        /// <summary>
        /// Both email screens get the same init data. The flag picks the screen for acts or for
        /// documents.
        /// </summary>
        public IActionResult SendViaEmail()
        {
            var data = new BaseSendViaEmailViewModel.InitData(WithStampsAndSigns, WithQrCode, GetIds());
            if (IsReconciliationAct)
            {
                return new GoToFullscreenActionResult(typeof(SendReconciliationActViaEmailViewModel),
                    ScreenHistory.Push,
                    data);
            }

            return new GoToFullscreenActionResult(typeof(SendDocumentViaEmailViewModel), ScreenHistory.Push, data);
        }

        /// <summary>
        /// Builds the subject from the document title, its number after №, and its date formatted
        /// dd.MM.yyyy.
        /// </summary>
        private static string GetSubjectFromDocument(Document document)
            => $"{document.GetTitle()} №{document.Number} от {document.Date:dd.MM.yyyy}";

        /// <summary>
        /// The act subject uses the date period that ReconciliationListBuilder derives from the
        /// act.
        /// </summary>
        private static string GetSubjectFromAct(ReconciliationAct act)
        {
            var data = ReconciliationListBuilder.Build(act);
            return $"Акт сверки {data.DatePeriod}";
        }

        private Guid[] GetIds()
            => IsReconciliationAct
                ? ReconciliationActs.Select(x => x.Id).ToArray()
                : Documents.Select(x => x.Id).ToArray();

        private Guid GetFirstId()
            => IsReconciliationAct
                ? ReconciliationActs.FirstOrDefault().Id
                : Documents.FirstOrDefault().Id;

        /// <summary>
        /// The private constructor leaves the two factories as the only way to build this.
        /// SingleItem is true exactly when one entity is passed.
        /// </summary>
        public class InitData
        {
            public Guid[] Ids { get; set; }

            public bool ReconciliationAct { get; set; }

            public bool SingleItem { get; set; }

            private InitData() { }

            public static InitData FromDocuments(params Document[] documents)
                => new InitData
                {
                    Ids = documents.Select(x => x.Id).ToArray(),
                    ReconciliationAct = false,
                    SingleItem = documents.Length == 1
                };

            public static InitData FromReconciliationActs(params ReconciliationAct[] acts)
                => new InitData
                {
                    Ids = acts.Select(x => x.Id).ToArray(),
                    ReconciliationAct = true,
                    SingleItem = acts.Length == 1
                };
        }
    }
}
