/*
 * Holds the rules for planned payments. Static helpers turn a payment plus lookup dictionaries
 * into display strings. Instance methods allow creating and paying only when the organization is
 * Paid and its tariff is at least Profi. GoToPay runs inside the wait window: it first asks
 * GoToBeforePay for a blocking alert, then fetches bank information from the API, then routes to
 * the pay screen or, when a selected payment points at a closed contractor bank account, to the
 * account validation screen. Organization data is read again from the repository on each call, and
 * contractor and account lookups come from the organization scope.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.Api;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Business.Contractors;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance;
using Tariff = Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.MobileTariffLevel;

namespace Kontur.Elba.Mobile.Core.Business.PlannedPayments
{
    public class PlannedPaymentHelper
    {
        private readonly OrganizationRepository organizationRepository;
        private readonly OrganizationScope organizationScope;
        private readonly IInstallationHistory installationHistory;
        private readonly IDialogs dialogs;
        private readonly AnalyticsWrapper analytics;
        private readonly WaitWindowHelper waitWindowHelper;
        private readonly IPlannedPaymentApi plannedPaymentApi;

        public PlannedPaymentHelper(OrganizationRepository organizationRepository,
                                    OrganizationScope organizationScope,
                                    IInstallationHistory installationHistory,
                                    IDialogs dialogs,
                                    AnalyticsWrapper analytics,
                                    WaitWindowHelper waitWindowHelper,
                                    IPlannedPaymentApi plannedPaymentApi)
        {
            this.organizationRepository = organizationRepository;
            this.organizationScope = organizationScope;
            this.installationHistory = installationHistory;
            this.dialogs = dialogs;
            this.analytics = analytics;
            this.waitWindowHelper = waitWindowHelper;
            this.plannedPaymentApi = plannedPaymentApi;
        }

        /// <summary>
        /// Returns a fixed placeholder label when the payment has no contractor id or the
        /// dictionary lacks that id, so a partial lookup such as the one from GetContractors is
        /// enough. Unlike GetBankAccountTitle, it dereferences the payment directly, so a null
        /// payment throws.
        /// </summary>
        public static string GetContractorName(PlannedPayment plannedPayment,
                                               IDictionary<Guid, Contractor> contractors)
        {
            if (!plannedPayment.ContractorId.HasValue || !contractors.ContainsKey(plannedPayment.ContractorId.Value))
                return "Без контрагента";

            return contractors[plannedPayment.ContractorId.Value].GetShortName();
        }

        public static string GetDescription(PlannedPayment plannedPayment)
        {
            // Only "\n" is replaced with a space, so a multi-line purpose reads as one line; other
            // characters, including "\r", are kept as they are.
            return plannedPayment.Purpose.EmptyIfNull().Replace("\n", " ");
        }

        public static string GetBankAccountTitle(PlannedPayment plannedPayment,
                                                 IDictionary<Guid, ContractorBankAccount> bankAccounts)
        {
            // The null-conditional makes a null payment and a payment without an account take the
            // same path as an unknown account id, and all three return an empty string.
            if (plannedPayment?.ContractorBankAccountId == null ||
                !bankAccounts.ContainsKey(plannedPayment.ContractorBankAccountId.Value))
                return string.Empty;

            return bankAccounts[plannedPayment.ContractorBankAccountId.Value].ToShortTitle();
        }

        /// <summary>
        /// Returns an action result for the caller to execute: either an alert, or the editor
        /// screen prefilled from the document, opened with SkipMyself so the current screen is not
        /// kept in history.
        /// </summary>
        public IActionResult CreatePlannedPaymentFromDocumentIfCan(Document document)
        {
            Organization organization = organizationRepository.Get();

            // Either condition alone blocks creation. For example, Paid = true with a tariff below
            // Profi still gets the alert, and so does an unpaid Profi organization. The same gate
            // appears in CreatePlannedPaymentIfCan and GoToBeforePay.
            if (!organization.Paid || organization.TariffLevel < Tariff.Profi)
            {
                return new AlertActionResult(
                    "Для создания платёжных поручений перейдите на тариф «Бизнес»");
            }

            return ElbaViewModel.GoToFullscreen<EditPlannedPaymentViewModel, EditPlannedPaymentViewModel.InitData>(
                EditPlannedPaymentViewModel.InitData.CreateFromDocument(document, false),
                ScreenHistory.SkipMyself);
        }

        /// <summary>
        /// Uses the same tariff gate, but with no source document it pushes the creation offer
        /// screen instead of opening the editor.
        /// </summary>
        public IActionResult CreatePlannedPaymentIfCan()
        {
            Organization organization = organizationRepository.Get();

            if (!organization.Paid || organization.TariffLevel < Tariff.Profi)
            {
                return new AlertActionResult(
                    "Для создания платёжных поручений перейдите на тариф «Бизнес»");
            }

            return ElbaViewModel.GoToFullscreen<PlannedPaymentCreatingOfferViewModel>(ScreenHistory.Push);
        }

        /// <summary>
        /// Sends an event in the "PlannedPayment" category. The label is the organization id, or an
        /// empty string when the repository returns no organization.
        /// </summary>
        public void Log(string action)
        {
            Guid? organizationId = organizationRepository.Get()?.Id;

            analytics.SendEvent("PlannedPayment", action, organizationId == null ? "" : organizationId.ToString());
        }

        /// <summary>
        /// Any non-null result from GoToBeforePay is returned at once, so bank information is never
        /// requested while requisites are missing or the tariff is too low. skipCurrentScreen
        /// chooses SkipMyself or Push for whichever target screen is reached.
        /// </summary>
        public async Task<IActionResult> GoToPay(bool skipCurrentScreen, params PlannedPayment[] plannedPayments)
        {
            return await waitWindowHelper.Wait(async () =>
            {
                IActionResult goToBeforePay = await GoToBeforePay();

                if (goToBeforePay != null)
                    return goToBeforePay;

                Guid[] plannedPayementIds = plannedPayments.Select(x => x.Id).ToArray();

                // Bank information is requested for every selected payment before the
                // closed-account check. Only the pay screen receives it; the validation screen
                // gets ids only.
                Dictionary<Guid, MobileSelfInsuranceBankTaskInfo> banksInformation =
                    await plannedPaymentApi.GetBanksInformation(plannedPayementIds);

                PlannedPayment[] paymentsWithClosedBankAccounts = GetPaymentsWithClosedBankAccounts(plannedPayments);

                // Example with three payments where one uses a closed account: the validation
                // screen gets that one payment, all three ids in PaymentsToPayIds, and
                // ShowExtendedInfo = false. ShowExtendedInfo is true only when two or more
                // payments have closed accounts.
                if (paymentsWithClosedBankAccounts.IsEmpty())
                {
                    PlannedPaymentPayInitInformationViewModel initData =
                        new PlannedPaymentPayInitInformationViewModel(plannedPayments, banksInformation);

                    return new GoToFullscreenActionResult(
                        typeof(PlannedPaymentPayViewModel),
                        skipCurrentScreen ? ScreenHistory.SkipMyself : ScreenHistory.Push,
                        initData);
                }

                ContractorBankAccountValidationViewModel.InitData initData1 =
                    new ContractorBankAccountValidationViewModel.InitData
                    {
                        PaymentsWithClosedBankAccounts = paymentsWithClosedBankAccounts,
                        PaymentsToPayIds = plannedPayementIds,
                        ShowExtendedInfo = paymentsWithClosedBankAccounts.Length > 1
                    };

                return new GoToFullscreenActionResult(
                    typeof(ContractorBankAccountValidationViewModel),
                    skipCurrentScreen ? ScreenHistory.SkipMyself : ScreenHistory.Push,
                    initData1);
            }, "Готовим данные для оплаты");
        }

        /// <summary>
        /// Builds the lookup by filtering all contractors in the scope against the payments' ids. A
        /// null ContractorId stays in the array but cannot equal a contractor's Guid. ToArray
        /// materializes the query before the dictionary is keyed by Id.
        /// </summary>
        public IDictionary<Guid, Contractor> GetContractors(IEnumerable<PlannedPayment> plannedPayments)
        {
            Guid?[] contractorIds = plannedPayments.Select(x => x.ContractorId).ToArray();

            return organizationScope.Select<Contractor>()
                .Where(x => contractorIds.Contains(x.Id))
                .ToArray()
                .ToDictionary(x => x.Id);
        }

        /// <summary>
        /// Payments without an account id are skipped, and the remaining ids are fetched in one
        /// SelectByIdArray call.
        /// </summary>
        public IDictionary<Guid, ContractorBankAccount> GetContractorBankAccounts(PlannedPayment[] plannedPayments)
        {
            Guid[] contractorBankAccountIds =
                plannedPayments.Where(x => x.ContractorBankAccountId.HasValue)
                    .Select(x => x.ContractorBankAccountId.Value)
                    .ToArray();

            return organizationScope.SelectByIdArray<ContractorBankAccount>(contractorBankAccountIds)
                .ToDictionary(x => x.Id);
        }

        /// <summary>
        /// Returns the subset of payments whose account is marked Closed in the scope. A payment
        /// with no account is never included, and when no payment has an account the scope is not
        /// queried at all.
        /// </summary>
        private PlannedPayment[] GetPaymentsWithClosedBankAccounts(PlannedPayment[] plannedPayments)
        {
            IEnumerable<PlannedPayment> withContractorBankAccount =
                plannedPayments.Where(x => x.ContractorBankAccountId.HasValue);

            Guid[] contractorBankAccountIds = withContractorBankAccount
                .Select(x => x.ContractorBankAccountId.Value)
                .ToArray();

            if (contractorBankAccountIds.IsEmpty())
                return Array.Empty<PlannedPayment>();

            // The closed ids are materialized by ToArray, but the trailing Select is lazy, so it
            // is re-evaluated for each payment in the final Where. withContractorBankAccount is
            // likewise a query that is enumerated twice.
            IEnumerable<Guid> closedBankAccountsIds = organizationScope.Select<ContractorBankAccount>()
                .Where(x => contractorBankAccountIds.Contains(x.Id) && x.Closed).ToArray().Select(x => x.Id);

            return withContractorBankAccount
                .Where(x => closedBankAccountsIds.Contains(x.ContractorBankAccountId.Value))
                .ToArray();
        }

        /// <summary>
        /// Returns null when payment may go on, or an action result that stops GoToPay. Missing
        /// requisites are checked first and block even in demo mode. Demo mode then returns null
        /// before the tariff check, so a demo installation passes whatever its tariff is.
        /// </summary>
        private async Task<IActionResult> GoToBeforePay()
        {
            Organization organization = organizationRepository.Get();

            string[] missedRequisitesNames = GetMissedRequisites().ToArray();

            if (missedRequisitesNames.Any())
            {
                // The missing labels are comma-joined into one message, and the single button
                // opens the requisites screen. Whatever ShowAsync yields is returned as
                // GoToBeforePay's result.
                return await dialogs.NewAlert()
                    .SetMessage($"Укажите {string.Join(", ", missedRequisitesNames)} чтобы оплатить платёжное поручение")
                    .SetMainButton(new ButtonForAlert("Указать",
                        () => new GoToFullscreenActionResult(typeof(Business.Requisites.RequisitesViewModel), ScreenHistory.Push)))
                    .ShowAsync();
            }

            if (installationHistory.DemoMode)
            {
                return null;
            }

            if (!organization.Paid || organization.TariffLevel < Tariff.Profi)
            {
                return
                    new AlertActionResult(
                        "Для оплаты платёжных поручений перейдите на тариф «Бизнес»");
            }

            return null;
        }

        /// <summary>
        /// Yields labels lazily in a fixed order. The full-name label appears only when IsIp is
        /// true and Name or Surname is unfilled. The Inn label appears whenever Inn is unfilled.
        /// The Kpp and name labels appear only when IsIp is false. The bank details label appears
        /// when GetRubList is empty.
        /// </summary>
        private IEnumerable<string> GetMissedRequisites()
        {
            Organization organization = organizationRepository.Get();

            bool isIp = organization.IsIp();

            if (isIp)
            {
                if (!organization.Name.IsFilled() || !organization.Surname.IsFilled())
                {
                    yield return "ФИО";
                }
            }

            if (!organization.Inn.IsFilled())
            {
                yield return "ИНН";
            }

            if (!isIp && !organization.Kpp.IsFilled())
            {
                yield return "КПП";
            }

            // The name label appears only when both the short and the full name are unfilled;
            // filling either one is enough.
            if (!isIp && !organization.OrganizationShortName.IsFilled() &&
                !organization.OrganizationFullName.IsFilled())
            {
                yield return "название";
            }

            if (organizationScope.GetRubList().IsEmpty())
            {
                yield return "банковские реквизиты";
            }
        }
    }
}
