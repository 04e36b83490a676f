/*
 * Drives a modal screen that switches a planned payment between unpaid and paid and sends the
 * change to the server. Init loads the payment from the organization scope and records its
 * starting status. ChangeStatus then edits the in-memory status and, on an unpaid-to-paid switch,
 * prefills number, date and an account for an optional KdrLine entry. Save compares the starting
 * and current status to choose the API request, pulls fresh data and closes the screen.
 * ChangeBankAccount and ChangeDate let the user adjust the prefilled values, and validation runs
 * only while the KdrLine block is shown.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api;
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.Business.Modals.Combobox;
using Kontur.Elba.Mobile.Core.Common;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.DomainModel.BankAccounts;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments;
using System.Linq;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.PlannedPayment;
using Kontur.Elba.Mobile.Core.DomainModel;

namespace Kontur.Elba.Mobile.Core.Business.PlannedPayments
{
    public class PlannedPaymentChangeStatusViewModel : ElbaViewModel, IInitableModel<Guid>, IModalPage, IDefineValidation
    {
        public override string Title
        {
            get { return "Статус"; }
        }

        /// <summary>
        /// Set by Init; the status properties and most methods dereference it, so Init must run
        /// before any of them.
        /// </summary>
        private PlannedPayment PlannedPayment { get; set; }

        public bool IsUnpaid
        {
            get { return PlannedPayment.Status == MobilePlannedPaymentStatus.Unpaid; }
        }

        public bool IsPaid
        {
            get { return PlannedPayment.Status == MobilePlannedPaymentStatus.Paid; }
        }

        /// <summary>
        /// Turned on only in ChangeStatus, when moving to Paid from an unpaid start and an account
        /// is found; reset to false on every real status change.
        /// </summary>
        public bool ShowCreateKdrLineCheckbox { get; private set; }
        public bool CreateKdrLineCheckboxValue { get; set; }

        /// <summary>
        /// True only when the checkbox is offered and ticked; Save runs validation only in this
        /// case.
        /// </summary>
        public bool ShowCreateKdrLineBlock
        {
            get { return ShowCreateKdrLineCheckbox && CreateKdrLineCheckboxValue; }
        }

        public string Number { get; set; }
        /// <summary>
        /// Starts as today in the constructor and is reset to today on each unpaid-to-paid switch;
        /// ChangeDate may override it.
        /// </summary>
        private DateTime Date { get; set; }
        private BankAccount BankAccount { get; set; }

        /// <summary>
        /// Gives an empty string rather than null when no account is chosen.
        /// </summary>
        public string BankAccountText
        {
            get
            {
                if (BankAccount != null)
                {
                    return BankAccount.ToShortTitle();
                }
                return "";
            }
        }

        public string DateText => DateTimeHelpers.FormatAsDateAndMonthAndOptionalYear(Date, false);

        /// <summary>
        /// Snapshot of the status at Init; ChangeStatus edits PlannedPayment.Status in place, so
        /// Save needs this to know what actually changed.
        /// </summary>
        private MobilePlannedPaymentStatus OldStatus { get; set; }

        private readonly OrganizationScope organizationScope;
        private readonly IDialogs dialogs;
        private readonly IGoToComboboxHelper comboboxHelper;
        private readonly IPlannedPaymentApi plannedPaymentApi;
        private readonly WaitWindowHelper waitWindowHelper;
        private readonly IServer server;
        private readonly KdrLineCreateService kdrLineCreateService;
        private readonly ExceptionsHandler exceptionsHandler;
        private readonly PlannedPaymentHelper plannedPaymentHelper;
        private readonly ICurrentDateService currentDateService;

        public PlannedPaymentChangeStatusViewModel(
            OrganizationScope organizationScope,
            IDialogs dialogs,
            IGoToComboboxHelper comboboxHelper,
            IPlannedPaymentApi plannedPaymentApi,
            WaitWindowHelper waitWindowHelper,
            IServer server,
            KdrLineCreateService kdrLineCreateService,
            ExceptionsHandler exceptionsHandler,
            PlannedPaymentHelper plannedPaymentHelper,
            ICurrentDateService currentDateService)
        {
            this.organizationScope = organizationScope;
            this.dialogs = dialogs;
            this.comboboxHelper = comboboxHelper;
            this.plannedPaymentApi = plannedPaymentApi;
            this.waitWindowHelper = waitWindowHelper;
            this.server = server;
            this.kdrLineCreateService = kdrLineCreateService;
            this.exceptionsHandler = exceptionsHandler;
            this.plannedPaymentHelper = plannedPaymentHelper;
            this.currentDateService = currentDateService;
            Date = currentDateService.Today();
        }

        public void Init(Guid plannedPaymentId)
        {
            // Null means the payment is not in the local scope; throwing stops the screen from
            // working on a missing entity.
            PlannedPayment = organizationScope.GetByIdOrDefault<PlannedPayment>(plannedPaymentId);
            if (PlannedPayment == null)
                throw new EntityNotFoundException("Платёжка была удалена на сервере");

            OldStatus = PlannedPayment.Status;
        }

        public async Task<IActionResult> ChangeStatus(MobilePlannedPaymentStatus newStatus)
        {
            // Picking the current status again does nothing, e.g. choosing Paid on a payment
            // already marked Paid.
            if (PlannedPayment.Status == newStatus)
                return new NoActionResult();

            // Hides the KdrLine option first; only the Paid branch below can turn it back on.
            ShowCreateKdrLineCheckbox = false;
            switch (newStatus)
            {
                case MobilePlannedPaymentStatus.Unpaid:
                    // With a linked KdrLine the local status is left unchanged: the first two
                    // alert buttons call MakeUnpaid directly, which sends the request and closes
                    // without going through Save, and the third returns with no change.
                    if (PlannedPayment.KDRLineId.HasValue)
                        return await dialogs.NewAlert()
                                            .SetMessage("С этой платёжкой связано списание")
                                            .SetMainButton(new ButtonForAlert("Удалить списание", async () => await MakeUnpaid(true)), true)
                                            .SetSecondButton(new ButtonForAlert("Оставить списание", async () => await MakeUnpaid(false)))
                                            .SetHideButton(new ButtonForAlert("Не менять статус", () => new NoActionResult()), false)
                                            .ShowAsync();

                    // No linked line, so only the local status changes here; Save later sends
                    // MakeUnpaid(false) if the starting status was Paid.
                    PlannedPayment.Status = MobilePlannedPaymentStatus.Unpaid;
                    break;
                case MobilePlannedPaymentStatus.Paid:
                    PlannedPayment.Status = MobilePlannedPaymentStatus.Paid;

                    // Prefill only when the payment started unpaid; going Paid to Unpaid and back
                    // to Paid needs no new data, because Save sends nothing when start and end
                    // status match.
                    if (OldStatus == MobilePlannedPaymentStatus.Unpaid)
                    {
                        CreateKdrLineCheckboxValue = true;
                        Date = currentDateService.Today();

                        // A stored number 17 becomes "17"; a missing number becomes an empty
                        // string.
                        Number = PlannedPayment.PaymentNumber.HasValue
                            ? PlannedPayment.PaymentNumber.ToString()
                            : "";

                        // The first listed account, or null when the list is empty, in which case
                        // the checkbox stays hidden and no KdrLine block is shown.
                        var bankAccount = BankAccountHelpers.GetRubList(organizationScope).FirstOrDefault();
                        BankAccount = bankAccount;
                        ShowCreateKdrLineCheckbox = bankAccount != null;
                    }
                    break;
            }
            return new NoActionResult();
        }

        /// <summary>
        /// Shared by the alert buttons and Save; delete tells the server whether to remove the
        /// linked KdrLine too. On any exception the handler reports it and the screen stays open;
        /// on success data is pulled before closing so other screens see the new status.
        /// </summary>
        private async Task<IActionResult> MakeUnpaid(bool delete)
        {
            return await waitWindowHelper.Save(async () =>
            {
                try
                {
                    plannedPaymentHelper.Log("Сделали платёжку неоплаченной");
                    await plannedPaymentApi.MakePlannedPaymentUnpaid(new MakePlannedPaymentUnpaidRequest()
                    {
                        DeleteKdrLine = delete,
                        ItemIds = new[] { PlannedPayment.Id }
                    });
                    await server.Pull();
                }
                catch (Exception ex)
                {
                    exceptionsHandler.Handle(ex);
                    return new NoActionResult();
                }
                return Close();
            });
        }

        public async Task<IActionResult> Save()
        {
            // Validation is checked only when the KdrLine block is visible, so a hidden or
            // unticked checkbox never blocks saving.
            if (ShowCreateKdrLineBlock)
            {
                validation.AssertValidation();
            }

            // Reached only when ChangeStatus changed the status without the alert, which happens
            // when no KdrLine is linked, so nothing is deleted.
            if (OldStatus == MobilePlannedPaymentStatus.Paid && PlannedPayment.Status == MobilePlannedPaymentStatus.Unpaid)
            {
                return await MakeUnpaid(false);
            }
            // Sends the checkbox value with the prefilled or user-edited number, date and account;
            // with no account the id goes as null.
            if (OldStatus == MobilePlannedPaymentStatus.Unpaid && PlannedPayment.Status == MobilePlannedPaymentStatus.Paid)
            {
                return await waitWindowHelper.Save(async () =>
                {
                    try
                    {
                        plannedPaymentHelper.Log("Сделали платёжку оплаченной");
                        await plannedPaymentApi.MakePlannedPaymentPaid(new MakePlannedPaymentPaidRequest()
                        {
                            CreateKdrLine = CreateKdrLineCheckboxValue,
                            BankAccountId = BankAccount?.Id,
                            DocumentNumber = Number,
                            PaidDate = Date,
                            PlannedPaymentId = PlannedPayment.Id
                        });
                        await server.Pull();
                    }
                    catch (Exception ex)
                    {
                        exceptionsHandler.Handle(ex);
                        return new NoActionResult();
                    }
                    return Close();
                });
            }
            // Any other pair of statuses, including no change, closes without a request.
            return Close();
        }

        /// <summary>
        /// Lists the same accounts ChangeStatus picks from, and marks the current one by matching
        /// account number, Bik, bank name and CorrAccount rather than by reference.
        /// </summary>
        public async Task<IActionResult> ChangeBankAccount()
        {
            var inputData = new ComboboxViewModelInputData<BankAccount>
            {
                Title = "Мой расчётный счёт",
                Items = BankAccountHelpers
                    .GetRubList(organizationScope)
                    .WrapToComboboxDataWrapDictionary(
                        BankAccount,
                        (x, y) => x.AccountNumber == y.AccountNumber && x.Bik == y.Bik && x.BankName == y.BankName && x.CorrAccount == y.CorrAccount)
            };

            return await comboboxHelper.GoToCombobox(inputData,
                data =>
                {
                    // The account changes only when the combobox reports NeedSave; otherwise the
                    // previous choice stays.
                    if (data.NeedSave)
                    {
                        BankAccount = data.SelectedValue;
                    }
                });
        }

        public async Task<IActionResult> ChangeDate()
        {
            // The picker opens on the current Date and writes the picked date back into it.
            return await dialogs.NewDatePicker()
                .SetInitialDate(Date)
                .SetAction(date => { Date = date; })
                .ShowAsync();
        }

        public object Output()
        {
            // The modal's result is a constant true.
            return true;
        }

        public void Define(ValidationRules validationRules)
        {
            // A ticked checkbox passes only while kdrLineCreateService.CanCreateKdrLine is true;
            // an unticked one always passes. Save triggers this check only through
            // ShowCreateKdrLineBlock.
            validationRules.Add(() => CreateKdrLineCheckboxValue, value =>
                !value || kdrLineCreateService.CanCreateKdrLine
                    ? ValidationResult.Success()
                    : ValidationResult.Error("Оплатите любой тариф, чтобы создавать новые списания"));
        }
    }
}
