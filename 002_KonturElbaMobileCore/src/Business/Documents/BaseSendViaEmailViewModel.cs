/*
 * Base view model for emailing one or more documents. It holds the recipient list, subject, body,
 * signature and attachment options, and validates them. Send then runs the derived class's
 * SendInternal inside a cancellable wait window. Recipients are edited through a full-screen modal
 * whose result replaces or appends entries in RecipientEmails. InitContractor and InitOrganization
 * fill the defaults, and SendDocumentsAsync sends one request per recipient. After sending,
 * SendDocumentsAsync writes the final list back to the contractor.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using Kontur.Elba.Mobile.Core.Api.Documents;
using Kontur.Elba.Mobile.Core.Business.Modals.Autocomplete;
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Mobile.Core.UI.Validators;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    public abstract class BaseSendViaEmailViewModel : ElbaViewModel, IDefineValidation
    {
        /// <summary>
        /// Drives the title and texts, and is never assigned here, so it stays 0 unless a derived
        /// class sets it; 0 reads as a single document in WaitText and DocumentsCountText.
        /// </summary>
        protected int documentsCount;
        /// <summary>
        /// Null when no contractor is known; recipients then start empty and nothing is saved back
        /// after sending.
        /// </summary>
        protected Contractor contractor;

        protected readonly OrganizationScope organizationScope;
        protected readonly IDocumentsApi documentsApi;
        protected readonly ILog log;
        protected readonly IDialogs dialogs;
        protected readonly OrganizationRepository organizationRepository;
        protected readonly MobilePlatform platform;
        protected readonly IServer server;

        private readonly ContractorRepository contractorRepository;

        /// <summary>
        /// Always empty; it only gives the "no recipients" rule in Define a property to attach its
        /// error to.
        /// </summary>
        public readonly string AddRecipientFakeButtonValidationDummy = string.Empty;

        protected BaseSendViaEmailViewModel([NotNull] OrganizationScope organizationScope,
            [NotNull] IDocumentsApi documentsApi,
            [NotNull] ILog log,
            [NotNull] IDialogs dialogs,
            [NotNull] ICurrentPlatformDetector currentPlatformDetector,
            [NotNull] OrganizationRepository organizationRepository,
            [NotNull] IServer server,
            [NotNull] ContractorRepository contractorRepository)
        {
            this.organizationScope = organizationScope;
            this.documentsApi = documentsApi;
            this.log = log;
            this.dialogs = dialogs;
            this.organizationRepository = organizationRepository;
            this.server = server;
            this.contractorRepository = contractorRepository;

            // Read once at construction; Title depends on it.
            platform = currentPlatformDetector.GetPlatform();
        }

        /// <summary>
        /// On Android exactly one document gives a singular title, and any other count gives the
        /// number plus its plural form. Other platforms get a generic title.
        /// </summary>
        public override string Title => platform == MobilePlatform.Android
            ? documentsCount == 1
                ? "Отправка документа"
                : $"Отправка {documentsCount} {StringHelpers.Plural(documentsCount, "документ", "документов", "документов")}"
            : "Отправка";

        protected virtual string WaitText => documentsCount <= 1
            ? "Отправляем документ"
            : "Отправляем документы";

        /// <summary>
        /// Null for 0 or 1 documents; for 3 Plural picks the second form and for 5 the third.
        /// </summary>
        public string DocumentsCountText => documentsCount <= 1
            ? null
            : $"Вы собираетесь отправить {documentsCount} {StringHelpers.Plural(documentsCount, "документ", "документа", "документов")}.";

        /// <summary>
        /// At most one of the two add buttons is visible: the real one when there are recipients,
        /// the fake one when the list is empty, neither while it is null.
        /// </summary>
        public bool AddRecipientButtonVisible => RecipientEmails != null && RecipientEmails.Length >= 1;

        public bool AddRecipientFakeButtonVisible => RecipientEmails != null && RecipientEmails.Length == 0;

        public string[] RecipientEmails { get; set; }

        public string Subject { get; set; }

        public string MessageBody { get; set; }

        public string MessageSignature { get; set; }

        public bool WithStampsAndSigns { get; set; }

        public bool WithQrCode { get; set; }

        public string FromEmail { get; protected set; }

        public bool ShowEmailFromElba { get; protected set; }

        /// <summary>
        /// The modal gets the current email, the whole list and the contractor. A non-empty,
        /// different result replaces every entry equal to the old email in place, so duplicates
        /// change together; an empty or unchanged result leaves the list alone.
        /// </summary>
        public IActionResult EditRecipient(string email) =>
            GoToModalFullScreen<EditRecipientViewModel, EditRecipientViewModel.InitData>(
                new EditRecipientViewModel.InitData(email, RecipientEmails, contractor), changed =>
                {
                    var changedEmail = (string)changed;
                    if (changedEmail.IsFilled() && email != changedEmail)
                    {
                        RecipientEmails = RecipientEmails
                            .Select(x => x == email ? changedEmail : x)
                            .ToArray();
                    }
                });

        /// <summary>
        /// Removes every entry equal to recipient, so duplicates disappear together.
        /// </summary>
        public IActionResult DeleteRecipient(string recipient)
        {
            RecipientEmails = RecipientEmails.Where(p => p != recipient).ToArray();
            return new NoActionResult();
        }

        /// <summary>
        /// Opens the same modal with no current email and appends a non-empty result at the end;
        /// RecipientEmails must already be set, since Append needs a list.
        /// </summary>
        public IActionResult AddRecipient() =>
            GoToModalFullScreen<EditRecipientViewModel, EditRecipientViewModel.InitData>(
                new EditRecipientViewModel.InitData(null, RecipientEmails, contractor), changed =>
                {
                    var changedEmail = (string)changed;
                    if (changedEmail.IsFilled())
                    {
                        RecipientEmails = RecipientEmails.Append(changedEmail).ToArray();
                    }
                });

        /// <summary>
        /// Subject and body must be non-empty. The third rule fails while the recipient list is
        /// empty, keyed on the dummy field.
        /// </summary>
        public void Define(ValidationRules validationRules)
        {
            validationRules.Add(() => Subject,
                new NonEmptyValidator("Необходимо указать тему письма"));
            validationRules.Add(() => MessageBody,
                new NonEmptyValidator("Необходимо указать текст сообщения письма"));
            validationRules.Add(() => AddRecipientFakeButtonValidationDummy, test =>
                AddRecipientFakeButtonVisible
                    ? ValidationResult.Error("Необходимо указать электронную почту")
                    : ValidationResult.Success());
        }

        public async Task<IActionResult> Send()
        {
            // Validation runs before the wait window opens, so invalid input never starts a send.
            AssertValidation();
            // The wait window calls SendInternal with its cancellation token, and its result
            // becomes the action result.
            return await dialogs.NewWaitWindow()
                .SetWaitText(WaitText)
                .SetCancelText("Отменить отправку")
                .SetAction(SendInternal)
                .ShowAsync();
        }

        protected abstract Task<IActionResult> SendInternal(CancellationToken token);

        /// <summary>
        /// Defaults recipients in order: the contractor's saved EmailRecipient, else its EmailList
        /// when exactly one contact has an email, else an empty array. For example, no saved value
        /// and two contacts with emails gives an empty list.
        /// </summary>
        protected void InitContractor([CanBeNull] Guid? contractorId)
        {
            if (contractorId != null)
            {
                // A missing contractor is handled by the null-conditional accesses below.
                contractor = organizationScope.GetByIdOrDefault<Contractor>(contractorId.Value);
            }

            var recipientEmails = EmailHelpers.GetEmails(contractor?.EmailRecipient).ToArray();
            // When contractor or Contacts is null, the ?. chain yields null, which is not equal to
            // 1, so the empty array is chosen.
            RecipientEmails = !recipientEmails.Any()
                                      ? contractor?.Contacts?.Count(p => p.Email.IsFilled()) == 1
                                            ? contractor.EmailList.ToArray()
                                            : Array.Empty<string>()
                                      : recipientEmails;
        }

        /// <summary>
        /// Takes the signature from the organization. The sender is the user's email when the
        /// organization sends from it; otherwise a fixed address is used and ShowEmailFromElba is
        /// set.
        /// </summary>
        protected void InitOrganization()
        {
            var organization = organizationRepository.Get();
            MessageSignature = organization.LetterSignature;

            FromEmail = organization.IsSendMailFromUserEmail ? organization.UserEmail : "noreply@mailer.example";
            ShowEmailFromElba = !organization.IsSendMailFromUserEmail;
        }

        /// <summary>
        /// Sends one request per recipient, one after another. A failing or cancelled request stops
        /// the rest and skips the contractor update below.
        /// </summary>
        protected async Task SendDocumentsAsync(Guid[] documentIds, CancellationToken token)
        {
            // The delay honours the token, so cancelling during it throws before any email is
            // sent.
            await Task.Delay(1500, token);

            foreach (var recipientEmail in RecipientEmails)
            {
                await documentsApi.SendViaEmail(new MobileSendDocumentRequest
                {
                    DocumentIds = documentIds,
                    RecipientEmail = recipientEmail,
                    Subject = Subject,
                    MessageBody = MessageBody,
                    MessageSignature = MessageSignature,
                    WithStampsAndSigns = WithStampsAndSigns,
                    WithQrCode = WithQrCode
                }, token);
            }

            if (contractor != null)
            {
                // Stores the comma-joined list that InitContractor parses next time.
                contractor.EmailRecipient = EmailHelpers.GetEmailsString(',', RecipientEmails);
                contractorRepository.Save(contractor);
            }
        }

        /// <summary>
        /// Options and document ids handed to derived view models; params lets callers pass one or
        /// several ids directly.
        /// </summary>
        public class InitData
        {
            public bool WithStampsAndSigns { get; set; }
            public bool WithQrCode { get; }
            public Guid[] Ids { get; set; }

            public InitData(bool withStampsAndSigns, bool withQrCode, params Guid[] ids)
            {
                WithStampsAndSigns = withStampsAndSigns;
                WithQrCode = withQrCode;
                Ids = ids;
            }
        }
    }
}
