/*
 * Backs a screen that creates or edits a planned payment order. Init picks one of three start
 * modes from InitData: load an existing payment, prefill one from a document, or start blank. The
 * UI then edits the in-memory PlannedPayment through properties and the Change* commands, which
 * open pickers and write the chosen values back in callbacks. Sum, NdsRate and the operation type
 * keep the free-text purpose in step by stripping the last generated VAT suffix
 * (OldNdsPurposeText) and any template text, then appending fresh text. Save asserts the rules
 * registered in Define, copies the edited values into the entity, stores it locally, pushes a
 * create or edit command and pulls from the server. Init must run before anything that reads
 * PlannedPayment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.Business.Contractors;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.Modals.Autocomplete;
using Kontur.Elba.Mobile.Core.Business.Modals.Combobox;
using Kontur.Elba.Mobile.Core.Business.Requisites;
using Kontur.Elba.Mobile.Core.Common;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.Synchronization.Commands;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Mobile.Core.UI.Validators;
using Kontur.Elba.Xamarin.DataContracts.CrossplatformEnums;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.Core.Business.PlannedPayments
{
    /// <summary>
    /// Screen model that is initialized from InitData and validated through rules it registers
    /// itself in Define.
    /// </summary>
    [ViewModelApiRestrictions(RestrictionType.PlannedPayment)]
    public class EditPlannedPaymentViewModel : ElbaViewModel, IInitableModel<EditPlannedPaymentViewModel.InitData>, IDefineValidation
    {
        /// <summary>
        /// The private constructor forces callers through the three factories, so Edit sets only
        /// PlannedPaymentId, CreateFromDocument sets only DocumentId, and Create sets neither; Init
        /// branches on exactly this.
        /// </summary>
        public class InitData
        {
            public Guid? PlannedPaymentId { get; private set; }

            public Guid? DocumentId { get; private set; }

            public bool FromDocumentList { get; private set; }

            private InitData()
            {
            }

            /// <summary>
            /// Edit mode: Init loads the stored payment with this id and throws
            /// EntityNotFoundException if it is gone.
            /// </summary>
            public static InitData Edit(Guid id)
            {
                return new InitData {PlannedPaymentId = id};
            }

            /// <summary>
            /// Blank mode: Init creates a payment dated today with the first operation type.
            /// </summary>
            public static InitData Create()
            {
                return new InitData();
            }

            /// <summary>
            /// Prefill mode: Init copies the sum, contractor and bank account from the document;
            /// fromDocumentList only drives ShowCreatedFromDocumentListInfo.
            /// </summary>
            public static InitData CreateFromDocument(Document document, bool fromDocumentList = false)
            {
                return new InitData { DocumentId = document.Id, FromDocumentList = fromDocumentList};
            }
        }

        /// <summary>
        /// Cleared only when Init loads an existing payment; Save uses it to choose between the
        /// create and edit commands and where to navigate afterwards.
        /// </summary>
        public bool IsNewPlannedPayment { get; private set; } = true;

        private readonly OrganizationScope organizationScope;

        private readonly DocumentViewBuilder documentViewBuilder;

        private readonly IScreenNavigator screenNavigator;

        private readonly IDialogs dialogs;

        /// <summary>
        /// The entity being edited, assigned in Init. Most properties read and write it directly,
        /// while Sum, UsnSum and NdsRate are held separately and copied back only in Save.
        /// </summary>
        private PlannedPayment PlannedPayment;

        /// <summary>
        /// Maps the stored code to its caption through operationsDictionary; an unfilled code gives
        /// null, and a filled code that is not a dictionary key makes the indexer throw
        /// KeyNotFoundException.
        /// </summary>
        public string OperationType
        {
            get
            {
                // Для старых документов может отсутстовать код, нужно обработать
                return PlannedPayment.OperationTypeCode.IsNotFilled()
                    ? null
                    : operationsDictionary[PlannedPayment.OperationTypeCode].Caption;
            }
        }

        private readonly IGoToComboboxHelper comboboxHelper;

        private readonly ContractorAutocompleteSource contractorAutocompleteSource;

        private readonly AnalyticsSender analyticsSender;

        private readonly WaitWindowHelper waitWindowHelper;

        private readonly IServer server;

        private readonly IDateTimeService dateTimeService;

        private readonly UIUpdatedMarker updatedMarker;

        /// <summary>
        /// The bank account selector is shown only once a contractor resolves from
        /// PlannedPayment.ContractorId.
        /// </summary>
        public bool ShowContractorBankAccountSelector => CurrentContractor != null;

        /// <summary>
        /// Feeds the contractor validation rule, which treats empty text as no contractor chosen.
        /// </summary>
        public string ContractorName => CurrentContractor.GetShortName().EmptyIfNull();

        public bool ShowCreatedFromDocumentListInfo { get; set; }

        /// <summary>
        /// List offered in the operation type picker, built with both flags true;
        /// operationsDictionary below is built with the first flag false and serves only caption
        /// lookup by key.
        /// </summary>
        private readonly MobileOperationType[] operations;

        private readonly Dictionary<string, MobileOperationType> operationsDictionary;

        private decimal? _sum;

        /// <summary>
        /// Setting the sum rebuilds the VAT suffix in Purpose, because the suffix quotes an amount
        /// derived from the sum, and for two operation types mirrors the value into UsnSum.
        /// </summary>
        public decimal? Sum
        {
            get { return _sum; }
            set
            {
                _sum = value;
                SetNdsTextInPurposeIfNeed();
                UpdateNdsSumIfNeed();
            }
        }

        /// <summary>
        /// Checked and saved only when ShowUsnSum is true; otherwise Save writes a zero tax sum.
        /// </summary>
        public decimal? UsnSum { get; set; }

        public bool ShowUsnSum { get; private set; }

        /// <summary>
        /// Null means no VAT choice yet: NdsText is then empty, which fails the VAT rule, and no
        /// suffix is generated.
        /// </summary>
        private MobileNdsRate? NdsRate { get; set; }

        public string NdsText => NdsRate.HasValue ? NdsHelpers.GetTitle(NdsRate.Value).EmptyIfNull() : string.Empty;

        private Contractor currentContractor;

        /// <summary>
        /// Cached contractor, reloaded whenever the cached id differs from
        /// PlannedPayment.ContractorId, so assigning a new id is enough to switch it;
        /// ReloadContractorData nulls the cache to pick up edits made elsewhere.
        /// </summary>
        private Contractor CurrentContractor
        {
            get
            {
                if (!PlannedPayment.ContractorId.HasValue)
                    return null;

                if (currentContractor == null)
                    currentContractor = organizationScope.GetByIdOrDefault<Contractor>(PlannedPayment.ContractorId.Value);

                if (currentContractor == null || currentContractor.Id != PlannedPayment.ContractorId)
                    currentContractor = organizationScope.GetByIdOrDefault<Contractor>(PlannedPayment.ContractorId.Value);

                return currentContractor;
            }
        }

        /// <summary>
        /// True when Inn is unfilled, or when ContractorHelpers.IsUl holds and Kpp is unfilled;
        /// Save returns without storing anything while this holds.
        /// </summary>
        public bool ShowContractorRequisitesMissed => CurrentContractor != null &&
            (CurrentContractor.Inn.IsNotFilled() || ContractorHelpers.IsUl(CurrentContractor) && CurrentContractor.Kpp.IsNotFilled());

        /// <summary>
        /// Recomputed on every read; the contractor validation rule reports it with a generic
        /// message.
        /// </summary>
        public bool ShowPaymentIsTowardsBudgetOrganizationError
        {
            get { return PaymentIsTowardsBudgetOrganization(); }
        }

        public string PaymentIsTowardsBudgetOrganizationErrorText = "Эльба не умеет готовить любые платёжки в\u00A0госорганы. Платёжку по налогам и взносам создавайте в задачах по отчётности. Чтобы перечислить штраф или пени, зайдите в Эльбу через браузер. Для остальных платежей в\u00A0бюджет используйте интернет-банк.";

        private ContractorBankAccount selectedContractorBankAccount;

        /// <summary>
        /// Cached like the contractor and refreshed when the stored id changes. SingleOrDefault
        /// throws if several accounts share the id. The setter stores only the id (null clears it),
        /// and the next read reloads the entity.
        /// </summary>
        private ContractorBankAccount ContractorBankAccount
        {
            get
            {
                if (!PlannedPayment.ContractorBankAccountId.HasValue)
                    return null;

                if (selectedContractorBankAccount == null || selectedContractorBankAccount.Id != PlannedPayment.ContractorBankAccountId.Value)
                    selectedContractorBankAccount = organizationScope.Select<ContractorBankAccount>()
                        .SingleOrDefault(x => x.Id == PlannedPayment.ContractorBankAccountId.Value);

                return selectedContractorBankAccount;
            }
            set { PlannedPayment.ContractorBankAccountId = value?.Id; }
        }

        public string ContractorBankAccountText => ContractorBankAccount?.ToShortTitle() ?? string.Empty;

        /// <summary>
        /// Feeds the date validation rule.
        /// </summary>
        public string DateText => DateTimeHelpers.FormatDayMonthGenitiveForOnlyCurrentYear(PlannedPayment.Date, false, dateTimeService);

        /// <summary>
        /// The three Frozen flags come from the entity and only switch editing on or off in the UI;
        /// Save does not check them.
        /// </summary>
        public bool EditingFullyEnabled => !PlannedPayment.Frozen;

        public bool EditingSumEnabled => !PlannedPayment.FrozenSum;

        public bool EditingTaxEnabled => !PlannedPayment.FrozenTax;

        /// <summary>
        /// Set by EditContractor so the view knows to call ReloadContractorData when it returns.
        /// </summary>
        public bool NeedReload { get; set; }

        /// <summary>
        /// Per operation type hints from the organization, keyed by operation type key, each with
        /// hint text, a purpose template and a validation message.
        /// </summary>
        private readonly Dictionary<string, MobileOperationTypeHint> PaymentPurposes;

        /// <summary>
        /// Any purpose edit resets the hint to its neutral state, clearing a red message left by
        /// the purpose validation rule.
        /// </summary>
        public string Purpose
        {
            get { return PlannedPayment.Purpose; }
            set
            {
                PlannedPayment.Purpose = value;
                PurposeBottomHintIsRed = false;
                PurposeBottomHintText = CurrentOperationTypeHint?.Hint;
            }
        }

        public bool PurposeBottomHintIsRed { get; private set; }

        public string PurposeBottomHintText { get; private set; }

        private MobileOperationTypeHint CurrentOperationTypeHint { get; set; }

        /// <summary>
        /// Analytics label: "FromDocument" or "FromScratch" for new payments and null in edit mode,
        /// so Save sends the completion event only for new ones.
        /// </summary>
        private string CreatingReason { get; set; }

        /// <summary>
        /// The autocomplete source is configured here, before any picker uses it. ShowUsnSum and
        /// the purpose hints both come from the current organization, so they stay fixed for the
        /// screen's lifetime.
        /// </summary>
        public EditPlannedPaymentViewModel(OrganizationScope organizationScope, DocumentViewBuilder documentViewBuilder, IScreenNavigator screenNavigator, IDialogs dialogs,
            IGoToComboboxHelper comboboxHelper,
            PaymentReferencesProvider paymentReferencesProvider,
            ContractorAutocompleteSource contractorAutocompleteSource,
            OrganizationRepository organizationRepository,
            AnalyticsSender analyticsSender,
            WaitWindowHelper waitWindowHelper, 
            IServer server, 
            IDateTimeService dateTimeService,
            UIUpdatedMarker updatedMarker)
        {
            this.organizationScope = organizationScope;
            this.documentViewBuilder = documentViewBuilder;
            this.screenNavigator = screenNavigator;
            this.dialogs = dialogs;
            this.comboboxHelper = comboboxHelper;
            this.contractorAutocompleteSource = contractorAutocompleteSource;
            this.analyticsSender = analyticsSender;
            this.waitWindowHelper = waitWindowHelper;
            this.server = server;
            this.dateTimeService = dateTimeService;
            this.updatedMarker = updatedMarker;
            contractorAutocompleteSource.AddEmptyContractor = false;
            operations = paymentReferencesProvider.GetOperationTypesForPlannedPayments(true, true);
            operationsDictionary = paymentReferencesProvider.GetOperationTypesForPlannedPayments(false).ToDictionary(x => x.Key, x => x);

            ShowUsnSum = OrganizationHelpers.IsUsn15(organizationRepository.Get());
            PaymentPurposes = organizationRepository.Get().PaymentPurposes.ToDictionary(x => x.OperationTypeKey, x => x);
        }

        public void Init(InitData data)
        {
            Title = "Платёжка";
            // A document-based payment has no PlannedPaymentId, so it counts as new too.
            bool isNew = data.PlannedPaymentId == null;
            DocumentViewDataDetail documentData = null;

            ShowCreatedFromDocumentListInfo = data.FromDocumentList;

            if (data.PlannedPaymentId.HasValue)
            {
                IsNewPlannedPayment = false;
                PlannedPayment = organizationScope.GetByIdOrDefault<PlannedPayment>(data.PlannedPaymentId.Value);
                
                if (PlannedPayment == null)
                    throw new EntityNotFoundException("Платёжка не найдена - возможно она была удалена на сервере");
            }
            else if (data.DocumentId.HasValue)
            {
                Title = "Платёжка на основе счёта";
                CreatingReason = "FromDocument";
                
                try
                {
                    // A missing document, whether returned as null or thrown as
                    // EntityNotFoundException, shows an alert and closes the screen. Init then
                    // returns early with PlannedPayment left unset.
                    documentData = documentViewBuilder.GetByIdOrDefault(data.DocumentId.Value);
                    if (documentData == null)
                    {
                        dialogs.NewAlert()
                            .SetMessage("Документ не найден - возможно он был удалён на сервере")
                            .Show();
                        screenNavigator.Close();
                        return;
                    }
                }
                catch (EntityNotFoundException exception)
                {
                    dialogs.NewAlert()
                        .SetMessage(exception.UserExceptionText)
                        .Show();
                    screenNavigator.Close();
                    return;
                }

                PlannedPayment = new PlannedPayment
                {
                    Sum = documentData.Data.Sum ?? 0,
                    TaxSum = documentData.Data.Sum ?? 0,
                    ContractorId = documentData.Data.Document.ContractorId,
                    Date = dateTimeService.GetLocalToday(),
                    ContractorBankAccountId = documentData.Data.Document.ContractorBankAccountId
                };
                
                // An empty account text means the document's account id is unset or no longer
                // resolves, so the contractor's default open account is used instead.
                if (PlannedPayment.ContractorId.HasValue && ContractorBankAccountText.IsEmpty())
                    SetDefaultContractorBankAccount();
            }
            else
            {
                CreatingReason = "FromScratch";
                PlannedPayment = new PlannedPayment
                {
                    Date = dateTimeService.GetLocalToday(),
                };
            }

            // New payments start with the first operation in the picker list; First throws if the
            // list is empty.
            if (isNew)
            {
                analyticsSender.Send("CreatePlannedPayment_Begin", CreatingReason);
                PlannedPayment.OperationTypeCode = operations.First().Key;
            }

            // For new payments a zero amount shows as an empty field rather than 0. A blank
            // payment has Sum 0, so Sum becomes null, while an edited payment keeps 0. Assigning
            // Sum here runs its setter while NdsRate is still null, so no suffix is added yet.
            Sum = (PlannedPayment.Sum > 0 || !isNew) ? PlannedPayment.Sum : (decimal?)null;
            UsnSum = (PlannedPayment.TaxSum > 0 || !isNew) ? PlannedPayment.TaxSum : (decimal?)null;
            // NdsRate is resolved only after Sum and UsnSum have been assigned.
            NdsRate = InitNdsRate(isNew, PlannedPayment, data, documentData);

            // Records the suffix the current purpose would carry, so later regeneration can strip
            // it; the separator depends on whether a purpose already exists.
            OldNdsPurposeText = GenerateCurrentNdsPurposeText(Purpose.IsFilled());

            // Document mode only: an unresolved VAT rate defaults to no VAT, and the purpose is
            // replaced by an invoice reference. SetPurposeIfNeed keeps that reference unless
            // stripping templates leaves nothing, and the last call appends the VAT suffix.
            if (data.DocumentId.HasValue && documentData != null)
            {
                NdsRate ??= MobileNdsRate.HasNoNds;

                Purpose = "Оплата по счёту №" + documentData.Data.Document.Number + " от " + documentData.Data.Document.Date.FormatAsDateAndMonthAndOptionalYearLong(true);
                SetPurposeIfNeed();
                SetNdsTextInPurposeIfNeed();
            }

            // Runs last because the operation code is final only at this point.
            DetectCurrentOperationTypeHint();
        }

        /// <summary>
        /// On a new payment, a stored HasNoNds is treated as no choice. A blank payment gets null,
        /// so the user must pick. A payment from a document with VAT takes the rate of its first
        /// item by Position, or null if it has no items. Any other document gives null, which Init
        /// turns into HasNoNds. Existing payments keep their stored rate.
        /// </summary>
        private MobileNdsRate? InitNdsRate(bool isNew, PlannedPayment plannedPayment, InitData data, DocumentViewDataDetail documentData)
        {
            if (isNew && plannedPayment.NdsRate == MobileNdsRate.HasNoNds)
            {
                if (!data.DocumentId.HasValue)
                    return null;

                if (documentData != null &&
                    documentData.Data.Document.WithNds)
                    return organizationScope.Select<DocumentItem>()
                        .Where(x => x.DocumentId == data.DocumentId.Value)
                        .OrderBy(x => x.Position)
                        .FirstOrDefault()
                        ?.NdsRate;

                return null;
            }

            return plannedPayment.NdsRate;
        }

        /// <summary>
        /// The picker opens on the payment's current date, and ChangeDateComplete stores the
        /// choice; past dates are rejected later by validation, and only for new payments.
        /// </summary>
        public async Task<IActionResult> ChangeDate()
        {
            return await dialogs.NewDatePicker()
                .SetInitialDate(PlannedPayment.Date)
                .SetAction(ChangeDateComplete)
                .ShowAsync();
        }

        public void ChangeDateComplete(DateTime date)
        {
            PlannedPayment.Date = date;
        }

        private bool SaveTried { get; set; }

        /// <summary>
        /// SaveTried makes later contractor changes re-run validation, so errors already shown
        /// update immediately.
        /// </summary>
        public async Task<IActionResult> Save()
        {
            SaveTried = true;
            ShowCreatedFromDocumentListInfo = false;

            // The rules in Define require a contractor, bank account, non-zero sum and VAT rate,
            // which the lines below read without null checks.
            validation.AssertValidation();

            // Missing contractor requisites stop the save here without any dialog; the view shows
            // ShowContractorRequisitesMissed instead.
            if (ShowContractorRequisitesMissed)
                return new NoActionResult();

            PlannedPayment.Sum = Sum.GetValueOrDie();
            PlannedPayment.TaxSum = ShowUsnSum ? UsnSum.GetValueOrDie() : Decimal.Zero;
            PlannedPayment.NdsRate = NdsRate.GetValueOrDie();
            
            PlannedPayment.ContractorId = CurrentContractor.Id;
            PlannedPayment.ContractorBankAccountId = ContractorBankAccount.Id;

            if (CreatingReason.IsFilled())
                analyticsSender.Send("CreatePlannedPayment_Complete", CreatingReason);

            // The entity is stored locally first, then a command is queued that tells the server
            // whether it is new or edited.
            organizationScope.Save(PlannedPayment);

            if (IsNewPlannedPayment)
                server.Push(new CreatePlannedPaymentCommand(PlannedPayment.Id));
            else
                server.Push(new EditPlannedPaymentCommand(PlannedPayment.Id));

            // Inside the wait window the server is pulled and the UI is marked for update. A new
            // payment opens its detail screen, replacing this one in history, and asks the list to
            // select its first tab; an edited payment just closes.
            return await waitWindowHelper.Save(async () =>
            {
                await server.Pull();

                updatedMarker.SetNeedToUpdate();

                if (IsNewPlannedPayment)
                {
                    PlannedPaymentListViewModel.SetFirstTabScreen = true;
                    return GoTo<PlannedPaymentDetailViewModel, Guid>(PlannedPayment.Id, ScreenHistory.SkipMyself);
                }

                return Close();
            });
        }

        /// <summary>
        /// Resets the group of each shared operation entry to Default before building the picker.
        /// </summary>
        public async Task<IActionResult> ChangeOperationType()
        {
            foreach (var mobileOperationType in operations)
                mobileOperationType.GroupOfOperationType = MobileOperationsGroup.Default;

            var value = operations.SingleOrDefault(x => x.Key == PlannedPayment.OperationTypeCode);
            var data = new ComboboxViewModelInputData<MobileOperationType>
            {
                Title = "Тип операции",
                Items = operations.WrapToComboboxDataWrapDictionary(value, (type1, type2) => type1.Key == type2.Key)
            };
            // Cancelling changes nothing. A confirmed type sets a no-VAT default for that one code
            // when no rate is chosen yet, refreshes the hint, swaps in the new template if the
            // purpose holds no text of its own, and clears UsnSum. UpdateNdsSumIfNeed then refills
            // UsnSum only for mirrored types: switching to "б_ОплатаТоваров" with Sum 1000 sets
            // UsnSum to 1000, while other types leave it null.
            return await comboboxHelper.GoToCombobox(data, data =>
            {
                if (!data.NeedSave) return;
                PlannedPayment.OperationTypeCode = data.SelectedValue.Key;

                if (PlannedPayment.OperationTypeCode == "б_выводНаЛичныйСчет")
                    NdsRate ??= MobileNdsRate.HasNoNds;

                DetectCurrentOperationTypeHint();
                SetPurposeIfNeed();

                UsnSum = null;
                UpdateNdsSumIfNeed();
            });
        }

        /// <summary>
        /// Only these two operation codes copy Sum into UsnSum; for the rest the user enters it
        /// separately.
        /// </summary>
        private void UpdateNdsSumIfNeed()
        {
            if (PlannedPayment.OperationTypeCode == "б_ОплатаТоваров" ||
                PlannedPayment.OperationTypeCode == "б_процентыПоКредиту")
                UsnSum = Sum;
        }

        /// <summary>
        /// A code with no configured hint gives a null hint, so no hint text or template is shown.
        /// </summary>
        private void DetectCurrentOperationTypeHint()
        {
            CurrentOperationTypeHint = PaymentPurposes.TryGetValue(PlannedPayment.OperationTypeCode, out var value) ? value : null;
            PurposeBottomHintIsRed = false;
            PurposeBottomHintText = CurrentOperationTypeHint?.Hint;
        }

        /// <summary>
        /// Strips every known template and the last generated VAT suffix from the purpose. If only
        /// whitespace remains, the user wrote nothing of their own, so the purpose becomes the
        /// current template plus a fresh suffix. For example, "TemplateA, Без НДС" with type B
        /// chosen strips to empty and becomes "TemplateB, Без НДС".
        /// </summary>
        private void SetPurposeIfNeed()
        {
            var correctPurpose = Purpose;

            foreach (var paymentPurpose in PaymentPurposes)
            {
                if (paymentPurpose.Value.Template.IsFilled())
                    correctPurpose = correctPurpose.Replace(paymentPurpose.Value.Template, "");
            }

            if (OldNdsPurposeText.IsFilled())
                correctPurpose = correctPurpose.Replace(OldNdsPurposeText, "");

            if (correctPurpose.TrimSafe().IsNotFilled())
            {
                var currentOperationTypeTemplate = CurrentOperationTypeHint?.Template;

                OldNdsPurposeText = GenerateCurrentNdsPurposeText(currentOperationTypeTemplate.IsFilled());
                Purpose = currentOperationTypeTemplate + OldNdsPurposeText;
            }
        }

        /// <summary>
        /// Exact suffix last appended to Purpose; stripping finds it only while that text still
        /// appears unchanged in the purpose.
        /// </summary>
        private string OldNdsPurposeText { get; set; }

        /// <summary>
        /// Replaces the old suffix with one matching the current sum and rate. For example, "Rent,
        /// Без НДС" strips to "Rent", and with Rate20 chosen it becomes "Rent, в т.ч. НДС 20% "
        /// followed by the amount from NdsHelpers and " руб".
        /// </summary>
        private void SetNdsTextInPurposeIfNeed()
        {
            var correctPurpose = Purpose;

            if (OldNdsPurposeText.IsFilled())
                correctPurpose = correctPurpose.EmptyIfNull().Replace(OldNdsPurposeText, "").TrimSafe();

            OldNdsPurposeText = GenerateCurrentNdsPurposeText(correctPurpose.IsFilled());
            Purpose = correctPurpose + OldNdsPurposeText;
        }

        /// <summary>
        /// Builds the suffix: empty for a null rate, otherwise a separator plus the VAT text. The
        /// separator is ", " after existing text and "\n, " when the purpose is empty. A null Sum
        /// counts as 0 in the amount, and rates not listed yield only the separator.
        /// </summary>
        private string GenerateCurrentNdsPurposeText(bool isFilled)
        {
            if (!NdsRate.HasValue)
                return "";

            string startText = isFilled ? ", " : "\n, ";

            decimal ndsSumWithoutHasNoNds = Sum ?? 0m;
            string ndsText = NdsRate switch
            {
                MobileNdsRate.HasNoNds => "Без НДС",
                MobileNdsRate.Rate0 => "в т.ч. НДС 0 руб",
                MobileNdsRate.Rate10 => ("в т.ч. НДС 10% " + NdsHelpers.GetNdsPartText(ndsSumWithoutHasNoNds, NdsRate.Value)) + " руб",
                MobileNdsRate.Rate18 => ("в т.ч. НДС 18% " + NdsHelpers.GetNdsPartText(ndsSumWithoutHasNoNds, NdsRate.Value)) + " руб",
                MobileNdsRate.Rate20 => ("в т.ч. НДС 20% " + NdsHelpers.GetNdsPartText(ndsSumWithoutHasNoNds, NdsRate.Value)) + " руб",
                _ => string.Empty
            };

            return startText + ndsText;
        }

        /// <summary>
        /// Lists every distinct rate; a confirmed choice updates NdsRate and rebuilds the purpose
        /// suffix.
        /// </summary>
        public async Task<IActionResult> ChangeNds()
        {
            var data = new ComboboxViewModelInputData<MobileNdsRate>()
            {
                Title = "НДС",
                Items = EnumHelpers.GetAllValues<MobileNdsRate>().Distinct().WrapToComboboxDataWrapDictionary(NdsRate ?? (MobileNdsRate)255)
            };
            return await comboboxHelper.GoToCombobox(data, data =>
            {
                if (!data.NeedSave) return;
                NdsRate = data.SelectedValue;
                SetNdsTextInPurposeIfNeed();
            });
        }

        /// <summary>
        /// The picker opens with an empty current value. Choosing a contractor stores its id and
        /// picks its default open account; clearing the choice resets both ids. After a first save
        /// attempt the rules re-run so error marks follow the change.
        /// </summary>
        public IActionResult ChangeContractor()
        {
            return this.GoToAutocomplete(new AutocompleteViewModelInputData<ContractorAutocompleteItem>
            {
                Title = "Контрагент",
                Placeholder = "Название или ИНН",
                CurrentValue = new ContractorAutocompleteItem
                {
                    ContractorId = null,
                    ContractorName = ""
                },
                Source = contractorAutocompleteSource,
                OnlySelect = true
            }, data =>
            {
                if (data is {NeedSave: true})
                {
                    if (data.SelectedValue?.ContractorId != null)
                    {
                        PlannedPayment.ContractorId = data.SelectedValue.ContractorId;
                        SetDefaultContractorBankAccount();
                    }
                    else
                    {
                        PlannedPayment.ContractorId = null;
                        PlannedPayment.ContractorBankAccountId = null;
                    }

                    if (SaveTried)
                        validation.ValidateAll();
                }
            });
        }

        /// <summary>
        /// Open accounts come first by default flag, then by creation time.
        /// </summary>
        public async Task<IActionResult> ChangeContractorBankAccount()
        {
            var bankAccounts = GetCurrentContractorBankAccounts();

            // With no open accounts, the user is sent to create one, and the default is picked
            // again on return.
            if (bankAccounts.IsEmpty())
            {
                return GoToModal<EditContractorBankAccountViewModel, EditContractorBankAccountViewModel.InputData>(new EditContractorBankAccountViewModel.InputData(CurrentContractor), o =>
                {
                    SetDefaultContractorBankAccount();
                });
            }
            else
            {
                // Accounts are matched to the current selection by contractor and account number
                // rather than by id.
                var data = new ComboboxViewModelInputData<ContractorBankAccount>
                {
                    Title = "Расчётный счёт контрагента",
                    Items = bankAccounts.WrapToComboboxDataWrapDictionary(ContractorBankAccount,
                        (x, y) => x.ContractorId == y.ContractorId && x.AccountNumber == y.AccountNumber)
                };
                return await comboboxHelper.GoToCombobox(data, data =>
                {
                    if (data.NeedSave)
                        ContractorBankAccount = data.SelectedValue;
                });
            }
        }

        public static string ContractorRequisitesError = "Не заполнены реквизиты контрагента";

        /// <summary>
        /// Rules are keyed by property expressions; Save asserts them all, and ChangeContractor and
        /// ReloadContractorData re-run them.
        /// </summary>
        public void Define(ValidationRules validationRules)
        {
            // The budget recipient error is reported on the contractor field, with a generic
            // message.
            validationRules.Add(() => ContractorName, (string contractor) =>
            {
                if (contractor.IsNotFilled())
                    return ValidationResult.Error("Укажите контрагента");

                if (ShowPaymentIsTowardsBudgetOrganizationError)
                    return ValidationResult.Error("Проверьте поля с ошибками");

                return ValidationResult.Success();
            });

            validationRules.Add(() => ContractorBankAccountText, (string bankAccount) =>
            {
                if (bankAccount.IsNotFilled())
                    return ValidationResult.Error("Укажите расчётный счёт контрагента");

                return ValidationResult.Success();
            });

            validationRules.Add(() => Sum, new NonZeroValidator("Укажите сумму"));

            // Passes whenever the field is hidden; otherwise a null or zero value fails.
            validationRules.Add(() => UsnSum, usnSum =>
            {
                if (!ShowUsnSum)
                    return ValidationResult.Success();

                if (UsnSum != null && UsnSum != 0)
                    return ValidationResult.Success();

                return ValidationResult.Error("Укажите сумму УСН");
            });

            validationRules.Add(() => NdsText, (string nds) =>
            {
                if (nds.IsNotFilled())
                    return ValidationResult.Error("Укажите НДС");

                return ValidationResult.Success();
            });

            // Compares against DateTimeHelpers.Today, not dateTimeService, and only for new
            // payments, so an edited payment may keep a past date.
            validationRules.Add(() => DateText, (string bankAccount) =>
            {
                if (PlannedPayment.Date < DateTimeHelpers.Today && IsNewPlannedPayment)
                    return ValidationResult.Error("Укажите дату не из прошлого");

                return ValidationResult.Success();
            });


            // Besides returning a result, this rule sets the hint text and colour under the
            // purpose field. The checks run in order: a chosen VAT rate must be mentioned with
            // "НДС"; the purpose without the generated suffix must not be empty when the hint has
            // a validation message; and when the hint's IsFilledTemplate is false, the purpose
            // must no longer contain the template. A pass restores the neutral hint.
            validationRules.Add(() => Purpose, (string purpose) =>
            {
                if (NdsRate != null)
                    if (!purpose.Contains("НДС"))
                    {
                        PurposeBottomHintIsRed = true;
                        PurposeBottomHintText = "Укажите информацию о НДС в назначении платежа";
                        return ValidationResult.Error("Проверьте назначение платежа");
                    }

                if (CurrentOperationTypeHint != null)
                {
                    string userText = OldNdsPurposeText.IsFilled() ? purpose.Replace(OldNdsPurposeText, "").TrimSafe() : purpose.TrimSafe();

                    if (userText.IsNotFilled() && CurrentOperationTypeHint.ValidationMessage.IsFilled())
                    {
                        PurposeBottomHintText = CurrentOperationTypeHint.ValidationMessage;
                        PurposeBottomHintIsRed = true;
                        return ValidationResult.Error("Проверьте назначение платежа");
                    }

                    if (userText.IsFilled() && !CurrentOperationTypeHint.IsFilledTemplate && CurrentOperationTypeHint.Template.IsFilled() &&
                        purpose.Contains(CurrentOperationTypeHint.Template))
                    {
                        PurposeBottomHintIsRed = true;
                        PurposeBottomHintText = CurrentOperationTypeHint.ValidationMessage;
                        return ValidationResult.Error("Проверьте назначение платежа");
                    }
                }

                PurposeBottomHintIsRed = false;
                PurposeBottomHintText = CurrentOperationTypeHint?.Hint;

                return ValidationResult.Success();
            });
        }

        /// <summary>
        /// The two Android flags split the same hint by whether it is in its red error state.
        /// </summary>
        public bool ShowPurposeBottomHintText => PurposeBottomHintText.IsFilled();

        public bool ShowPurposeBottomHintTextAndroidNoError => ShowPurposeBottomHintText && !PurposeBottomHintIsRed;

        public bool ShowPurposeBottomHintTextAndroidWithError => ShowPurposeBottomHintText && PurposeBottomHintIsRed;

        /// <summary>
        /// Requires a resolved contractor, since it reads CurrentContractor.Id.
        /// </summary>
        public IActionResult EditContractor()
        {
            NeedReload = true;
            
            return GoToFullscreen<EditContractorViewModel, EditContractorViewModel.InputData>(
                new EditContractorViewModel.InputData(CurrentContractor.Id, EditContractorViewModel.ScreenMode.FromSimpleDocumentOrPlannedPayment),
                ScreenHistory.Push);
        }

        /// <summary>
        /// Dropping the cache makes CurrentContractor reload the edited contractor, and
        /// re-validating refreshes requisite and budget errors.
        /// </summary>
        public void ReloadContractorData()
        {
            NeedReload = false;
            
            currentContractor = null;
            validation.ValidateAll();
        }

        /// <summary>
        /// Chooses the open account flagged IsDefault, then the earliest Created, and clears the id
        /// when there is none; ContractorId must be set here because .Value is read.
        /// </summary>
        private void SetDefaultContractorBankAccount()
        {
            var bankAccounts = organizationScope.Select<ContractorBankAccount>().Where(x => x.ContractorId == PlannedPayment.ContractorId.Value && !x.Closed).ToArray();

            if (bankAccounts.Any())
                PlannedPayment.ContractorBankAccountId = bankAccounts.OrderByDescending(x => x.IsDefault).ThenBy(x => x.Created).First().Id;
            else
                PlannedPayment.ContractorBankAccountId = null;
        }

        private ContractorBankAccount[] GetCurrentContractorBankAccounts()
        {
            return organizationScope.Select<ContractorBankAccount>().Where(x => !x.Closed && x.ContractorId == PlannedPayment.ContractorId)
                .OrderByDescending(x => x.IsDefault)
                .ThenBy(x => x.Created)
                .ToArray();
        }

        /// <summary>
        /// A payment counts as going to a budget organization when the contractor's account matches
        /// a budget account pattern and no Kbk is filled in.
        /// </summary>
        private bool PaymentIsTowardsBudgetOrganization()
        {
            var hasKbk = PlannedPayment.Kbk.IsFilled();

            var contractorIsBudgetOrganization = CurrentContractor != null &&
                ContractorBankAccount != null &&
                GetIsPaymentTowardsBudgetOrganization(ContractorBankAccount.AccountNumber);

            return !hasKbk && contractorIsBudgetOrganization;
        }

        /// <summary>
        /// Classifies the account number by prefix, and for some prefixes also by the 14th
        /// character (index 13). A number starting "40601" whose 14th character is '1' matches,
        /// while the same prefix with '5' there does not. Numbers shorter than 14 characters never
        /// pass the character check.
        /// </summary>
        private bool GetIsPaymentTowardsBudgetOrganization(string accountNumber)
        {
            bool digit14IsEqualTo(char expected)
            {
                return accountNumber.Length >= 14 && accountNumber[13] == expected;
            }

            // An empty number cannot be classified and counts as not budget.
            if (accountNumber.IsNotFilled())
                return false;

            if (accountNumber.StartsWith("40101") || // Счёт Банка России
                accountNumber.StartsWith("40101") || // Счёт федерального казначейства
                accountNumber.StartsWith("40302"))   // Счёт внебюджетных фондов
                return true;

            // Счета органов управления:
            if (accountNumber.StartsWith("40501") && digit14IsEqualTo('2') || // местной администрации
                accountNumber.StartsWith("40601") && digit14IsEqualTo('1') || // сельского поселения
                accountNumber.StartsWith("40601") && digit14IsEqualTo('3') || // внутригородского муниципального образования
                accountNumber.StartsWith("40701") && digit14IsEqualTo('1') || // городского поселения
                accountNumber.StartsWith("40701") && digit14IsEqualTo('3'))   // муниципального района
                return true;

            // Счета третьих лиц, открытые в территориальном органе ФК
            if (accountNumber.StartsWith("40503") && digit14IsEqualTo('4') || // Для местной администрации
                accountNumber.StartsWith("40603") && digit14IsEqualTo('4') || // Для сельского поселения
                accountNumber.StartsWith("40703") && digit14IsEqualTo('4'))   // Для муниципалного района
                return true;

            // Счета госсструктур, открытые в кредитной организации
            if (accountNumber.StartsWith("404") || // Для бюджетных средств (крайне распространённый счёт)
                accountNumber.StartsWith("03100") ||
                accountNumber.StartsWith("03212") || // Для средств Пенсионного фонда
                accountNumber.StartsWith("03222") || // Для средств ФФОМС
                accountNumber.StartsWith("03232") || // Для средств ТФОМС
                accountNumber.StartsWith("03242") || // Для средств ФСС
                accountNumber.StartsWith("03252") || // Для средств ФНС
                accountNumber.StartsWith("03262") || 
                accountNumber.StartsWith("03272") || 
                accountNumber.StartsWith("03214") || // Для средств Фонда соцстраха
                accountNumber.StartsWith("03254") || // Для средств ПФР и ФСС
                accountNumber.StartsWith("03224") || // Для средств ФСС и ТФОМС
                accountNumber.StartsWith("03225") || // Для средств ФФОМС и ТФОМС
                accountNumber.StartsWith("03234") || 
                accountNumber.StartsWith("03235") || 
                accountNumber.StartsWith("03241") || 
                accountNumber.StartsWith("03251") || 
                accountNumber.StartsWith("03261") || 
                accountNumber.StartsWith("03271"))
                return true;

            return false;
        }
    }
}
