/*
 * Backs the detail screen for one contractor. Init loads the contractor by id, then its bank
 * accounts and its group. Reinit rebuilds the group choices and the latest reconciliation act.
 * LoadDataAsync later fills the four button captions with document counts and money totals. The
 * remaining public methods return action results that open other screens or modals, and several of
 * their callbacks reload bank accounts or regroup the contractor. Init must run first, because
 * nearly every member reads Contractor, which stays unset until then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kontur.Elba.Mobile.Core.Api.Contractors;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.Business.Groups;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.Business.Modals.Combobox;
using Kontur.Elba.Mobile.Core.Business.Reconciliation;
using Kontur.Elba.Mobile.Core.Business.Requisites;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.BankAccounts;
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.BankAccounts;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Contractors;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;
using System.Threading.Tasks;
using System.Threading;
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.DomainModel.Groups;
using GroupRepository = Kontur.Elba.Mobile.Core.Business.Groups.GroupRepository;
using GroupType = Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.MobileGroupType;
using GroupMappingType = Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.MobileGroupType;
using TariffLevel = Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.MobileTariffLevel;

namespace Kontur.Elba.Mobile.Core.Business.Contractors
{
    /// <summary>
    /// Implements IInitableModel so the screen passes an InitData to Init, and IAsynchronousModel
    /// so LoadDataAsync can run after the screen is built.
    /// </summary>
    public class DetailContractorViewModel : BaseContractorViewModel, IInitableModel<DetailContractorViewModel.InitData>, IAsynchronousModel
    {
        private readonly OrganizationScope organizationScope;
        private readonly ContractorService contractorService;
        private readonly ContractorRepository contractorRepository;
        private readonly GroupRepository groupRepository;
        private readonly ContractorUpdatedMarker contractorUpdatedMarker;
        private readonly IGoToComboboxHelper comboboxHelper;
        private readonly IDialogs dialogs;
        /// <summary>
        /// Used for per-action events such as adding or deleting bank accounts, comments and the
        /// contractor; unlike SendAnalytics, these calls carry no organization id.
        /// </summary>
        private readonly OfflineAnalytics offlineAnalitics;
        private readonly KdrLineCreateService kdrLineCreateService;
        private readonly DomainModel.Organizations.OrganizationRepository organizationRepository;
        private readonly CreateDocumentService createDocumentService;
        private readonly IScreenNavigator screenNavigator;
        private readonly FilterRepository filterRepository;
        private readonly IContractorsApi contractorsApi;
        private readonly IInstallationHistory installationHistory;
        private readonly IAnalyticsProvider analyticsProvider;
        private readonly ReconciliationDateNavigator reconciliationDateNavigator;
        private readonly AnalyticsSender analyticsSender;
        /// <summary>
        /// Category for events from the create-document and create-money shortcuts; the label is
        /// "document" or "money".
        /// </summary>
        private const string CreateFromContractorStatisticCategory = "CreateFromContractor";
        /// <summary>
        /// Category used only by SendAnalytics, which labels each event with the current
        /// organization id.
        /// </summary>
        private const string analyticsCategory = "ContractorPageActions";

        /// <summary>
        /// The implicit conversion from Guid lets callers pass a bare contractor id wherever an
        /// InitData is expected.
        /// </summary>
        public struct InitData
        {
            public System.Guid ContractorId { get; set; }

            public static implicit operator InitData(System.Guid id)
            {
                return new InitData
                {
                    ContractorId = id
                };
            }
        }

        /// <summary>
        /// Reads Contractor, so the title is only available after Init has set it.
        /// </summary>
        public override string Title => Contractor.GetShortName();

        public Core.Business.Requisites.BankAccountViewData[] BankAccountsViews { get; private set; }
        /// <summary>
        /// Depends on LoadBankAccounts having assigned the array, which first happens inside Init.
        /// </summary>
        public bool ShowBankAccountsView => BankAccountsViews.Length > 0;
        /// <summary>
        /// Filled by Reinit; the first element is always contractorGroupItemEmpty, followed by the
        /// groups sorted by name. ChangeGroup looks up the current group's name here.
        /// </summary>
        private ContractorGroupItemForComboboxSelector[] contractorGroups { get; set; }

        public string BankAccountsTitle => BankAccountHelpers.GetBankAccountsTitlePlural(BankAccountsViews.Length);

        /// <summary>
        /// The contractor's current group, or null for "no group"; set by Init and by the
        /// ChangeGroup callback, and read by GroupName.
        /// </summary>
        private Core.DomainModel.Groups.Group group { get; set; }

        /// <summary>
        /// Comments already excludes deleted entries, so this is true only when at least one
        /// non-deleted comment exists.
        /// </summary>
        public bool ShowComments => !Comments.IsEmpty() && Contractor.Comments.Any();
        public bool ShowContacts => !Contacts.IsEmpty();
        /// <summary>
        /// Set once in the constructor: it is false in a manager context, and it also decides
        /// whether LoadDataAsync computes the money totals at all.
        /// </summary>
        public bool ShowGoToKdrLinesBlock { get; }

        public ReconciliationActViewData LastReconciliationActView { get; private set; }
        /// <summary>
        /// Recomputed on every read, so a comment appended or deleted through contractorRepository
        /// shows up here without a reload.
        /// </summary>
        public MobileContractorComment[] Comments => Contractor.Comments
            .Where(comment => comment.StateComment != StateComment.Deleted)
            .ToArray();

        /// <summary>
        /// lastReconciliationAct is assigned in Reinit, so this flag reflects the state as of the
        /// last Init or Reinit call.
        /// </summary>
        public bool ShowOldReconciliationActsBlock => lastReconciliationAct != null;

        private Core.DomainModel.ReconciliationAct.ReconciliationAct lastReconciliationAct { get; set; }
        /// <summary>
        /// These initial captions remain until LoadDataAsync replaces them; the two money captions
        /// change only when ShowGoToKdrLinesBlock is true.
        /// </summary>
        public string MoneyIncomingButtonText { get; set; } = "Поступления";
        public string MoneyOutcomingButtonText { get; set; } = "Списания";
        public string DocumentOutcomingButtonText { get; set; } = "Исходящие";
        public string DocumentIncomingButtonText { get; set; } = "Входящие";

        /// <summary>
        /// One shared instance with a null id, standing for "no group". Reinit prepends it to
        /// contractorGroups, and ChangeGroup uses it as the selection when the contractor has no
        /// group mapping.
        /// </summary>
        private readonly ContractorGroupItemForComboboxSelector contractorGroupItemEmpty =
            new ContractorGroupItemForComboboxSelector(new ContractorGroupItem(null, "Без группы"));

        public DetailContractorViewModel(
            OrganizationScope organizationScope,
            ContractorService contractorService,
            ContractorRepository contractorRepository,
            GroupRepository groupRepository,
            ContractorUpdatedMarker contractorUpdatedMarker,
            OfflineAnalytics offlineAnalitics,
            IGoToComboboxHelper comboboxHelper,
            IDialogs dialogs,
            KdrLineCreateService kdrLineCreateService,
            CreateDocumentService createDocumentService,
            IScreenNavigator screenNavigator,
            FilterRepository filterRepository,
            IAbonentContext abonentContext,
            DomainModel.Organizations.OrganizationRepository organizationRepository,
            IContractorsApi contractorsApi,
            IInstallationHistory installationHistory,
            IAnalyticsProvider analyticsProvider,
            ReconciliationDateNavigator reconciliationDateNavigator,
            AnalyticsSender analyticsSender
        )

        {
            this.createDocumentService = createDocumentService;
            this.organizationRepository = organizationRepository;
            this.screenNavigator = screenNavigator;
            this.filterRepository = filterRepository;
            this.contractorsApi = contractorsApi;
            this.installationHistory = installationHistory;
            this.analyticsProvider = analyticsProvider;
            this.reconciliationDateNavigator = reconciliationDateNavigator;
            this.analyticsSender = analyticsSender;
            this.kdrLineCreateService = kdrLineCreateService;
            this.organizationScope = organizationScope;
            this.contractorService = contractorService;
            this.contractorRepository = contractorRepository;
            this.groupRepository = groupRepository;
            this.contractorUpdatedMarker = contractorUpdatedMarker;
            this.offlineAnalitics = offlineAnalitics;
            this.comboboxHelper = comboboxHelper;
            this.dialogs = dialogs;

            // Evaluated once here and never updated for the life of this view model.
            ShowGoToKdrLinesBlock = !ContextHelpers.IsManager(abonentContext);
        }

        public string GroupName => group == null ? "Без группы" : group.Name;

        /// <summary>
        /// Reads lastReconciliationAct.Id, so it is only valid when ShowOldReconciliationActsBlock
        /// is true, which means Reinit found at least one act.
        /// </summary>
        public IActionResult GoToLastReconciliationAct()
        {
            return GoTo<DetailReconciliationActViewModel, Guid>(
                lastReconciliationAct.Id,
                ScreenHistory.Push
            );
        }

        public IActionResult GoToReconciliationList()
        {
            return GoTo<ReconciliationActListViewModel, Guid>(Contractor.Id, ScreenHistory.Push);
        }

        public IActionResult GoToCreateReconciliation()
        {
            return reconciliationDateNavigator.Create(Contractor.Id, false, false);
        }

        /// <summary>
        /// If the organization may not use the check, returns the payment alert instead. Otherwise
        /// it shows a wait window whose action requests the URL from the API and stores it in
        /// focusUrl through the closure, and opens that URL once the window closes.
        /// </summary>
        public async Task<IActionResult> GoToFocus()
        {
            if (!CanGoToFocus())
            {
                return await dialogs
                    .NewAlert()
                    .SetMessage("Оплатите тариф «Бизнес» или «Премиум», чтобы проверить контрагента.")
                    .ShowAsync();
            }

            var focusUrl = "";

            await dialogs.NewWaitWindow()
                .SetWaitText("Получаем ссылку")
                .SetAction(
                    async () =>
                    {
                        focusUrl = await contractorsApi.GetFocusUrl(Contractor.Id);
                    })
                .ShowAsync();

            return new GoToUrlActionResult(focusUrl, true);
        }

        /// <summary>
        /// Demo mode always blocks access. Otherwise the organization must be paid and its tariff
        /// must compare at least as high as Business under the enum's ordering.
        /// </summary>
        private bool CanGoToFocus()
        {
            if (installationHistory.DemoMode) return false;
            var organization = organizationRepository.Get();
            return organization.Paid && organization.TariffLevel >= TariffLevel.Business;
        }

        /// <summary>
        /// Throws EntityNotFoundException when the id is missing locally. Bank accounts load before
        /// the group lookup, and Reinit runs last because it also filters by Contractor.Id.
        /// </summary>
        public void Init(InitData data)
        {
            Contractor = organizationScope.GetByIdOrDefault<Contractor>(data.ContractorId);

            if (Contractor == null)
            {
                throw new EntityNotFoundException("Контрагент был удален на сервере");
            }

            LoadBankAccounts();
            // Takes the first contractor-type mapping for this contractor; if there is none, or
            // its GroupId is null, group stays null and GroupName shows "Без группы".
            var groupMapping = organizationScope.Select<GroupMapping>()
                .Where(x => x.Type == GroupMappingType.Contractor && x.EntityId == Contractor.Id).FirstOrDefault();
            if (groupMapping != null)
            {
                if (groupMapping.GroupId.HasValue)
                    group = organizationScope.GetByIdOrDefault<Group>(groupMapping.GroupId.Value);
            }

            Reinit();
        }

        /// <summary>
        /// Incoming money maps to the Debit filter and outgoing money to Credit.
        /// </summary>
        public IActionResult GoToKdrLineListIncoming()
        {
            return GoToKdrLineList(KdrLineIncomingFilterType.Debit);
        }

        public IActionResult GoToKdrLineListOutcoming()
        {
            return GoToKdrLineList(KdrLineIncomingFilterType.Credit);
        }

        /// <summary>
        /// Writes a fresh filter limited to this contractor and the given type into
        /// filterRepository, then switches to the KDR line list tab, which is expected to read it.
        /// NoActionResult is returned because screenNavigator has already performed the navigation.
        /// </summary>
        private IActionResult GoToKdrLineList(KdrLineIncomingFilterType type)
        {
            // The event name ends with the enum's first declared name, for example
            // GoToKdrLineListWithFilter_Debit.
            SendAnalytics("GoToKdrLineListWithFilter_" + type.GetFirstDeclaredName());

            filterRepository.Save(KdrLineListFilterData
                .CreateEmpty()
                .ChangeContractor(Contractor)
                .ChangeType(type));

            screenNavigator.GoToTab(typeof(KdrLineListViewModel));
            return new NoActionResult();
        }

        public IActionResult GoToDocumentsListIncoming()
        {
            // Sets a static field that the documents list reads, so the list opens on the matching
            // tab.
            DocumentsListViewModel.ForceDocumentsListTab = DocumentTabType.Incoming;
            return GoToDocumentsList(DocumentsQuerieMode.Incoming);
        }

        public IActionResult GoToDocumentsListOutcoming()
        {
            DocumentsListViewModel.ForceDocumentsListTab = DocumentTabType.Outcoming;
            return GoToDocumentsList(DocumentsQuerieMode.Outcoming);
        }

        /// <summary>
        /// The mode argument only feeds the analytics event name. Filters for both the incoming and
        /// the outgoing mode are saved with this contractor, so whichever tab the user switches to
        /// is already filtered.
        /// </summary>
        private IActionResult GoToDocumentsList(DocumentsQuerieMode documentsQuerieMode)
        {
            SendAnalytics("GoToDocumentsListWithFilter_" + documentsQuerieMode.ToString());

            filterRepository.Save(DocumentListFilterData
                .CreateEmpty(DocumentsQuerieMode.Incoming)
                .ChangeContractor(Contractor));

            filterRepository.Save(DocumentListFilterData
                .CreateEmpty(DocumentsQuerieMode.Outcoming)
                .ChangeContractor(Contractor));

            screenNavigator.GoToTab(typeof(DocumentsListViewModel));
            return new NoActionResult();
        }

        /// <summary>
        /// Called from Init and again from the ChangeGroup callback, so the group list and the last
        /// act are rebuilt from organizationScope each time.
        /// </summary>
        public void Reinit()
        {
            // Keeps groups of type ContractorOrGeneral, sorts them by name and wraps each for the
            // combobox. Prepending the empty item puts "Без группы" first; for example, groups "B"
            // and "A" become [Без группы, A, B].
            contractorGroups = organizationScope.Select<Group>()
                .Where(x => x.Type == GroupType.ContractorOrGeneral)
                .OrderBy(x => x.Name)
                .ToArray()
                .Select(
                    x =>
                    {
                        return new ContractorGroupItemForComboboxSelector(
                            new ContractorGroupItem(
                                x.Id,
                                x.Name));
                    })
                .Prepend(contractorGroupItemEmpty)
                .ToArray();
            // Picks this contractor's act with the latest Created value, or null when there is
            // none; Build is then called with that null.
            lastReconciliationAct = organizationScope
                .Select<Core.DomainModel.ReconciliationAct.ReconciliationAct>()
                .Where(x => x.ContractorId == Contractor.Id)
                .OrderByDescending(x => x.Created)
                .Take(1)
                .FirstOrDefault();
            LastReconciliationActView = ReconciliationListBuilder.Build(lastReconciliationAct);
        }

        /// <summary>
        /// The modal callback ignores its result and always reloads the bank accounts, so a
        /// cancelled edit simply rereads the same data.
        /// </summary>
        public IActionResult AddBankAccount()
        {
            offlineAnalitics.SendEvent("AddContractorBankAccount");

            return GoToModalFullScreen<EditContractorBankAccountViewModel, EditContractorBankAccountViewModel.InputData>(
                new EditContractorBankAccountViewModel.InputData(Contractor),
                (_) =>
                {
                    LoadBankAccounts();
                }
            );
        }

        /// <summary>
        /// Passing the bank account id opens the same editor on an existing account rather than
        /// creating a new one.
        /// </summary>
        public IActionResult EditBankAccount(BankAccountViewData bankAccountViewData)
        {
            offlineAnalitics.SendEvent("EditContractorBankAccount");

            return GoToModalFullScreen<EditContractorBankAccountViewModel, EditContractorBankAccountViewModel.InputData>(
                new EditContractorBankAccountViewModel.InputData(
                    Contractor,
                    bankAccountViewData.BankAccount.Id),
                (_) =>
                {
                    LoadBankAccounts();
                }
            );
        }

        /// <summary>
        /// Loads every account of the contractor, but only non-transit accounts become views. The
        /// full list goes to GetTransitAccountNumber so each view can show its related transit
        /// number. Sorting on !IsDefault places the default account first, because false orders
        /// before true. Ties are broken by Created ascending: a default account created last still
        /// precedes an older non-default one.
        /// </summary>
        private void LoadBankAccounts()
        {
            var bankAccounts = organizationScope.Select<ContractorBankAccount>()
                .Where(x => x.ContractorId == Contractor.Id)
                .ToArray();
            BankAccountsViews = bankAccounts
                .Where(x => x.Type != MobileBankAccountType.Transit)
                .Select(x => new BankAccountViewData
                {
                    BankAccount = x,
                    ShowCurrency = false,
                    TransitAccountNumber = BankAccountHelpers.GetTransitAccountNumber(bankAccounts, x)
                })
                .OrderBy(x => !x.BankAccount.IsDefault)
                .ThenBy(x => x.BankAccount.Created)
                .ToArray();
        }

        /// <summary>
        /// SingleOrDefault requires at most one contractor mapping for this contractor, and Single
        /// requires the mapped group id to appear exactly once in contractorGroups; otherwise these
        /// LINQ calls throw InvalidOperationException. With no mapping, the empty item is
        /// preselected.
        /// </summary>
        public async Task<IActionResult> ChangeGroup()
        {
            offlineAnalitics.SendEvent("ChangeContractorGroup");

            var currentGroup = organizationScope.Select<GroupMapping>()
                .Where(x => x.EntityId == Contractor.Id && x.Type == GroupMappingType.Contractor)
                .SingleOrDefault();

            var currentGroupForCombobox = currentGroup == null
                ? contractorGroupItemEmpty
                : new ContractorGroupItemForComboboxSelector(
                    currentGroup.GroupId,
                    this.contractorGroups.Single(x => x.Id == currentGroup.GroupId).Name);

            var comboboxData = new ComboboxViewModelInputData<ContractorGroupItemForComboboxSelector>()
            {
                Title = "Группы",
                Items = ComboboxDataWrapHelpers.WrapToComboboxDataWrapDictionary<ContractorGroupItemForComboboxSelector>(
                    this.contractorGroups,
                    currentGroupForCombobox)
            };

            // The callback does nothing unless NeedSave is set. It calls Reinit first to refresh
            // the choices, then resolves the selected id to a Group, where a null id means no
            // group, and saves the mapping with that group's id or null.
            return await comboboxHelper.GoToCombobox(comboboxData, data =>
            {
                if (!data.NeedSave)
                    return;

                this.Reinit();

                this.group = data.SelectedValue.Id == null
                    ? null
                    : this.organizationScope.GetByIdOrDefault<Group>(data.SelectedValue.Id.Value);
                groupRepository.MapContractorToGroup(this.Contractor, this.group?.Id);
            });
        }

        /// <summary>
        /// The modal result is cast to CreateContractorCommentViewModel.Result. The comment is
        /// appended only when Success is true; an unsuccessful result leaves the contractor
        /// unchanged.
        /// </summary>
        public IActionResult AddComment()
        {
            offlineAnalitics.SendEvent("AddContractorComment");

            return new GoToModalFullScreenActionResult(
                typeof(CreateContractorCommentViewModel),
                null,
                (data) =>
                {
                    var commentInput = (CreateContractorCommentViewModel.Result)data;
                    if (!commentInput.Success)
                        return;

                    contractorRepository.AppendComment(Contractor, commentInput.CommentText);
                });
        }

        /// <summary>
        /// The analytics event is sent before the confirmation appears, so it counts even when the
        /// user cancels. The comment is deleted only inside the main button's callback.
        /// </summary>
        public async Task<IActionResult> DeleteComment(Guid idComment)
        {
            offlineAnalitics.SendEvent("DeleteContractorComment");

            return await dialogs
                .NewAlert()
                .SetTitle("Удалить заметку о контрагенте?")
                .AsMenuWhenIos(true, false)
                .SetMainButton(new ButtonForAlert("Удалить", () => contractorRepository.DeleteComment(Contractor, idComment)))
                .ShowAsync();
        }

        /// <summary>
        /// A null contact id in the tuple opens the contact editor for a new contact; OpenContact
        /// passes an existing contact's id instead.
        /// </summary>
        public IActionResult AddContact()
        {
            return GoToFullscreen<EditContractorContactViewModel, (Guid, Guid?)>(
                (Contractor.Id, null),
                ScreenHistory.Push);
        }

        public IActionResult OpenContact(MobileContractorContact contact)
        {
            return GoToFullscreen<DetailContractorContactViewModel, (Guid, Guid?)>(
                (Contractor.Id, contact.Id),
                ScreenHistory.Push);
        }

        /// <summary>
        /// Records the event, then delegates with this contractor's id so the new document starts
        /// with it; the fourth argument is passed as null.
        /// </summary>
        public async Task<IActionResult> GoToCreateDocument(
            MobileDocumentType documentType,
            Action onErrorCallback
        )
        {
            analyticsSender.Send(DetailContractorViewModel.CreateFromContractorStatisticCategory, "document");
            return
                await createDocumentService.GoToCreateDocument(
                    documentType,
                    onErrorCallback,
                    Contractor.Id,
                    null);
        }

        /// <summary>
        /// Passes false for incoming money, while CreateOutcomingMoney passes true. Both pre-fill
        /// the new line's filter with this contractor.
        /// </summary>
        public IActionResult CreateIncomingMoney(Action onErrorCallback)
        {
            analyticsSender.Send(DetailContractorViewModel.CreateFromContractorStatisticCategory, "money");
            return kdrLineCreateService.GoToCreateKdrLine(
                false,
                KdrLineListFilterData.CreateEmpty().ChangeContractor(Contractor),
                onErrorCallback);
        }

        public IActionResult CreateOutcomingMoney(Action onErrorCallback)
        {
            analyticsSender.Send(DetailContractorViewModel.CreateFromContractorStatisticCategory, "money");
            return kdrLineCreateService.GoToCreateKdrLine(
                true,
                KdrLineListFilterData.CreateEmpty().ChangeContractor(Contractor),
                onErrorCallback);
        }

        /// <summary>
        /// When CantDelete reports blocking links, an informational alert is returned and no
        /// confirmation is shown. Otherwise DeleteContractorInner runs only if the user confirms.
        /// </summary>
        public async Task<IActionResult> DeleteContractor()
        {
            offlineAnalitics.SendEvent("DeleteContractor");

            if (contractorService.CantDelete(Contractor.Id))
            {
                return new AlertActionResult(
                    "У вас многое связано с этим контрагентом. Чтобы удалить его, перейдите в веб-версию Эльбы.");
            }

            return await dialogs
                .NewAlert()
                .SetTitle("Удалить контрагента?")
                .AsMenuWhenIos(true, false)
                .SetMainButton(new ButtonForAlert("Удалить", DeleteContractorInner))
                .ShowAsync();
        }

        /// <summary>
        /// Sets the updated marker after deletion and before the screen closes.
        /// </summary>
        private IActionResult DeleteContractorInner()
        {
            contractorService.Delete(Contractor);
            contractorUpdatedMarker.SetUpdated();
            return new CloseScreenActionResult();
        }

        /// <summary>
        /// FromDetail tells the edit screen that it was opened from this detail screen.
        /// </summary>
        public IActionResult GoToContractorEdit()
        {
            return new GoToFullscreenActionResult(
                typeof(EditContractorViewModel),
                ScreenHistory.Push,
                new EditContractorViewModel.InputData(
                    Contractor.Id,
                    EditContractorViewModel.ScreenMode.FromDetail));
        }

        /// <summary>
        /// A thin space separates each amount from its currency symbol in the money captions.
        /// </summary>
        private static string UTFThinsp => "\u2009";

        private string CalcSumForButtons(
            string title,
            string stringSpaces,
            Dictionary<string, decimal> sumListByCurrencyCharCode)
        {
            if (sumListByCurrencyCharCode.IsEmpty())
            {
                return title +
                       " " +
                       new decimal(0).FormatMoneyWithCoopeksIfHaveAndSpaces(false) +
                       " ₽";
            }

            var incomeStringBuilder = new System.Text.StringBuilder(title + " ");
            for (var i = 0; i < sumListByCurrencyCharCode.Count; i++)
            {
                var sum = sumListByCurrencyCharCode.ElementAt(i);
                var currencyCharCode = sum.Key;
                var money = sum.Value;
                if (i > 0)
                    incomeStringBuilder.Append(stringSpaces);

                incomeStringBuilder.Append(money.FormatMoneyWithCoopeksIfHaveAndSpaces(false));
                incomeStringBuilder.Append(UTFThinsp);
                incomeStringBuilder.Append(MoneyHelpers.GetCurrencySymbol(currencyCharCode));
                if (i + 1 < sumListByCurrencyCharCode.Count)
                    incomeStringBuilder.Append("\n");
            }

            return incomeStringBuilder.ToString();
        }

        /// <summary>
        /// Awaiting the delay first returns control to the caller before any counting begins.
        /// Cancellation is checked only between steps; a cancel returns NoActionResult and leaves
        /// the later captions unchanged.
        /// </summary>
        public async Task<IActionResult> LoadDataAsync(CancellationToken? cancelation)
        {
            await Task.Delay(1);

            // Counts this contractor's documents whose type is in the incoming type set; the
            // outgoing count below uses the outgoing set in the same way.
            var documentIncomingCount = organizationScope.GetCount<Document>(document => document.ContractorId == Contractor.Id && MobileDocumentTypesIncoming.Types.Contains(document.Type));
            DocumentIncomingButtonText = $"{documentIncomingCount} {StringHelpers.Plural(documentIncomingCount, "входящий", "входящих")}";

            if (cancelation.HasValue)
            {
                if (cancelation.Value.IsCancellationRequested) return await Task.FromResult((IActionResult)new NoActionResult());
            }

            var documentOutcomingCount = organizationScope.GetCount<Document>(document => document.ContractorId == Contractor.Id && MobileDocumentTypesOutgoing.Types.Contains(document.Type));
            DocumentOutcomingButtonText = $"{documentOutcomingCount} {StringHelpers.Plural(documentOutcomingCount, "исходящий", "исходящих")}";

            if (cancelation.HasValue)
            {
                if (cancelation.Value.IsCancellationRequested) return await Task.FromResult((IActionResult)new NoActionResult());
            }

            if (ShowGoToKdrLinesBlock)
            {
                // These are the organization's own accounts, not the contractor's. Their ids link
                // KDR lines to a currency code.
                var bankAccounts = this.organizationScope.Select<BankAccount>().ToArray();

                // false selects non-credit lines as incoming and true selects credit lines as
                // outgoing, matching the isOutcoming comparison with IsCredit.
                var incomeSumsByCurrencyCharCode = CalculateMoneySums(bankAccounts, false);
                var outcomeSumsByCurrencyCharCode = CalculateMoneySums(bankAccounts, true);

                // The two padding strings differ in length because each matches its own caption
                // title.
                this.MoneyOutcomingButtonText = CalcSumForButtons(
                    "Списано",
                    "                 ",
                    outcomeSumsByCurrencyCharCode);
                this.MoneyIncomingButtonText = CalcSumForButtons(
                    "Поступило",
                    "                     ",
                    incomeSumsByCurrencyCharCode);
            }

            return await Task.FromResult((IActionResult)new NoActionResult());
        }

        /// <summary>
        /// Lines with no bank account are totalled under "RUB". Each account's lines are then added
        /// under that account's currency code, so accounts with the same currency accumulate. Only
        /// positive sums create or grow an entry. For example, 100 without an account, 50 on a RUB
        /// account and 0 on a USD account give {"RUB": 150}, with no USD key.
        /// </summary>
        private Dictionary<string, decimal> CalculateMoneySums(BankAccount[] bankAccounts, bool isOutcoming)
        {
            var sumKdrLinesWithoutCurrency = organizationScope.Sum<KdrLine>(
                x => x.BankAccountId == null && x.IsCredit == isOutcoming
                     && x.ContractorId ==
                     this.Contractor.Id);

            var sumListByCurrencyCharCode = new Dictionary<string, decimal>();

            // When no unassigned lines exist, "RUB" is not added here; it can still appear later
            // from a rouble account.
            if (sumKdrLinesWithoutCurrency > 0)
                sumListByCurrencyCharCode.Add("RUB", sumKdrLinesWithoutCurrency);

            foreach (var bankAccount in bankAccounts)
            {
                var currencyCharCode = bankAccount.CurrencyCharCode;
                var sum = organizationScope.Sum<KdrLine>(x => x.BankAccountId == bankAccount.Id
                                                              && x.IsCredit == isOutcoming
                                                              && x.ContractorId == this.Contractor.Id);
                if (sum > 0)
                {
                    if (!sumListByCurrencyCharCode.ContainsKey(currencyCharCode))
                        sumListByCurrencyCharCode.Add(currencyCharCode, 0);
                    sumListByCurrencyCharCode[currencyCharCode] += sum;
                }
            }

            return sumListByCurrencyCharCode;
        }

        /// <summary>
        /// Fetches the organization on every call, so each event carries the current organization
        /// id as its label.
        /// </summary>
        private void SendAnalytics(string action)
        {
            var organization = organizationRepository.Get();
            analyticsProvider.SendEvent(analyticsCategory, action, organization.Id.ToString());
        }
    }
}
