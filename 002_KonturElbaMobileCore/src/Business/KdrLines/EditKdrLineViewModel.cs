using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Kontur.Elba.Xamarin.DataContracts.CrossplatformEnums;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.BankAccounts;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments;
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.KdrLines.PaymentBillRelations;
using Kontur.Elba.Mobile.Core.Business.Modals.Autocomplete;
using Kontur.Elba.Mobile.Core.Business.Modals.Combobox;
using Kontur.Elba.Mobile.Core.Business.Requisites;
using Kontur.Elba.Mobile.Core.Common;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.BankAccounts;
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.DomainModel.PaymentRepository;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Mobile.Core.UI.Validators;

namespace Kontur.Elba.Mobile.Core.Business.KdrLines
{
    /// <summary>
    /// Implements Init to receive the input data, Define to register validation rules and Output to
    /// hand itself back to the caller.
    /// </summary>
    [ViewModelApiRestrictions(RestrictionType.KdrLines)]
    public class EditKdrLineViewModel : ElbaViewModel, IDefineValidation, IModalPage,
        IInitableModel<EditKdrLineViewModelInputData>
    {
        /// <summary>
        /// Shown as an alert by ChangeDate, ChangeBankAccount and ChangeFormOfMoney whenever
        /// IsIntegrated is true, so those three fields cannot be edited on such a line.
        /// </summary>
        public static readonly string IntegratedKdrLineErrorText = "Нельзя изменить платёж, который автоматически загружен из банка";

        private readonly IOrganizationScope organizationScope;
        private readonly PaymentReferencesProvider paymentReferencesProvider;
        private readonly OrganizationRepository organizationRepository;
        private readonly ContractorAutocompleteSource contractorAutocompleteSource;
        private readonly KdrLineRepository kdrLineRepository;
        private readonly KdrLineUpdatedMarker kdrLineUpdatedMarker;
        private readonly PaymentBillRelationRepository paymentBillRelationRepository;
        private readonly IDialogs dialogs;
        private readonly INetworkAvailability networkAvailability;
        private readonly IDateTimeService dateTimeService;
        private readonly ContractorRepository contractorRepository;
        private readonly IScreenNavigator screenNavigator;
        private readonly PaymentNumberGenerator paymentNumberGenerator;
        private readonly KdrLineOperationTypeToDocumentTypeDefaultsProvider kdrLineOperationTypeToDocumentTypeDefaultsProvider;
        private readonly TaxTypeReference taxTypeReference;
        private readonly OfflineAnalytics offlineAnalitics;
        private readonly IGoToComboboxHelper comboboxHelper;
        /// <summary>
        /// Exposed so Copy can ask CanCreateKdrLine before opening a copy.
        /// </summary>
        public KdrLineCreateService kdrLineCreateService { get; }

        /// <summary>
        /// Becomes true near the end of Init; until then Reinit returns at once, because the state
        /// it touches is not ready.
        /// </summary>
        private bool Inited;

        /// <summary>
        /// Loaded in Init and re-read in Reinit. Every tax-regime check (IsUsn, IsPatent,
        /// IsUsnWithPatent, IsUsn15, IsIp) reads this field.
        /// </summary>
        private Organization organization;
        /// <summary>
        /// Lazy cache for LegalForm. It is read from the repository once and never refreshed, not
        /// even by Reinit.
        /// </summary>
        private MobileLegalFormType? legalForm;

        /// <summary>
        /// Set to SelfIncurancePayment when the screen is opened with a self-insurance payment in
        /// the filter data. In that mode InitTypeCodes forces the operation code, and the operation
        /// type, contribution subtype and year selectors are disabled.
        /// </summary>
        private EditKdrLineMode EditingMode;
        /// <summary>
        /// Cache behind CurrentContractor. It is preloaded in Init and re-fetched whenever
        /// KdrLine.ContractorId no longer matches it.
        /// </summary>
        private Contractor currentContractor = null;
        /// <summary>
        /// Taken from the input data. While set, ChangeContractor does nothing.
        /// </summary>
        public bool IsLockedChangeContractor;
        /// <summary>
        /// Cache behind the ContractorBankAccount getter, keyed by KdrLine.ContractorBankAccountId.
        /// </summary>
        private ContractorBankAccount selectedContractorBankAccount;

        /// <summary>
        /// Taken at the end of Init, after any contractor override from the input data. Save
        /// compares against it to detect a contractor change, and the "keep contractor" alert
        /// button restores it together with the account id below.
        /// </summary>
        private Guid? oldContractorId { get; set; }
        private Guid? oldContractorBankAccountId { get; set; }

        /// <summary>
        /// Current relations of this payment, re-read from the scope by RecalcConnectedDocs, so
        /// they reflect edits made on the relation and document screens.
        /// </summary>
        private PaymentBillRelation[] connectedPaymentBillRelations; //Привязанные документы
        /// <summary>
        /// Relations as they stood when Init started. HasChanges compares against them, and the
        /// "don't save" button writes them back.
        /// </summary>
        private PaymentBillRelation[] oldConnectedPaymentBillRelations;

        /// <summary>
        /// Computed in Save: true when the contractor differs from the Init snapshot while
        /// documents are connected. It then routes Save into the contractor-change alert.
        /// </summary>
        private bool isContractorChangedAndHasConnectedBill { get; set; }
        
        /// <summary>
        /// Backing value of FeeSum. Null means an empty field; Save writes it to KdrLine.FeeSum as
        /// 0.
        /// </summary>
        private decimal? realFeeSum;

        /// <summary>
        /// Set when the contribution-year rule fails, so the year picker can re-run all validation
        /// after a choice and clear the stale error.
        /// </summary>
        private bool yearValidated;
        /// <summary>
        /// Filter data from Init, kept so Copy can pass the self-insurance payment on to the copy.
        /// </summary>
        private KdrLineListFilterData inputFilterData;

        /// <summary>
        /// Only stores the injected services. All loading happens in Init, so no member that reads
        /// KdrLine may be used before Init runs.
        /// </summary>
        public EditKdrLineViewModel(
            IOrganizationScope organizationScope,
            PaymentReferencesProvider paymentReferencesProvider,
            OrganizationRepository organizationRepository,
            ContractorAutocompleteSource contractorAutocompleteSource,
            KdrLineRepository kdrLineRepository,
            KdrLineUpdatedMarker kdrLineUpdatedMarker,
            PaymentBillRelationRepository paymentBillRelationRepository,
            IScreenNavigator screenNavigator,
            PaymentNumberGenerator paymentNumberGenerator,
            KdrLineOperationTypeToDocumentTypeDefaultsProvider kdrLineOperationTypeToDocumentTypeDefaultsProvider,
            TaxTypeReference taxTypeReference,
            OfflineAnalytics offlineAnalitics,
            IGoToComboboxHelper comboboxHelper,
            IDialogs dialogs,
            KdrLineCreateService kdrLineCreateService,
            INetworkAvailability networkAvailability,
            IDateTimeService dateTimeService,
            ContractorRepository contractorRepository)
        {
            this.kdrLineCreateService = kdrLineCreateService;
            this.organizationScope = organizationScope;
            this.paymentReferencesProvider = paymentReferencesProvider;
            this.organizationRepository = organizationRepository;
            this.contractorAutocompleteSource = contractorAutocompleteSource;
            this.kdrLineRepository = kdrLineRepository;
            this.kdrLineUpdatedMarker = kdrLineUpdatedMarker;
            this.paymentBillRelationRepository = paymentBillRelationRepository;
            this.dialogs = dialogs;
            this.networkAvailability = networkAvailability;
            this.dateTimeService = dateTimeService;
            this.contractorRepository = contractorRepository;
            this.screenNavigator = screenNavigator;
            this.paymentNumberGenerator = paymentNumberGenerator;
            this.kdrLineOperationTypeToDocumentTypeDefaultsProvider = kdrLineOperationTypeToDocumentTypeDefaultsProvider;
            this.taxTypeReference = taxTypeReference;
            this.offlineAnalitics = offlineAnalitics;
            this.comboboxHelper = comboboxHelper;
        }

        /// <summary>
        /// Looks the current code up in OperationTypesAll, so a code outside the rouble-only list
        /// still resolves. Returns null when the code is not offered for the current form of money,
        /// direction and legal form; SingleOrDefault throws if two entries share the key.
        /// </summary>
        public MobileOperationType GetCurrentOperationType()
        {
            return OperationTypesAll.SingleOrDefault(x => x.Key == KdrLine.OperationTypeCode);
        }

        public bool IsIntegrated => KdrLineHelpers.IsIntegrated(KdrLine);

        /// <summary>
        /// True only when no document is connected yet and the line itself allows relations.
        /// </summary>
        public bool IsCanRelating =>
            !ConnectedDocuments.Any() && KdrLine.CanGetRelations;

        public override string Title => KdrLine.IsCredit ? "Списание" : "Поступление";

        public string DateHint => KdrLine.IsCredit ? "Дата списания" : "Дата поступления";

        public string Subtitle => KdrLineHelpers.IsIntegrated(KdrLine) ? "по " + KdrLine.BankNameDative : "";

        /// <summary>
        /// Rebuilt on every read from the form of money, the direction (the provider gets
        /// !IsCredit) and the legal form. Changing any of these changes which codes
        /// GetCurrentOperationType can find.
        /// </summary>
        public MobileOperationType[] OperationTypesAll => paymentReferencesProvider
            .GetOperationTypesList(
                KdrLine.FormOfMoney,
                !KdrLine.IsCredit, 
                LegalForm)
            .ToArray();

        /// <summary>
        /// The same list narrowed to types with no account-type restriction or ones allowing rouble
        /// accounts. It is the source of the choices in ChangeOperationType and of the default
        /// codes in Init and InitTypeCodes.
        /// </summary>
        public MobileOperationType[] OperationTypesRub => paymentReferencesProvider
            .GetOperationTypesList(
                KdrLine.FormOfMoney,
                !KdrLine.IsCredit,
                LegalForm)
            .Where(x => x.ForBankAccountTypes.IsEmpty() || x.ForBankAccountTypes.Contains(MobileBankAccountType.Rub))
            .ToArray();

        public MobileKdrDocumentType[] DocumentTypes => 
            paymentReferencesProvider.GetDocumentTypesList(KdrLine.FormOfMoney, !KdrLine.IsCredit, LegalForm);

        /// <summary>
        /// Asks the generator for a candidate number first. If the line needs a generated number,
        /// the candidate is used only when the field is blank, so a typed number survives. If it
        /// does not, the number is cleared only when it still equals the candidate. For example, a
        /// number equal to the candidate is blanked after switching to a type that needs none,
        /// while a hand-typed different number stays.
        /// </summary>
        private void RecalcDocumentNumber()
        {
            var genDocNumber = paymentNumberGenerator.Generate(KdrLine);
            if (PaymentNumberGenerator.IsNeedToGenerate(KdrLine))
            {
                if (!KdrLine.DocumentNumber.IsFilled()) KdrLine.DocumentNumber = genDocNumber;
            }
            else if (KdrLine.DocumentNumber.IsFilled() && KdrLine.DocumentNumber == genDocNumber)
                KdrLine.DocumentNumber = "";
        }
        
        /// <summary>
        /// The order of the steps matters. The record and its relation snapshot come first, then
        /// the defaults that depend on its form of money and operation code, then the contractor
        /// and account snapshots, then the tax scheme. Copying is applied last, so the copy keeps
        /// all derived defaults but gets a new identity.
        /// </summary>
        public void Init(EditKdrLineViewModelInputData data)
        {
            inputFilterData = data.FilterData;
            organization = organizationRepository.Get();
            IsNewItem = !data.Id.HasValue;

            // A stored line is fetched by id. A new one gets a fresh Guid, the local date for
            // today and the direction from the input data.
            KdrLine = data.Id.HasValue
                ? organizationScope.GetByIdOrDefault<KdrLine>(data.Id.Value)
                : new KdrLine
                {
                    Id = Guid.NewGuid(),
                    Date = dateTimeService.GetLocalToday(),
                    IsCredit = data.IsCredit
                };

            // A missing id in the local scope ends Init with EntityNotFoundException, and the
            // screen shows its message.
            if (KdrLine == null)
                throw new EntityNotFoundException("Деньги были удалены на сервере");

            IsLockedChangeContractor = data.IsLockField;
            // Taken before any edit, so HasChanges and the "don't save" button have the pre-edit
            // relations.
            oldConnectedPaymentBillRelations = organizationScope.Select<PaymentBillRelation>()
                .Where(x => x.PaymentId == KdrLine.Id)
                .ToArray();

            // Fills a blank document type. A cash line of a natural person gets a fixed code; any
            // other line gets the provider's default for its operation type among DocumentTypes.
            if (KdrLine.KdrDocumentTypeCode.IsNotFilled())
                KdrLine.KdrDocumentTypeCode = KdrLine.FormOfMoney == MobileFormOfMoney.Cash &&
                                              LegalForm == MobileLegalFormType.NaturalPerson
                    ? "не указан"
                    : kdrLineOperationTypeToDocumentTypeDefaultsProvider.GetKdrDocumentTypeCode(KdrLine, DocumentTypes);

            if (IsNewItem)
            {
                // New lines start with empty sum fields rather than zeros.
                realSum = null;
                realTaxSum = null;
                realFeeSum = null;
                
                if (data.FilterData != null)
                {
                    // Filter data from a filtered list pre-sets form of money, contractor and bank
                    // account. The operation code is then reset to the first rouble type and the
                    // document type recomputed, because the provider derives it from the line's
                    // current codes.
                    if (data.FilterData.FormOfMoney.HasValue)
                        KdrLine.FormOfMoney = data.FilterData.FormOfMoney.Value;
                    
                    if (data.FilterData.Contractor != null)
                        KdrLine.ContractorId = data.FilterData.Contractor.Id;

                    if (data.FilterData.BankAccount != null)
                        KdrLine.BankAccountId = data.FilterData.BankAccount.Id;

                    KdrLine.OperationTypeCode = OperationTypesRub.First().Key;
                    
                    KdrLine.KdrDocumentTypeCode = kdrLineOperationTypeToDocumentTypeDefaultsProvider.GetKdrDocumentTypeCode(KdrLine, DocumentTypes);

                    // A self-insurance payment locks the editing mode, takes its year and picks
                    // the operation code by form of money. For a year other than the current one,
                    // the date moves to January 1 of that year, so a past-year payment is dated
                    // inside that year.
                    if (data.FilterData.SelfInsurancePayment != null)
                    {
                        var selfInsurance = data.FilterData.SelfInsurancePayment;
                        EditingMode = EditKdrLineMode.SelfIncurancePayment;
                        KdrLine.ContributionYear = selfInsurance.Year;
                        KdrLine.OperationTypeCode = DetectOperationTypeCodeForSelfIncurancePayment();
                        if (data.FilterData.SelfInsurancePayment.Year != dateTimeService.GetLocalToday().Year)
                            KdrLine.Date = new DateTime(data.FilterData.SelfInsurancePayment.Year, 1, 1);

                        // Only two tax receivers are mapped to contribution subtypes; any other
                        // value throws ArgumentOutOfRangeException and aborts Init.
                        switch (selfInsurance.TaxReceiver)
                        {
                            case MobileTaxReceiver.IndividualBusinessman:
                                KdrLine.ContributionSubtype = MobileContributionPaymentSubtype.Individual;
                                break;
                            case MobileTaxReceiver.PensionFundFromProfit:
                                KdrLine.ContributionSubtype = MobileContributionPaymentSubtype.Ip1percent;
                                break;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                    }
                }
            }
            else
            {
                // A stored zero tax or fee sum becomes null so the field shows empty. The main sum
                // is kept as stored, so a stored 0 stays 0.
                realSum = KdrLine.Sum;
                realTaxSum = KdrLine.TaxSum == 0 ? null : (decimal?)KdrLine.TaxSum;
                realFeeSum = KdrLine.FeeSum == 0 ? null : (decimal?)KdrLine.FeeSum;
                
                // An existing line opened from the self-insurance flow keeps the locked mode but
                // none of the defaults.
                if (data.FilterData?.SelfInsurancePayment != null)
                    EditingMode = EditKdrLineMode.SelfIncurancePayment;
            }
            
            // A contractor id passed explicitly overrides both the stored one and the filter's.
            if (data.ContractorId.HasValue) KdrLine.ContractorId = data.ContractorId.Value;

            // For a copy the relations are read later, after the new Id is assigned, so they
            // belong to the new record.
            if (data.IsCopy == false)
                RecalcConnectedDocs();

            if (KdrLine.ContractorId.HasValue)
                currentContractor = organizationScope.GetByIdOrDefault<Contractor>(KdrLine.ContractorId.Value);

            // Snapshot after all overrides, so a contractor pre-set by the caller does not count
            // as a change in Save.
            oldContractorId = KdrLine.ContractorId;
            oldContractorBankAccountId = KdrLine.ContractorBankAccountId;

            // With no account chosen, the single open default rouble account is used;
            // SingleOrDefault throws if more than one account matches.
            if (BankAccount == null)
                BankAccount = organizationScope.Select<BankAccount>()
                    .SingleOrDefault(x => x.CurrencyCharCode == "RUB" && x.IsDefault && !x.Closed);

            // For a new line of an organisation with both USN and patent, the tax scheme follows
            // the chosen account.
            if (BankAccount != null && IsNewItem && OrganizationHelpers.IsUsnWithPatent(organization))
                KdrLine.TaxScheme = BankAccount.PaymentsTaxScheme;

            // The contractor's account defaults to its open default account, otherwise its oldest
            // open one by Created.
            if (ContractorBankAccount == null)
                if (KdrLine.ContractorId.HasValue)
                    ContractorBankAccount = organizationScope.Select<ContractorBankAccount>()
                        .Where(x => !x.Closed && x.ContractorId == KdrLine.ContractorId.Value)
                        .OrderByDescending(x => x.IsDefault).ThenBy(x => x.Created).FirstOrDefault();

            // These flags are stored, not computed, so they are set here once the account and
            // contractor ids are final.
            HaveBankAccounts = BankAccountHelpers.IsNeedShowBankAccountSelector(KdrLine.BankAccountId, organizationScope, false);
            reloadBankAccountsList();
            UpdateShowContractorBankAccounts();
            // Decided once here from the account at open time. While true, date, bank account,
            // form of money, operation type, contribution subtype and year stay locked.
            FormNonRubCurrency = BankAccount != null && BankAccount.CurrencyCharCode != "RUB";
            Inited = true;
            // Runs after the default bank account is set, because the USN-with-patent branch reads
            // its PaymentsTaxScheme.
            InitUsnTaxSchemeAndSum();

            // The copy gets today's date, no number, a new Id and zeroed remote revision and
            // update stamps. IsNewItem turns true, so SaveData reports a creation and delete/copy
            // are hidden.
            if (data.IsCopy)
            {
                KdrLine.Date = dateTimeService.GetLocalToday();
                KdrLine.DocumentNumber = null;
                KdrLine.Id = Guid.NewGuid();
                KdrLine.RemoteRevision = 0L;
                KdrLine.RemoteUpdated = 0L;
                IsNewItem = true;
                RecalcConnectedDocs();
            }

            // Goes through the Sum setter, so the tax sum is recalculated from the passed amount.
            if (data.Sum > 0)
                Sum = data.Sum;
        }

        /// <summary>
        /// The non-cash code for a non-cash line, the other code for any other form of money.
        /// </summary>
        private string DetectOperationTypeCodeForSelfIncurancePayment()
        {
            return KdrLine.FormOfMoney == MobileFormOfMoney.Noncash ? "б_уплатаСтрахВзносЗаИП" : "к_уплатаСтрахВзносЗаИП";
        }

        /// <summary>
        /// First corrects a scheme the organisation no longer has: USN becomes patent when only
        /// patent is available, patent becomes USN when patent is unavailable, and each switch
        /// clears TaxSum. It then fills the scheme by regime. Example: a USN-only organisation with
        /// a stored Patent line gets Usn and an empty tax sum, and the USN branch leaves it as is.
        /// An existing line with None in an organisation with neither regime gets Usn.
        /// </summary>
        private void InitUsnTaxSchemeAndSum()
        {
            var usnPay = OrganizationHelpers.IsUsn(organization);
            var patentPay = OrganizationHelpers.IsPatent(organization);

            if (KdrLine.TaxScheme == PaymentTaxScheme.Usn &&  !usnPay && patentPay)
            {
                KdrLine.TaxScheme = PaymentTaxScheme.Patent;
                TaxSum = null;
            }

            if (KdrLine.TaxScheme == PaymentTaxScheme.Patent && !patentPay)
            {
                KdrLine.TaxScheme = PaymentTaxScheme.Usn;
                TaxSum = null;
            }

            // With both regimes, a scheme already chosen is kept as is.
            if (OrganizationHelpers.IsUsnWithPatent(organization) && KdrLine.TaxScheme != PaymentTaxScheme.None)
                return;
            
            if (OrganizationHelpers.IsUsnWithPatent(organization))
            {
                if (BankAccount != null)
                    KdrLine.TaxScheme = BankAccount.PaymentsTaxScheme;
                // If the account gives None, only existing lines fall back to USN; new lines keep
                // None and the scheme validation asks the user.
                if (KdrLine.TaxScheme == PaymentTaxScheme.None && IsNewItem == false)
                    KdrLine.TaxScheme = PaymentTaxScheme.Usn;
            }
            else if (OrganizationHelpers.IsUsn(organization) && KdrLine.TaxScheme != PaymentTaxScheme.Usn)
            {
                KdrLine.TaxScheme = PaymentTaxScheme.Usn;
            }
            else if (OrganizationHelpers.IsPatent(organization) && KdrLine.TaxScheme != PaymentTaxScheme.Patent)
            {
                KdrLine.TaxScheme = PaymentTaxScheme.Patent;
            }
            else if (KdrLine.TaxScheme == PaymentTaxScheme.None && IsNewItem == false)
            {
                KdrLine.TaxScheme = PaymentTaxScheme.Usn;
            }
        }

        /// <summary>
        /// Also sets FullConnectedSum, the floor the sum validation checks against. It is called
        /// from Init and whenever the document or relation screens return, since those screens can
        /// change relations.
        /// </summary>
        public void RecalcConnectedDocs()
        {
            //Для сохранения оригинального порядка связей платежа используем это свойство
            connectedPaymentBillRelations = organizationScope.Select<PaymentBillRelation>()
                .Where(x => x.PaymentId == KdrLine.Id).ToArray();
            // Documents are fetched by the bill ids of the relations, then sorted newest first by
            // Date. Ties are broken by the later of their local and remote update stamps.
            var docsIds = connectedPaymentBillRelations.Select(x => x.BillId).ToArray();
            FullConnectedSum = connectedPaymentBillRelations.Sum(x => x.UsedSum);
             ConnectedDocuments = organizationScope.Select<Document>()
                .Where(x => docsIds.Contains(x.Id)).ToArray()
                .Select(ConvertConnectedDocument)
                .OrderByDescending(x => x.Document.Date)
                .ThenByDescending(x => x.Document.LocalUpdated > x.Document.RemoteUpdated
                    ? x.Document.LocalUpdated
                    : x.Document.RemoteUpdated)
                .ToArray();
        }

        /// <summary>
        /// ConnectedSum adds every relation between this document and this payment, so several
        /// partial relations count together. RealSum is the total of the document's items that have
        /// a sum; items without a sum are skipped.
        /// </summary>
        private ConnectedDocument ConvertConnectedDocument(Document doc)
        {
            var relations = organizationScope.Select<PaymentBillRelation>().Where(x => x.BillId == doc.Id && x.PaymentId == KdrLine.Id).ToArray();
            return new ConnectedDocument
            {
                Document = doc,
                ConnectedSum = relations.Sum(x => x.UsedSum),
                RealSum = organizationScope.Select<DocumentItem>()
                    .Where(x => x.DocumentId == doc.Id)
                    .ToArray()
                    .Where(x => x.Sum.HasValue)
                    .Sum(x => x.Sum.Value)
            };
        }

        /// <summary>
        /// Lines on a non-rouble account change nothing, and integrated lines get the alert. The
        /// picker's action writes the chosen date straight into KdrLine.
        /// </summary>
        public async Task<IActionResult> ChangeDate()
        {
            if (FormNonRubCurrency)
                return new NoActionResult();

            if (IsIntegrated)
                return new AlertActionResult(IntegratedKdrLineErrorText);

            return await dialogs.NewDatePicker()
                .SetInitialDate(KdrLine.Date)
                .SetAction(date => { KdrLine.Date = date; })
                .ShowAsync();
        }

        /// <summary>
        /// The picker opens with an empty current value and allows only selection from the source.
        /// A cancel (NeedSave false) leaves everything unchanged.
        /// </summary>
        public IActionResult ChangeContractor()
        {
            if (IsLockedChangeContractor)
                return new NoActionResult();
            
            return this.GoToAutocomplete(
                new AutocompleteViewModelInputData<ContractorAutocompleteItem>
                {
                    Title = "Контрагент",
                    Placeholder = "Название или ИНН",
                    CurrentValue = new ContractorAutocompleteItem {ContractorId = null, ContractorName = ""},
                    Source = contractorAutocompleteSource,
                    OnlySelect = true
                },
                data =>
                {
                    if (!data.NeedSave)
                        return;

                    // Picking a contractor also picks its default open account, else its oldest
                    // one, else none. Clearing the choice clears both ids.
                    if (data.SelectedValue?.ContractorId != null)
                    {
                        KdrLine.ContractorId = data.SelectedValue.ContractorId;

                        var bankAccounts = organizationScope.Select<ContractorBankAccount>()
                            .Where(x => x.ContractorId == KdrLine.ContractorId.Value && !x.Closed)
                            .ToArray();
                        if (bankAccounts.Any())
                        {
                            var defaultBankAccount = bankAccounts
                                .OrderByDescending(x => x.IsDefault)
                                .ThenBy(x => x.Created).First();
                            KdrLine.ContractorBankAccountId = defaultBankAccount.Id;
                        }
                        else
                        {
                            KdrLine.ContractorBankAccountId = null;
                        }
                    }
                    else
                    {
                        KdrLine.ContractorId = null;
                        KdrLine.ContractorBankAccountId = null;
                    }
                    // Re-run here because NeedShowContractorBankAccounts is a stored flag that
                    // depends on both ids.
                    UpdateShowContractorBankAccounts();
                }
            );
        }

        /// <summary>
        /// Also called from Init and ChangeOperationType. Any other code that changes the
        /// contractor ids must call it too, or the account selector's visibility goes stale.
        /// </summary>
        private void UpdateShowContractorBankAccounts()
        {
            NeedShowContractorBankAccounts =
                BankAccountHelpers.IsNeedShowContractorBankAccountSelector(KdrLine.ContractorBankAccountId, KdrLine.ContractorId, organizationScope);
        }

        /// <summary>
        /// The current account is matched in the list by contractor id and account number, not by
        /// reference. A cancelled picker leaves the account unchanged.
        /// </summary>
        public async Task<IActionResult> ChangeContractorBankAccount()
        {
            var inputData = new ComboboxViewModelInputData<ContractorBankAccount>
            {
                Title = "Расчётный счёт контрагента",
                Items = GetCurrentContractorBankAccounts().WrapToComboboxDataWrapDictionary(ContractorBankAccount,
                    (x, y) => x.ContractorId == y.ContractorId && x.AccountNumber == y.AccountNumber)
            };
            return await comboboxHelper.GoToCombobox(inputData, data =>
            {
                if (data.NeedSave)
                {
                    ContractorBankAccount = data.SelectedValue;
                }
            });
        }

        /// <summary>
        /// Open accounts of the line's contractor, with default ones first, then by creation time.
        /// </summary>
        public ContractorBankAccount[] GetCurrentContractorBankAccounts()
        {
            return organizationScope.Select<ContractorBankAccount>()
                .Where(x => !x.Closed && x.ContractorId == KdrLine.ContractorId)
                .OrderByDescending(x => x.IsDefault)
                .ThenBy(x => x.Created)
                .ToArray();
        }
        
        /// <summary>
        /// Same locks as ChangeDate. Accounts are matched by number, BIK, bank name and
        /// correspondent account.
        /// </summary>
        public async Task<IActionResult> ChangeBankAccount()
        {
            if (FormNonRubCurrency) return new NoActionResult();

            if (IsIntegrated)
                return new AlertActionResult(IntegratedKdrLineErrorText);

            var inputData = new ComboboxViewModelInputData<BankAccount>
            {
                Title = "Мой расчётный счёт",
                Items = BankAccounts.WrapToComboboxDataWrapDictionary(BankAccount,
                    (x, y) =>
                        x.AccountNumber == y.AccountNumber &&
                        x.Bik == y.Bik &&
                        x.BankName == y.BankName &&
                        x.CorrAccount == y.CorrAccount)
            };
            var result = await comboboxHelper.GoToCombobox(inputData, data =>
            {
                if (data.NeedSave)
                {
                    BankAccount = data.SelectedValue;
                    // After a pick the tax scheme is reset. Under USN with patent it takes the
                    // account's scheme when that is not None; a patent organisation gets Patent;
                    // every other case gets Usn.
                    if (OrganizationHelpers.IsUsnWithPatent(organization) && BankAccount != null && BankAccount.PaymentsTaxScheme != PaymentTaxScheme.None)
                        KdrLine.TaxScheme = BankAccount.PaymentsTaxScheme;
                    else if (OrganizationHelpers.IsPatent(organization))
                        KdrLine.TaxScheme = PaymentTaxScheme.Patent;
                    else
                        KdrLine.TaxScheme = PaymentTaxScheme.Usn;
                    reloadBankAccountsList();
                }
            });

            return result;
        }

        /// <summary>
        /// Each rule's lambda reads the view model's state when validation runs. The first rule's
        /// message is built once here from the line's direction.
        /// </summary>
        public void Define(ValidationRules validationRules)
        {
            validationRules.Add(() => Sum,
                new NonZeroValidator("Укажите сумму " + KdrLine.GetCreditNameGenetive().ToLowerInvariant()));
            validationRules.Add(() => KdrLine.BankAccountId, bankAccountId =>
                KdrLine.FormOfMoney == MobileFormOfMoney.Noncash && !bankAccountId.HasValue
                    ? ValidationResult.Error("Укажите расчётный счёт")
                    : ValidationResult.Success());
            // Cap on the entered sum: 9999999999999 passes, one more fails.
            validationRules.Add(() => Sum, sum =>
                sum > 9999999999999L ? ValidationResult.Error("Слишком большая сумма") : ValidationResult.Success());
            // The sum may not drop below what is already allocated to documents. Example:
            // relations using 1500 with a sum of 1000 give the error; 1500 passes.
            validationRules.Add(() => Sum,
                sum => sum < FullConnectedSum
                    ? ValidationResult.Error(KdrLine.IsCredit
                        ? "Сумма списания меньше суммы связанных документов"
                        : "Сумма поступления меньше суммы связанных документов")
                    : ValidationResult.Success());

            // This rule reads Sum with the same cap and fires only while ShowTaxSum is true.
            validationRules.Add(() => Sum,
                sum => sum > 9999999999999L && ShowTaxSum
                    ? ValidationResult.Error("Слишком большая сумма налога")
                    : ValidationResult.Success());

            // An unset subtype shows the caption GetCaption gives for null, so that caption counts
            // as "not chosen" while the selector is visible.
            validationRules.Add(() => ContributionSubtypeName,
                value => ShowContributionSubtypeSelector &&
                         value == ContributionSubtypesHelper.GetCaption(null)
                    ? ValidationResult.Error("Укажите тип взносов")
                    : ValidationResult.Success());

            validationRules.Add(() => KdrLine.TaxScheme,
              scheme => scheme == PaymentTaxScheme.None && ShowTaxSchemeSelector
                    ? ValidationResult.Error("Укажите, в каком налоге нужно учесть поступление")
                    : ValidationResult.Success());

            // On failure it also sets yearValidated, so the year picker revalidates after a
            // choice. The message wording depends on whether one of the two tax-payment codes is
            // selected.
            validationRules.Add(() => ContributionYearTitle, _ =>
            {
                if (!KdrLine.ContributionYear.HasValue && ShowContributionYearSelector)
                {
                    yearValidated = true;
                    return ValidationResult.Error(
                            $"Укажите, за какой год заплатили {(OperationTypeCode == "б_уплатаНалогов" || OperationTypeCode == "к_уплатаНалогов" ? "налог" : "взнос")}");
                }

                return ValidationResult.Success();
            });

            validationRules.Add(() => TaxTypeName, _ =>
            {
                if (ShowTaxTypeSelector)
                    if (!KdrLine.TaxType.HasValue)
                        return ValidationResult.Error("Укажите тип налога");

                return ValidationResult.Success();
            });
        }

        /// <summary>
        /// True only when the network is unavailable and the shared NetworkStateAvailability
        /// instance reports false from NetFirstTimeUnavailable. Save then records the alert and
        /// closes with the no-network alert.
        /// </summary>
        private bool NeedToShowNoNetworkAlert()
        {
            var available = networkAvailability.IsAvailable();
            var isNotConnectedToDbView = NetworkStateAvailability.Instance.NetFirstTimeUnavailable();
            return !available && !isNotConnectedToDbView;
        }

        /// <summary>
        /// The order matters. Validation and trimming come first. Then hidden fields are cleared,
        /// the backing sums and cached accounts are written into KdrLine, and the relations are
        /// handled last, because the contractor check needs the final contractor id.
        /// </summary>
        public IActionResult Save()
        {
            // AssertValidation runs the rules defined in Define; ShowAlertAboutUnsavedChanges
            // catches ValidationException from this call.
            validation.AssertValidation();
            NumberLostFocus();
            CommentLostFocus();
            
            var notOnlyOnce = NeedToShowNoNetworkAlert();
            if (notOnlyOnce)
            {
                NetworkStateAvailability.Instance.AllertAppeared();
            }

            // When the operation counts in tax and the organisation is neither on patent nor on
            // USN, the tax sum is simply the entered sum.
            if (!GetCurrentOperationType().DontUseInTax && !OrganizationHelpers.IsPatent(organization) && !OrganizationHelpers.IsUsn(organization))
            {
                realTaxSum = realSum;
            }

            // Operations with the OtherPerson contractor type keep no contractor link and an empty
            // other-contractor name.
            if (GetCurrentOperationType().ContractorType == MobileContractorType.OtherPerson)
            {
                KdrLine.ContractorId = null;
                KdrLine.ContractorBankAccountId = null;
                KdrLine.OtherTypeContractorName = "";
            }

            if (!ShowContractor)
            {
                KdrLine.ContractorId = null;
                KdrLine.ContractorBankAccountId = null;
                ContractorBankAccount = null;
            }
            
            // This getter also clears the year itself whenever it returns false, so the explicit
            // reset covers the same case.
            if (!ShowContributionYearSelector)
            {
                KdrLine.ContributionYear = null;
            }

            // Captured before KdrLine's ids are rewritten, because both getters read those ids.
            var originalBankAccount = BankAccount;
            var originalContractorBankAccount = ContractorBankAccount;

            // Empty fields are stored as 0, matching how Init turns stored zeros back into empty
            // tax and fee fields.
            KdrLine.Sum = realSum ?? 0;
            KdrLine.TaxSum = realTaxSum ?? 0;
            KdrLine.FeeSum = realFeeSum ?? 0;
            KdrLine.BankAccountId = originalBankAccount?.Id;
            KdrLine.ContractorBankAccountId = originalContractorBankAccount?.Id;
            // Single throws if the code is not in OperationTypesAll for the line's current form of
            // money, direction and legal form.
            KdrLine.OperationTypeDescription = OperationTypesAll.Single(x => x.Key == KdrLine.OperationTypeCode).Caption;

            // Lines that are not non-cash keep no accounts and are always stored in roubles.
            // Non-cash lines take the account's currency, or roubles when no account is set.
            if (KdrLine.FormOfMoney != MobileFormOfMoney.Noncash)
            {
                KdrLine.BankAccountId = null;
                KdrLine.CurrencyCharCode = "RUB";
                KdrLine.ContractorBankAccountId = null;
            }
            else
            {
                if (originalBankAccount != null) KdrLine.CurrencyCharCode = originalBankAccount.CurrencyCharCode;
                else KdrLine.CurrencyCharCode = "RUB";
            }

            if (!ShowTaxTypeSelector)
                KdrLine.TaxType = null;

            if (!ShowContributionSubtypeSelector)
                KdrLine.ContributionSubtype = null;

            if (!ShowTaxSum)
                KdrLine.TaxSum = 0;

            // Credit lines are always stored with the USN scheme, whatever the selector showed.
            if (KdrLine.IsCredit)
                KdrLine.TaxScheme = PaymentTaxScheme.Usn;

            isContractorChangedAndHasConnectedBill =
                oldContractorId != KdrLine.ContractorId && ConnectedDocuments.Any();

            KdrLine.Updated = dateTimeService.GetLocalNow();

            // Relations are dropped when documents are connected but the operation hides the
            // contractor, or when the operation hides the documents section. Otherwise a
            // contractor change with connected documents stops here: the alert's buttons save and
            // close on their own.
            if ((ConnectedDocuments.Any() && !ShowContractor) || !ShowConnectedDocuments)
                paymentBillRelationRepository.Delete(connectedPaymentBillRelations);
            else if (isContractorChangedAndHasConnectedBill)
            {
                ShowAlertAboutChangeContractor();
                // NoActionResult also tells ShowAlertAboutUnsavedChanges that nothing was saved,
                // so that path keeps the screen open.
                return new NoActionResult();
            }


            SaveData();

            if (notOnlyOnce)
            {
                return new CloseScreenAndShowAlertResult(AlertData.NoNetwork);
            }
            return new CloseScreenActionResult();
        }

        /// <summary>
        /// Offers two ways out. One restores the contractor and its account from the Init snapshot
        /// and saves with the relations kept. The other deletes the current relations and saves
        /// with the new contractor. Both close the screen themselves.
        /// </summary>
        private void ShowAlertAboutChangeContractor()
        {
            dialogs.NewAlert()
                .SetMessage(
                    $"Вы сменили контрагента, но с этим {(KdrLine.IsCredit ? "списанием" : "поступлением")} есть связанные документы.")
                .SetMainButton(new ButtonForAlert("Не менять контрагента", () =>
                {
                    KdrLine.ContractorId = oldContractorId;
                    KdrLine.ContractorBankAccountId = oldContractorBankAccountId;
                    SaveData();
                    screenNavigator.Close();
                }))
                .SetHideButton(new ButtonForAlert("Отвязать документы", () =>
                {
                    paymentBillRelationRepository.Delete(connectedPaymentBillRelations);
                    SaveData();
                    screenNavigator.Close();
                }), true)
                .Show();
        }

        /// <summary>
        /// Also run by Save, so a number is stored trimmed even if the field never lost focus.
        /// </summary>
        public IActionResult NumberLostFocus()
        {
            if (KdrLine.DocumentNumber.IsFilled())
                KdrLine.DocumentNumber = KdrLine.DocumentNumber.TrimSafe();

            return new NoActionResult();
        }

        /// <summary>
        /// Null descriptions stay null; any other value is trimmed.
        /// </summary>
        public IActionResult CommentLostFocus()
        {
            if (KdrLine.Description != null)
                KdrLine.Description = KdrLine.Description.TrimSafe();

            return new NoActionResult();
        }

        /// <summary>
        /// Shared by Save and both contractor-alert buttons. The analytics event name depends on
        /// IsNewItem. The line is saved, then passed to the defaults provider's Update.
        /// </summary>
        private void SaveData()
        {
            offlineAnalitics.SendEvent(IsNewItem ? "CreateNewPayment" : "UpdatePayment");
            kdrLineUpdatedMarker.SetUpdated();
            kdrLineRepository.Save(KdrLine);
            kdrLineOperationTypeToDocumentTypeDefaultsProvider.Update(KdrLine);        
            
            // The toggle only mutates the contractor held by CurrentContractor. The contractor is
            // saved only when its flag differs from the one read back through GetByIdOrDefault.
            if(ShowContractorIsWithoutClosingDocumentsBlock && KdrLine.ContractorId != null)
            {
                offlineAnalitics.SendEvent("ChangeShowContractorIsWithoutClosingDocumentsBlock");
                var contractor = organizationScope.GetByIdOrDefault<Contractor>(KdrLine.ContractorId.Value);
                if (contractor != null &&
                    contractor.WithoutClosingDocuments != CurrentContractor.WithoutClosingDocuments)
                {
                    contractorRepository.Save(CurrentContractor);
                }
            }
        }

        /// <summary>
        /// The longer hint appears only for a USN15 organisation that also has a patent, on a
        /// USN-scheme line with a non-zero tax sum.
        /// </summary>
        public string AcquiringHintText => OrganizationHelpers.IsUsn15(organization)
                                           && OrganizationHelpers.IsPatent(organization)
                                           && KdrLine.TaxScheme == PaymentTaxScheme.Usn
                                           && TaxSum.HasValue
                                           && TaxSum.Value != 0
            ? "Комиссия, учтём в расходе УСН, ₽"
            : "Комиссия, ₽";

        /// <summary>
        /// Returns null without a contractor id. Otherwise it serves the cache, re-fetching when
        /// the cached contractor's id differs from KdrLine.ContractorId, so callers always see the
        /// contractor the line currently points to.
        /// </summary>
        private Contractor CurrentContractor
        {
            get
            {
                if (KdrLine.ContractorId == null)
                    return null;

                currentContractor ??= organizationScope.GetByIdOrDefault<Contractor>(KdrLine.ContractorId.Value);
                if (currentContractor?.Id != KdrLine.ContractorId)
                    currentContractor = organizationScope.GetByIdOrDefault<Contractor>(KdrLine.ContractorId.Value);

                return currentContractor;
            }
        }

        /// <summary>
        /// Hidden for organisations where IsIp is true, for lines without a contractor and for
        /// contractors that already have any document of a closing type. Otherwise it is shown only
        /// when the current operation type allows it and takes contractors of the OurContractors
        /// kind. Each read scans the documents in the scope.
        /// </summary>
        public bool ShowContractorIsWithoutClosingDocumentsBlock
        {
            get
            {
                if (OrganizationHelpers.IsIp(organization))
                    return false;

                var selectedContractor = CurrentContractor;
                if (selectedContractor == null)
                    return false;

                if (organizationScope.Select<Document>().Any(x =>
                        x.ContractorId == selectedContractor.Id &&
                        DocumentTypeHelpers.ClosingDocumentTypes.Contains(x.Type)))
                    return false;

                var operationType = GetCurrentOperationType();
                return operationType != null &&
                       operationType.ShowContractorWithoutClosingDocuments &&
                       operationType.ContractorType == MobileContractorType.OurContractors;
            }
        }

        /// <summary>
        /// The setter changes the contractor in memory only; SaveData persists it.
        /// </summary>
        public bool ContractorWithoutClosingDocuments
        {
            get
            {
                var contractor = CurrentContractor;
                return contractor != null && contractor.WithoutClosingDocuments;
            }
            set
            {
                var contractor = CurrentContractor;
                if (contractor != null)
                    contractor.WithoutClosingDocuments = value;
            }
        }

        /// <summary>
        /// Reads the organisation from the repository on each access for the trading-fee flag,
        /// rather than using the cached field.
        /// </summary>
        public TaxTypeItem[] taxTypeItems => taxTypeReference
            .GetList(KdrLine.IsCredit, organizationRepository.Get().MustPayTradingFee)
            .ToArray();

        /// <summary>
        /// The null-key entry ("not chosen") is always kept. Org and Pfr1percent need the Org tax
        /// subject. Fss also needs a non-credit line. Mobilization needs BoilerOrGarage. Every
        /// other subtype passes.
        /// </summary>
        public ContributionPaymentSubtypeItemForCombobox[] ContributionPaymentSubtypeItemsForCombobox =>
            contributionPaymentSubtypeItemForComboboxBase.Where(item =>
                {
                    var credit = KdrLine.IsCredit;
                    var tax = GetCurrentOperationType().TaxSubject;
                    if (item.Key == null) return true;
                    switch (item.Key)
                    {
                        case MobileContributionPaymentSubtype.Org:
                        case MobileContributionPaymentSubtype.Pfr1percent:
                            return tax == MobileTaxSubject.Org;
                        case MobileContributionPaymentSubtype.Fss:
                            return credit == false && tax == MobileTaxSubject.Org;
                        case MobileContributionPaymentSubtype.Mobilization:
                            return tax == MobileTaxSubject.BoilerOrGarage;
                    }

                    return true;
                })
                .ToArray();

        //Моделька вложений
        public ConnectedDocument[] ConnectedDocuments { get; private set; }

        /// <summary>
        /// Uses the stored KdrLine.Sum, not the edited Sum. For example, a stored 1000 with 600
        /// allocated shows 400 remaining.
        /// </summary>
        public bool ShowRemainderMoney => RemainderMoneyForRelating > 0;

        public decimal RemainderMoneyForRelating =>
            KdrLine.Sum - ConnectedDocuments.Select(x => x.ConnectedSum).Sum();

        /// <summary>
        /// Credit lines show the section only for the listed goods-payment and supplier-advance
        /// codes or an empty code. Other lines need the OurContractors contractor type, no tax
        /// subject, and any code except the one excluded.
        /// </summary>
        public bool ShowConnectedDocuments
        {
            get
            {
                var operationType = GetCurrentOperationType();
                if (KdrLine.IsCredit)
                {
                    var key = operationType.Key;
                    return key == "к_оплатаТоваров" ||
                           key == "б_ОплатаТоваров" ||
                           key == "к_авансПоставщику" ||
                           key == "б_авансПоставщику" ||
                           key == string.Empty;
                }

                if (operationType.ContractorType != MobileContractorType.OurContractors)
                    return false;

                if (operationType.TaxSubject != null)
                    return false;

                return operationType.Key != "б_возвратОбеспечительногоПлатежа";
            }
        }

        /// <summary>
        /// Changing the form of money resets the operation and document codes through
        /// InitTypeCodes, because the allowed lists depend on it. It then either clears the tax sum
        /// or re-runs the Sum setter so the tax sum follows the new type.
        /// </summary>
        public MobileFormOfMoney FormOfMoney
        {
            get => KdrLine.FormOfMoney;
            set
            {
                var oldFormOfMoney = KdrLine.FormOfMoney;
                KdrLine.FormOfMoney = value;
                InitTypeCodes();
                if (GetCurrentOperationType().HideTaxSum)
                    realTaxSum = null;
                else
                    Sum = realSum;

                // Moving to non-cash from another form clears the number. Any other case goes
                // through RecalcDocumentNumber.
                if (value == MobileFormOfMoney.Noncash && value != oldFormOfMoney)
                    KdrLine.DocumentNumber = "";
                else
                    RecalcDocumentNumber();
            }
        }

        public MobileLegalFormType LegalForm
        {
            get
            {
                if (!legalForm.HasValue) legalForm = organizationRepository.Get().LegalForm;

                return legalForm.Value;
            }
        }

        /// <summary>
        /// Total UsedSum of the current relations, set by RecalcConnectedDocs and used as the lower
        /// bound in the sum validation.
        /// </summary>
        public decimal FullConnectedSum { get; set; }

        private bool HaveBankAccounts { get; set; }

        /// <summary>
        /// True for a line opened without an id and for a copy once Init has finished.
        /// </summary>
        public bool IsNewItem { get; private set; }

        private decimal? realSum { get; set; }

        /// <summary>
        /// The setter passes the value through GetMaxSum and then recalculates the tax sum,
        /// replacing any tax sum typed by hand.
        /// </summary>
        public decimal? Sum
        {
            get => realSum;
            set
            {
                realSum = value.GetMaxSum();
                RecalcTaxSum();
            }
        }

        private decimal? realTaxSum { get; set; }

        /// <summary>
        /// Plain setter with no recalculation; only Sum, FeeSum and the operation-type paths derive
        /// it.
        /// </summary>
        public decimal? TaxSum
        {
            get => realTaxSum;
            set => realTaxSum = value;
        }

        public decimal? FeeSum
        {
            get => realFeeSum;
            set
            {
                realFeeSum = value;
                RecalcTaxSum();
            }
        }
        
        /// <summary>
        /// For acquiring income the tax sum is sum plus fee, with empty fields as 0; for example a
        /// sum of 1000 and a fee of 20 give 1020. Otherwise it is empty for operations kept out of
        /// tax, and equal to the sum for the rest.
        /// </summary>
        private void RecalcTaxSum()
        {
            if (IsAcquiring)
                realTaxSum = (realFeeSum ?? 0) + (realSum ?? 0);
            else
                realTaxSum = GetCurrentOperationType().DontUseInTax ? (decimal?)null : realSum;
        }

        public bool IsAcquiring => KdrLine.OperationTypeCode == "б_поступлениеВыручкиПоЭквайрингу";

        /// <summary>
        /// Setting a code kept out of tax clears the tax sum. Other codes leave it as is, unlike
        /// ChangeOperationType, which copies Sum into it.
        /// </summary>
        public string OperationTypeCode
        {
            get => KdrLine.OperationTypeCode;
            set
            {
                KdrLine.OperationTypeCode = value;

                if (GetCurrentOperationType().DontUseInTax)
                    TaxSum = null;
            }
        }

        public bool ShowTaxTypeSelector =>
            OperationTypeCode == "б_возвратПереплатыНалогов" ||
            OperationTypeCode == "б_уплатаНалогов" ||
            OperationTypeCode == "к_уплатаНалогов";

        public string TaxTypeName => TaxTypeReferenceHelper.GetTaxTypeName(KdrLine.TaxType);

        /// <summary>
        /// The null-conditional makes it false when the current code is not in OperationTypesAll.
        /// </summary>
        public bool ShowContributionSubtypeSelector => GetCurrentOperationType()?.TaxSubject != null;

        public string ContributionSubtypeName => ContributionSubtypesHelper.GetCaption(KdrLine.ContributionSubtype);

        public string PenaltyTypeName => PenaltyTypeItemCaptionProvider.GetCaption(KdrLine.PenaltyType);

        public bool ShowPenaltyTypeSelector => OperationTypeCode == "б_пениШтрафыПоНалогамИВзносам";

        public bool ShowAddBankAccountButton => KdrLine.FormOfMoney == MobileFormOfMoney.Noncash && KdrLine.BankAccountId == null;

        /// <summary>
        /// Has a side effect: whenever it returns false it clears KdrLine.ContributionYear, so
        /// every read by the UI or by Save drops a year that no longer applies. It is true only for
        /// credit lines: with the two tax-payment codes when the tax type is MainTax, or with the
        /// two contribution codes for the Ip1percent and Individual subtypes.
        /// </summary>
        public bool ShowContributionYearSelector
        {
            get
            {
                if (!KdrLine.IsCredit)
                {
                    KdrLine.ContributionYear = null;
                    return false;
                }

                if (OperationTypeCode == "б_уплатаНалогов" ||
                    OperationTypeCode == "к_уплатаНалогов")
                {
                    if (KdrLine.TaxType == MobileTaxType.MainTax)
                        return true;
                }

                if (OperationTypeCode == "б_уплатаСтрахВзносЗаИП" ||
                    OperationTypeCode == "к_уплатаСтрахВзносЗаИП")
                {
                    if (KdrLine.ContributionSubtype == MobileContributionPaymentSubtype.Ip1percent ||
                        KdrLine.ContributionSubtype == MobileContributionPaymentSubtype.Individual)
                        return true;
                }

                KdrLine.ContributionYear = null;
                return false;
            }
        }

        public string ContributionYearTitle => ContributionYearTitleHelpers.GetYearTitle(KdrLine);

        /// <summary>
        /// Only cash lines whose document type is one of the two codes listed.
        /// </summary>
        public bool ShowAppendixText
            => FormOfMoney == MobileFormOfMoney.Cash &&
               (KdrLine.KdrDocumentTypeCode == "РКО" ||
                KdrLine.KdrDocumentTypeCode == "ПКО");

        /// <summary>
        /// The two dividend codes switch the label; any other or missing type gets the default one.
        /// </summary>
        public string employeeInputName
        {
            get
            {
                var opType = GetCurrentOperationType()?.Key;
                return (opType == "б_выплатаДивидендов" ||
                       opType == "к_выдачаДивидендов")
                    ? "Учредитель"
                    : "Сотрудник";
            }
        }

        /// <summary>
        /// Hidden when the operation hides it. For a patent-only organisation on a patent-capable
        /// operation, it shows only on non-credit lines. USN15 always shows it. Otherwise it needs
        /// a non-credit line under USN.
        /// </summary>
        public bool ShowTaxSum
        {
            get
            {        
                var mobileOperationType = GetCurrentOperationType();
                if (mobileOperationType.HideTaxSum)
                    return false;

                if (OrganizationHelpers.IsPatent(organization) && !OrganizationHelpers.IsUsn(organization) &&
                    mobileOperationType.SupportPatent)
                    return !KdrLine.IsCredit;

                if (OrganizationHelpers.IsUsn15(organization))
                    return true;

                return !KdrLine.IsCredit && OrganizationHelpers.IsUsn(organization);
            }
        }

        /// <summary>
        /// Only organisations with both USN and patent, and only for operations that support
        /// patent.
        /// </summary>
        public bool ShowTaxSchemeSelector =>
            OrganizationHelpers.IsUsnWithPatent(organization)
            && GetCurrentOperationType().SupportPatent;

        /// <summary>
        /// Rouble accounts from the helper, refreshed by reloadBankAccountsList after Init, a pick,
        /// Reinit or adding an account.
        /// </summary>
        public BankAccount[] BankAccounts { get; private set; }

        public string TaxSchemeTitle => KdrLine.TaxScheme.GetTitle();

        /// <summary>
        /// Assigned once in Init. Picker callbacks and setters write into this same instance, and
        /// SaveData stores it.
        /// </summary>
        public KdrLine KdrLine { get; private set; }

        public string FormOfMoneyCaption => FormOfMoney.GetDativeFormOfMoneyName(LegalForm);

        public string ContractorName => CurrentContractor == null ? "" : CurrentContractor.GetShortName();

        public bool ShowBankAccounts => HaveBankAccounts && KdrLine.FormOfMoney == MobileFormOfMoney.Noncash;
        /// <summary>
        /// Both visibility checks dereference the current operation type, so they need a code that
        /// resolves in OperationTypesAll.
        /// </summary>
        public bool ShowContractor => GetCurrentOperationType().ContractorType == MobileContractorType.OurContractors;
        public bool ShowEmployee => GetCurrentOperationType().ContractorType == MobileContractorType.StaffMember;
        public bool ShowContractorBankAccounts => 
            ShowContractor && 
            KdrLine.FormOfMoney == MobileFormOfMoney.Noncash &&
            KdrLine.ContractorId != null &&
            NeedShowContractorBankAccounts;

        public string ContractorBankAccountTitle => ContractorBankAccount == null ? "" : ContractorBankAccount.ToShortTitle();

        private bool NeedShowContractorBankAccounts { get; set; }

        public bool OperationTypeEnabled => !FormNonRubCurrency && EditingMode != EditKdrLineMode.SelfIncurancePayment;
        public bool ContributionSubtypeEnabled => !FormNonRubCurrency && EditingMode != EditKdrLineMode.SelfIncurancePayment;
        public bool ContributionYearEnabled => !FormNonRubCurrency && EditingMode != EditKdrLineMode.SelfIncurancePayment;
        /// <summary>
        /// One picker item per MobilePenaltyType value, built per instance.
        /// </summary>
        public readonly PenaltyTypeItemForCombobox[] MobilePenaltyTypes = Enum
            .GetValues(typeof(MobilePenaltyType))
            .Cast<MobilePenaltyType>()
            .Select(x => new PenaltyTypeItemForCombobox(x))
            .ToArray();

        /// <summary>
        /// The picker offers only USN and patent; None can only come from defaults, and its
        /// validation rule then asks for a choice.
        /// </summary>
        private readonly PaymentsTaxSchemeItemForCombobox[] paymentsTaxSchemeComboboxItems = new[]
        {
            new PaymentsTaxSchemeItemForCombobox(PaymentTaxScheme.Usn),
            new PaymentsTaxSchemeItemForCombobox(PaymentTaxScheme.Patent)
        };
        

        private BankAccount selectedBankAccount { get; set; }
        /// <summary>
        /// Set only in Init from the account at open time, and not updated when another account is
        /// picked.
        /// </summary>
        public bool FormNonRubCurrency { get; private set; }

        public string Currency
        {
            get
            {
                if (BankAccount == null || !BankAccount.CurrencyCharCode.IsFilled())
                    return MoneyHelpers.GetRubCurrencySumbol();
                else
                    return MoneyHelpers.GetCurrencySymbol(BankAccount.CurrencyCharCode);
            }
        }

        /// <summary>
        /// The line stores only the account id. The getter caches the account and re-fetches when
        /// the id changes, returning null when that id is missing from the scope. The setter writes
        /// only the id.
        /// </summary>
        public BankAccount BankAccount
        {
            get
            {
                if (!KdrLine.BankAccountId.HasValue) return null;

                if (selectedBankAccount == null || selectedBankAccount.Id != KdrLine.BankAccountId.Value)
                    selectedBankAccount = organizationScope.Select<BankAccount>().SingleOrDefault(x => x.Id == KdrLine.BankAccountId.Value);

                return selectedBankAccount;
            }
            private set => KdrLine.BankAccountId = value?.Id;
        }

        public string BankAccountTitle => BankAccount == null ? "" : BankAccount.ToShortTitle();

        public string OperationTypeName
        {
            // Single throws when the code is not in OperationTypesAll.
            get { return OperationTypesAll.Single(x => x.Key == KdrLine.OperationTypeCode).Caption; }
        }

        public string DocumentTypeName
        {
            get { return DocumentTypes.Single(x => x.Key == KdrLine.KdrDocumentTypeCode).Caption; }
        }

        /// <summary>
        /// Same id-keyed cache pattern as BankAccount, for the contractor's account.
        /// </summary>
        public ContractorBankAccount ContractorBankAccount
        {
            get
            {
                if (!KdrLine.ContractorBankAccountId.HasValue) return null;

                if (selectedContractorBankAccount == null || selectedContractorBankAccount.Id != KdrLine.ContractorBankAccountId.Value)
                    selectedContractorBankAccount = organizationScope.Select<ContractorBankAccount>().SingleOrDefault(x => x.Id == KdrLine.ContractorBankAccountId.Value);

                return selectedContractorBankAccount;
            }
            private set => KdrLine.ContractorBankAccountId = value?.Id;
        }

        /// <summary>
        /// The year list depends on whether a tax or a contribution is paid, and years are matched
        /// by value. The callback also runs on cancel, so a pending year error is always
        /// revalidated once the picker closes.
        /// </summary>
        public async Task<IActionResult> ChangeContributionYearSelector()
        {
            var currentYearItem = new ContributionYearItem(KdrLine.ContributionYear,
                ContributionYearTitleHelpers.GetYearTitle(KdrLine.ContributionYear, KdrLine.OperationTypeCode));

            var comboboxInputData = new ComboboxViewModelInputData<ContributionYearItem>
            {
                Title = "За какой год",
                Items = OperationTypeCode == "б_уплатаНалогов" ||
                        OperationTypeCode == "к_уплатаНалогов"
                    ? ItemsForTax.WrapToComboboxDataWrapDictionary(currentYearItem,
                        (year1, year2) => year1.Year == year2.Year)
                    : ItemsForContribution.WrapToComboboxDataWrapDictionary(currentYearItem,
                        (year1, year2) => year1.Year == year2.Year)
            };
            return await comboboxHelper.GoToCombobox(comboboxInputData, data =>
            {
                if (data.NeedSave)
                {
                    KdrLine.ContributionYear = data.SelectedValue.Year;
                }

                if (yearValidated)
                {
                    yearValidated = false;
                    validation.ValidateAll();
                }
            });
        }

        private readonly MobileFormOfMoney[] mobileFormOfMoneyItem = new[]
        {
            MobileFormOfMoney.Noncash,
            MobileFormOfMoney.Cash
        };

        private readonly ContributionPaymentSubtypeItemForCombobox[] contributionPaymentSubtypeItemForComboboxBase =
            ContributionSubtypesHelper.GetAllContributionSubtypes
                .Select(x => new ContributionPaymentSubtypeItemForCombobox(x))
                .ToArray();

        /// <summary>
        /// Years from 2012 up to the device clock's current year, newest first; the count is that
        /// year minus 2012 plus one. Built per instance from DateTime.Now, not from
        /// dateTimeService.
        /// </summary>
        private readonly ContributionYearItem[] ItemsForTax =
            Enumerable.Range(2012, DateTime.Now.Year - 2012 + 1)
                .Reverse()
                .Select(year => new ContributionYearItem(year,
                    ContributionYearTitleHelpers.GetYearTitle(year, "б_уплатаНалогов")))
                .ToArray();

        /// <summary>
        /// Same as the tax list, starting from 2016.
        /// </summary>
        private readonly ContributionYearItem[] ItemsForContribution =
            Enumerable.Range(2016, DateTime.Now.Year - 2016 + 1)
                .Reverse()
                .Select(year => new ContributionYearItem(year,
                    ContributionYearTitleHelpers.GetYearTitle(year, "б_уплатаСтрахВзносЗаИП")))
                .ToArray();

        /// <summary>
        /// Same locks as ChangeDate. Picking the current value returns before the setter, so the
        /// operation and document codes are not reset needlessly.
        /// </summary>
        public async Task<IActionResult> ChangeFormOfMoney()
        {
            if (FormNonRubCurrency)
                return new NoActionResult();

            if (IsIntegrated)
                return new AlertActionResult(IntegratedKdrLineErrorText);

            var comboboxInputData = new ComboboxViewModelInputData<MobileFormOfMoney>
            {
                Title = "",
                Items = mobileFormOfMoneyItem.WrapToComboboxDataWrapDictionary(KdrLine.FormOfMoney)
            };
            return await comboboxHelper.GoToCombobox(comboboxInputData, data =>
                {
                    if (data.NeedSave == false)
                        return;
                    if (KdrLine.FormOfMoney == data.SelectedValue)
                        return;

                    FormOfMoney = data.SelectedValue;

                    // Non-cash takes the account's scheme when an account is set; cash clears the
                    // scheme to None.
                    if (data.SelectedValue == MobileFormOfMoney.Noncash && BankAccount != null)
                        KdrLine.TaxScheme = BankAccount.PaymentsTaxScheme;

                    if (data.SelectedValue == MobileFormOfMoney.Cash)
                        KdrLine.TaxScheme = PaymentTaxScheme.None;
                });
        }

        /// <summary>
        /// Choices come from the rouble list, grouped under six headings. In each group the current
        /// item is marked by looking the current code up in OperationTypesAll, where Single throws
        /// if the code is missing.
        /// </summary>
        public async Task<IActionResult> ChangeOperationType()
        {
            var comboboxInputData = new ComboboxViewModelInputData<MobileOperationType>
            {
                Title = "Тип операции",
                Items = new Dictionary<string, ComboboxDataWrap<MobileOperationType>[]>
                {
                    {
                        "БИЗНЕС", OperationTypesRub
                            .Where(x => x.GroupOfOperationType == MobileOperationsGroup.Business)
                            .WrapToComboboxDataWrapArray(OperationTypesAll.Single(x => x.Key == KdrLine.OperationTypeCode))
                    },
                    {
                        "НАЛОГИ И ВЗНОСЫ", OperationTypesRub
                            .Where(x => x.GroupOfOperationType == MobileOperationsGroup.TaxesAndContributions)
                            .WrapToComboboxDataWrapArray(OperationTypesAll.Single(x => x.Key == KdrLine.OperationTypeCode))
                    },
                    {
                        "СОТРУДНИКИ", OperationTypesRub
                            .Where(x => x.GroupOfOperationType == MobileOperationsGroup.Employees)
                            .WrapToComboboxDataWrapArray(OperationTypesAll.Single(x => x.Key == KdrLine.OperationTypeCode))
                    },
                    {
                        "БАНКОВСКИЕ ОПЕРАЦИИ",
                        OperationTypesRub.Where(x => x.GroupOfOperationType == MobileOperationsGroup.BankOperations)
                            .WrapToComboboxDataWrapArray(
                                OperationTypesAll.Single(x => x.Key == KdrLine.OperationTypeCode))
                    },
                    {
                        "ДРУГИЕ ОПЕРАЦИИ", OperationTypesRub
                            .Where(x => x.GroupOfOperationType == MobileOperationsGroup.OtherTypes)
                            .WrapToComboboxDataWrapArray(OperationTypesAll.Single(x => x.Key == KdrLine.OperationTypeCode))
                    },
                    {
                        " ", OperationTypesRub
                            .Where(x => x.GroupOfOperationType == MobileOperationsGroup.Empty)
                            .WrapToComboboxDataWrapArray(OperationTypesAll.Single(x => x.Key == KdrLine.OperationTypeCode))
                    }
                }
            };
            return await comboboxHelper.GoToCombobox(comboboxInputData, data =>
                {
                    if (data.NeedSave == false)
                        return;

                    KdrLine.OperationTypeCode = data.SelectedValue.Key;

                    // After a new type is picked, the tax sum becomes the entered sum, or empty
                    // for types kept out of tax.
                    TaxSum = GetCurrentOperationType().DontUseInTax ? (decimal?) null : Sum;

                    if (LegalForm == MobileLegalFormType.NaturalPerson &&
                        KdrLine.FormOfMoney == MobileFormOfMoney.Cash)
                    {
                        KdrLine.KdrDocumentTypeCode =
                            kdrLineOperationTypeToDocumentTypeDefaultsProvider.GetKdrDocumentTypeCode(KdrLine,
                                DocumentTypes);
                    }

                    // A subtype is dropped when the new type hides the selector or its filtered
                    // list no longer contains that subtype.
                    if (ShowContributionSubtypeSelector == false)
                        KdrLine.ContributionSubtype = null;
                    else
                    {
                        if (ContributionPaymentSubtypeItemsForCombobox.All(x =>
                            x.Key != KdrLine.ContributionSubtype))
                            KdrLine.ContributionSubtype = null;
                    }

                    // Refreshes the contractor account selector and the number, both of which
                    // depend on the operation type.
                    UpdateShowContractorBankAccounts();
                    RecalcDocumentNumber();
                }
            );
        }

        public async Task<IActionResult> ChangeDocumentType()
        {
            var comboboxInputData = new ComboboxViewModelInputData<MobileKdrDocumentType>
            {
                Title = "Документ",
                Items = DocumentTypes.WrapToComboboxDataWrapDictionary(DocumentTypes
                    .Single(x => x.Key == KdrLine.KdrDocumentTypeCode))
            };

            return await comboboxHelper.GoToCombobox(comboboxInputData, data =>
            {
                // A picker result with no selected key is ignored as well as a cancel.
                if (data?.SelectedValue?.Key == null) return;
                if (!data.NeedSave) return;

                KdrLine.KdrDocumentTypeCode = data.SelectedValue.Key;
                RecalcDocumentNumber();
            });
        }

        /// <summary>
        /// On return the connected documents are re-read, since the document screen can change
        /// relations.
        /// </summary>
        public IActionResult GoToDocument(ConnectedDocument data)
        {
            return GoToModal<DetailDocumentViewModel, DetailDocumentViewModel.InitData>(data.Document.Id, o =>
            {
                RecalcConnectedDocs();
            });
        }

        /// <summary>
        /// Used by the FormOfMoney setter. Self-insurance mode forces its own code. A cash credit
        /// line takes the first rouble type in the OtherTypes group, and any other line the first
        /// rouble type; First throws if none exists. The document type is then derived from the new
        /// code.
        /// </summary>
        public void InitTypeCodes()
        {
            if (EditingMode == EditKdrLineMode.SelfIncurancePayment)
                KdrLine.OperationTypeCode = DetectOperationTypeCodeForSelfIncurancePayment();
            else
                KdrLine.OperationTypeCode =
                    KdrLine.FormOfMoney == MobileFormOfMoney.Cash && KdrLine.IsCredit
                        ? OperationTypesRub.First(x => x.GroupOfOperationType == MobileOperationsGroup.OtherTypes)
                            .Key
                        : OperationTypesRub.First().Key;

            KdrLine.KdrDocumentTypeCode = kdrLineOperationTypeToDocumentTypeDefaultsProvider
                .GetKdrDocumentTypeCode(KdrLine, DocumentTypes);
        }

        /// <summary>
        /// The current tax type is marked through TaxTypeReference.Get, or nothing when unset.
        /// </summary>
        public async Task<IActionResult> ChangeTaxType()
        {
            var comboboxInputData = new ComboboxViewModelInputData<TaxTypeItem>
            {
                Title = "Налог",
                Items = taxTypeItems.WrapToComboboxDataWrapDictionary(KdrLine.TaxType.HasValue
                    ? TaxTypeReference.Get(KdrLine.TaxType.Value)
                    : null)
            };
            return await comboboxHelper.GoToCombobox(comboboxInputData, data =>
            {
                if (!data.NeedSave) return;
                KdrLine.TaxType = data.SelectedValue.TaxType;
            });
        }

        public async Task<IActionResult> ChangeContributionSubtype()
        {
            var comboboxInputData = new ComboboxViewModelInputData<ContributionPaymentSubtypeItemForCombobox>
            {
                Title = "Тип взносов",
                Items = ContributionPaymentSubtypeItemsForCombobox.WrapToComboboxDataWrapDictionary(
                    new ContributionPaymentSubtypeItemForCombobox(KdrLine.ContributionSubtype),
                    (x, y) => x.Caption == y.Caption && x.Key == y.Key)
            };
            return await comboboxHelper.GoToCombobox(comboboxInputData, data =>
            {
                if (!data.NeedSave) return;
                KdrLine.ContributionSubtype = data.SelectedValue.Type;
            });
        }

        public async Task<IActionResult> ChangePenaltyTypeButtonSubtype()
        {
            var comboboxInputData = new ComboboxViewModelInputData<PenaltyTypeItemForCombobox>
            {
                Title = "Уплачено за",
                Items = MobilePenaltyTypes.WrapToComboboxDataWrapDictionary(
                    new PenaltyTypeItemForCombobox(KdrLine.PenaltyType), (x, y) => x.Caption == y.Caption)
            };
            return await comboboxHelper.GoToCombobox(comboboxInputData, data =>
            {
                if (!data.NeedSave) return;
                KdrLine.PenaltyType = data.SelectedValue.Type;
            });
        }
        
        /// <summary>
        /// Re-reads the organisation and the account list. An account that no longer exists in the
        /// scope is dropped, and the default account fills the gap. Validation is re-run only when
        /// the caller asks.
        /// </summary>
        public void Reinit(bool isValidated)
        {
            if (!Inited) return;
            organization = organizationRepository.Get();
            reloadBankAccountsList();
            if (BankAccount != null && organizationScope.Select<BankAccount>()
                    .SingleOrDefault(x => x.Id == BankAccount.Id) == null)
            {
                BankAccount = null;
                KdrLine.BankAccountId = null;
            }
            setDefaultBankAccount();
            if (isValidated)
                validation.ValidateAll();
        }

        /// <summary>
        /// Applies the single open default rouble account only when none is chosen, then refreshes
        /// whether the account selector is shown.
        /// </summary>
        private void setDefaultBankAccount()
        {
            if (BankAccount == null)
                BankAccount =
                    organizationScope.Select<BankAccount>()
                        .SingleOrDefault(x =>
                            x.CurrencyCharCode == "RUB" && x.IsDefault && !x.Closed);
            HaveBankAccounts = BankAccountHelpers.IsNeedShowBankAccountSelector(KdrLine.BankAccountId, organizationScope, false);
        }

        private void reloadBankAccountsList()
        {
            BankAccounts = BankAccountHelpers.GetRubList(organizationScope);
        }

        /// <summary>
        /// When the add-account screen closes, the list is reloaded and the new default is applied
        /// only if the line has no account yet.
        /// </summary>
        public IActionResult AddBankAccount()
        {
            return new GoToModalFullScreenActionResult(typeof(EditBankAccountViewModel), null, o =>
            {
                reloadBankAccountsList();
                setDefaultBankAccount();
            });
        }

        public async Task<IActionResult> ChangeTaxScheme()
        {
            var comboboxInputData = new ComboboxViewModelInputData<PaymentsTaxSchemeItemForCombobox>
            {
                Title = "Учитывать в налоге",
                Items = paymentsTaxSchemeComboboxItems.WrapToComboboxDataWrapDictionary(
                    new PaymentsTaxSchemeItemForCombobox(KdrLine.TaxScheme),
                    (x, y) => x.Caption == y.Caption && x.Key == y.Key)
            };
            return await comboboxHelper.GoToCombobox(comboboxInputData, data =>
            {
                if (data.NeedSave)
                {
                    KdrLine.TaxScheme = data.SelectedValue.Key;
                }

            });
        }

        /// <summary>
        /// Only saved lines that are not integrated can be deleted or copied.
        /// </summary>
        public bool CanDeleteOrCopy => !IsNewItem && !IsIntegrated;
        public string DeleteButtonTitle => "Удалить " + Title.ToLowerInvariant();
        public string CopyButtonTitle => "Скопировать " + Title.ToLowerInvariant();

        public string SumEditHint => "Сумма, " + Currency;

        public string TaxSumEditHint => "Учитывать в " + TaxSumEditHintType + ", " + MoneyHelpers.GetRubCurrencySumbol();

        /// <summary>
        /// "Patent" wording only for non-credit lines on the patent scheme; all others get the USN
        /// wording.
        /// </summary>
        private string TaxSumEditHintType =>
            KdrLine.TaxScheme == PaymentTaxScheme.Patent && !KdrLine.IsCredit ? "патенте" : "УСН";

        /// <summary>
        /// The first event is sent when the confirmation opens, the success event only on confirm.
        /// The deletion goes through the repository, and the returned result closes the screen.
        /// </summary>
        public async Task<IActionResult> Delete()
        {
            offlineAnalitics.SendEvent("DeletePayment");
            return await dialogs.NewAlert()
                .SetTitle(DeleteButtonTitle + "?")
                .SetMainButton(new ButtonForAlert("Удалить", () =>
                {
                    offlineAnalitics.SendEvent("DeletePaymentSuccess");
                    kdrLineUpdatedMarker.SetUpdated();
                    kdrLineRepository.Delete(KdrLine);
                    return new CloseScreenActionResult();
                }), true)
                .ShowAsync();
        }

        /// <summary>
        /// Blocked when the create service says no new line may be created. Otherwise this screen
        /// is replaced in history by a new instance of this view model. That instance receives the
        /// line's id with the copy flag, plus fresh filter data that carries only the
        /// self-insurance payment, so the copy keeps the locked mode.
        /// </summary>
        public IActionResult Copy()
        {
            if (!kdrLineCreateService.CanCreateKdrLine)
                return new AlertActionResult("Оплатите любой тариф, чтобы создавать новые " +
                                             (KdrLine.IsCredit ? "списания" : "поступления"));

            var data = KdrLineListFilterData.CreateEmpty();

            if (inputFilterData?.SelfInsurancePayment != null)
            {
                data = data.ChangeSelfInsuranceTaxReceiver(inputFilterData.SelfInsurancePayment);
            }
            
            return new GoToFullscreenActionResult(typeof(EditKdrLineViewModel), ScreenHistory.SkipMyself,
                new EditKdrLineViewModelInputData(KdrLine.Id, true, data));
        }

        /// <summary>
        /// Relations are edited on a separate screen. On return they are re-read; if the entity is
        /// gone, its message is shown and this screen closes.
        /// </summary>
        public IActionResult GoToRelatedDocs()
        {
            return GoToModalFullScreen<Business.KdrLines.PaymentBillRelations.PaymentRelationsViewModel,
                Business.KdrLines.PaymentBillRelations.PaymentRelationsViewModel.InitData>(
                new Business.KdrLines.PaymentBillRelations.PaymentRelationsViewModel.InitData(KdrLine),
                data =>
                {
                    try
                    {
                        RecalcConnectedDocs();
                    }
                    catch (EntityNotFoundException e)
                    {
                        dialogs.NewAlert().SetMessage(e.UserExceptionText).Show();
                        screenNavigator.Close();
                    }
                });
        }

        public object Output() => this;

        /// <summary>
        /// Only relation changes count as unsaved. The save button closes the screen only when Save
        /// returned something other than NoActionResult. The other button deletes the current
        /// relations, writes back the Init snapshot, then closes.
        /// </summary>
        public IActionResult ShowAlertAboutUnsavedChanges()
        {
            if (HasChanges())
            {
                dialogs.NewAlert()
                    .SetData("Изменения не сохранены", "Сохраните изменения, прежде чем закрыть документ")
                    .SetMainButton(new ButtonForAlert("Сохранить", () =>
                    {
                        // The screen closes only once Save went through; a failed check keeps it
                        // open with the edits and its errors shown.
                        try
                        {
                            if (!(Save() is NoActionResult))
                                screenNavigator.Close();
                        }
                        catch (ValidationException)
                        {
                        }
                    }))
                    .SetHideButton(new ButtonForAlert("Не сохранять", () =>
                    {
                        paymentBillRelationRepository.Delete(connectedPaymentBillRelations);
                        if (oldConnectedPaymentBillRelations.Length != 0)
                            paymentBillRelationRepository.Save(oldConnectedPaymentBillRelations);

                        screenNavigator.Close();
                    }), true)
                    .Show();
            }
            else
            {
                return Close();
            }

            return new NoActionResult();
        }

        /// <summary>
        /// Two relations are equal when bill, payment and used sum match; their ids and any other
        /// fields are ignored.
        /// </summary>
        private static readonly IEqualityComparer<PaymentBillRelation> relationsComparer = Compare.By<PaymentBillRelation>(
            (x, y) => x.BillId == y.BillId && x.PaymentId == y.PaymentId && x.UsedSum == y.UsedSum);

        /// <summary>
        /// SequenceEqual is order-sensitive, so the same relations in a different order count as a
        /// change. The comparison relies on both reads coming from the same query in the same
        /// order.
        /// </summary>
        public bool HasChanges()
        {
            return !connectedPaymentBillRelations.SequenceEqual(oldConnectedPaymentBillRelations, relationsComparer);
        }

        private enum EditKdrLineMode
        {
            Standart,
            SelfIncurancePayment
        }
    }
}
