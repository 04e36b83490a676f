/*
 * Lets the user replace closed contractor bank accounts on planned payments before they are paid.
 * Init builds one cell per payment, and every cell starts as closed. SelectBankAccount opens a
 * combobox of that contractor's accounts and writes the choice into both the cell and its
 * PlannedPayment. The save button becomes enabled only when no cell is still closed. GoToPayAsync
 * then persists every payment and hands the stored payments to the payment flow. Init must run
 * first, because Items and paymentsToPayIds are set only there.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.Modals.Combobox;
using Kontur.Elba.Mobile.Core.Business.PlannedPayments;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.UI;

namespace Kontur.Elba.Mobile.Core.Business.Contractors
{
    public class ContractorBankAccountValidationViewModel :
        ElbaViewModel,
        IInitableModel<ContractorBankAccountValidationViewModel.InitData>
    {
        private readonly PlannedPaymentHelper plannedPaymentHelper;
        private readonly OrganizationScope organizationScope;
        private readonly IGoToComboboxHelper goToComboboxHelper;
        private readonly IUiThread uiThread;
        /// <summary>
        /// These ids can cover more payments than Items does, and they are reloaded from storage in
        /// GoToPayAsync.
        /// </summary>
        private Guid[] paymentsToPayIds;

        public ContractorBankAccountValidationCellViewData[] Items { get; set; }
        public bool ShowExtendedInfo { get; set; }
        public bool ShowHints => !ShowExtendedInfo;

        /// <summary>
        /// The button is disabled before Init, while Items is null. An empty Items array enables
        /// it, because All is true on an empty sequence.
        /// </summary>
        public bool SaveButtonEnabled =>
            Items != null && Items.All(x => !x.IsClosed);

        public string Error
        {
            get
            {
                // The error text appears only in extended mode, and only while at least one cell
                // still holds a closed account.
                if (!ShowExtendedInfo || SaveButtonEnabled)
                    return null;

                return "Указан закрытый расчётный счёт контрагента.\nВыберите другой или добавьте открытый";
            }
        }

        public ContractorBankAccountValidationViewModel(PlannedPaymentHelper plannedPaymentHelper,
            OrganizationScope organizationScope, IGoToComboboxHelper goToComboboxHelper, IUiThread uiThread)
        {
            this.plannedPaymentHelper = plannedPaymentHelper;
            this.organizationScope = organizationScope;
            this.goToComboboxHelper = goToComboboxHelper;
            this.uiThread = uiThread;
        }

        public void Init(InitData data)
        {
            paymentsToPayIds = data.PaymentsToPayIds;
            ShowExtendedInfo = data.ShowExtendedInfo;
            Title = ShowExtendedInfo ? "Платёжки" : "Расчётный счёт";
            var contractors = plannedPaymentHelper.GetContractors(data.PaymentsWithClosedBankAccounts);
            var bankAccounts = plannedPaymentHelper.GetContractorBankAccounts(data.PaymentsWithClosedBankAccounts);
            // Each cell starts with IsClosed true, because the input is the set of payments whose
            // accounts are closed. A payment without an account id gets a null BankAccount.
            Items = data.PaymentsWithClosedBankAccounts.Select(x => new ContractorBankAccountValidationCellViewData
            {
                PlannedPayment = x,
                ContractorName = PlannedPaymentHelper.GetContractorName(x, contractors),
                PlanedPaymentName = PlannedPaymentHelper.GetDescription(x),
                ShowAdditionalPlannedPaymentInfo = ShowExtendedInfo,
                BankAccount = x.ContractorBankAccountId == null ? null : bankAccounts[x.ContractorBankAccountId.Value],
                BankAccountTitle = PlannedPaymentHelper.GetBankAccountTitle(x, bankAccounts),
                IsClosed = true
            }).ToArray();
        }

        public async Task<IActionResult> SelectBankAccount(ContractorBankAccountValidationCellViewData cellViewData)
        {
            // Requires the payment to have a ContractorId, since .Value throws on null. The
            // default account is listed first, and the rest follow by creation time.
            var bankAccounts = organizationScope.Select<ContractorBankAccount>()
                .Where(x => x.ContractorId == cellViewData.PlannedPayment.ContractorId.Value)
                .OrderByDescending(x => x.IsDefault)
                .ThenBy(x => x.Created)
                .ToArray();
            // The cell's current account is preselected by matching on Id.
            var inputData =
                new ComboboxViewModelInputData<ContractorBankAccount>
                {
                    Title = "Выбор счёта",
                    Items = ComboboxDataWrapHelpers.WrapToComboboxDataWrapDictionary(bankAccounts,
                        cellViewData.BankAccount, (x, y) => x.Id == y.Id)
                };
            return await goToComboboxHelper.GoToCombobox<ContractorBankAccount>(inputData, output =>
            {
                // If the user picks another closed account, IsClosed stays true and saving remains
                // blocked.
                if (output.NeedSave)
                {
                    var bankAccount = output.SelectedValue;
                    cellViewData.IsClosed = bankAccount.Closed;
                    cellViewData.BankAccount = bankAccount;
                    cellViewData.BankAccountTitle = bankAccount.ToShortTitle();
                    // This changes only the PlannedPayment in memory; it is written to storage in
                    // GoToPayAsync.
                    cellViewData.PlannedPayment.ContractorBankAccountId = bankAccount.Id;
                    // Asks the cell's view to refresh through uiThread after its fields change.
                    uiThread.Invoke(cellViewData.OnUpdateView);
                }
            });
        }

        public async Task<IActionResult> GoToPayAsync()
        {
            // Every payment is saved, changed or not, so that the reload below sees the chosen
            // accounts.
            foreach (var viewData in Items)
            {
                organizationScope.Save(viewData.PlannedPayment);
            }

            // Payments are reread by id from storage rather than taken from Items, so the list
            // also covers ids that have no cell.
            var payments = organizationScope.SelectByIdArray<PlannedPayment>(paymentsToPayIds);
            return await plannedPaymentHelper.GoToPay(true, payments);
        }

        public class InitData
        {
            public PlannedPayment[] PaymentsWithClosedBankAccounts { get; set; }
            public Guid[] PaymentsToPayIds { get; set; }
            public bool ShowExtendedInfo { get; set; }
        }
    }

    /// <summary>
    /// OnUpdateView is a plain field that the cell's view sets, and SelectBankAccount calls it
    /// after a new account is chosen.
    /// </summary>
    public class ContractorBankAccountValidationCellViewData
    {
        public Action OnUpdateView;
        public bool ShowAdditionalPlannedPaymentInfo { get; set; }
        public string ContractorName { get; set; }
        public string PlanedPaymentName { get; set; }
        public PlannedPayment PlannedPayment { get; set; }
        public ContractorBankAccount BankAccount { get; set; }
        public string BankAccountTitle { get; set; }
        public bool IsClosed { get; set; }
    }
}
