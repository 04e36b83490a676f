/*
 * Adapts the shared planned-payment pay screen to self-insurance contributions. The sum,
 * payment-order count, bank data and UMoney payments come from a MobileSelfInsuranceTaskInfo, and
 * every server operation goes through ISelfInsuranceApi keyed by the task identity: the
 * order-number check, file downloads, bank pay, saving planned payments and task completion. The
 * base class calls Inited once init data is set, which copies Data.Information; ReloadData later
 * replaces it with fresh server data. GetSpecificDataForCompleteScreen bundles the callbacks the
 * completion screen needs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api;
using Kontur.Elba.Mobile.Core.Api.Reports;
using Kontur.Elba.Mobile.Core.Business.MainScreen;
using Kontur.Elba.Mobile.Core.Business.PlannedPayments;
using Kontur.Elba.Mobile.Core.Common;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.PlannedPayment;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting;

namespace Kontur.Elba.Mobile.Core.Business.SelfInsurance
{
    public class SelfInsurancePlannedPaymentViewModel : BasePlannedPaymentPayViewModel<SelfInsuranceViewModelInitInformation>
    {
        private readonly SelfInsuranceAnalitics selfInsuranceAnalitics;
        private readonly ISelfInsuranceApi selfInsuranceApi;
        private readonly ILog log;
        /// <summary>
        /// Null until Inited runs, and every override that reads it depends on that.
        /// </summary>
        private MobileSelfInsuranceTaskInfo information { get; set; }
        /// <summary>
        /// Both task accessors read Data on every call, so they always reflect the current init
        /// data.
        /// </summary>
        private MobileTaskIdentity taskIdentity => Data.Task.Identity;
        private ReportingTask task => Data.Task;
        public override string Title => "Оплата взносов";
        public SelfInsurancePlannedPaymentViewModel(IOrganizationScope organizationScope, WaitWindowHelper waitWindowHelper, IServer server, ElbaWebLinkHelper elbaWebLinkHelper, KeyboardWaitHelper keyboardWaitHelper, IFilesService filesService, IDialogs dialogs, IDeviceInfo deviceInfo, ElbaEndpoint elbaEndpoint, SelfInsuranceAnalitics selfInsuranceAnalitics, ISelfInsuranceApi selfInsuranceApi, IPlannedPaymentApi plannedPaymentApi, ILog log)
            : base(organizationScope, waitWindowHelper, server, elbaWebLinkHelper, keyboardWaitHelper, filesService, dialogs, deviceInfo, elbaEndpoint, plannedPaymentApi)
        {
            this.selfInsuranceAnalitics = selfInsuranceAnalitics;
            this.selfInsuranceApi = selfInsuranceApi;
            this.log = log;
            // Analytics events from this screen carry the "Payment" place.
            selfInsuranceAnalitics.SetPlace("Payment");
        }
        public override string NumberFieldHint => "Создать платёжку №";
        /// <summary>
        /// The number of payment orders the sum is split into; it feeds the availability check and
        /// the NumberInformation text.
        /// </summary>
        protected override int Count => information.PaymentOrderCount;
        /// <summary>
        /// A manual sum to pay takes precedence over the automatically calculated one.
        /// </summary>
        public override decimal Sum => information.ManualSumToPay ?? information.AutomaticCalculatedSum;
        protected override Dictionary<Guid, MobileSelfInsuranceBankTaskInfo> BanksInformation => information.BanksInformation;
        protected override bool ShowCashInSberbank => true;
        protected override bool ShowAddToPlannedPayment => true;
        public override string SumTitle => "Итого к уплате за " + taskIdentity.LongDescription;
        protected override MobileSelfInsuranceUMoneyPayment[] UMoneyPayments => information.UMoneyPayments;

        protected override void Inited() 
            => information = Data.Information;
        /// <summary>
        /// Asks the server which order numbers, starting at firstNumber, are available for Count
        /// orders.
        /// </summary>
        protected override async Task<int[]> IsPaymentOrderAvailableFunc(Guid bankAccountId, int firstNumber)
            => await selfInsuranceApi.IsPaymentOrderAvailable(taskIdentity, bankAccountId, firstNumber, Count);
        protected override void SendStatistic_ForChangePaymentOrder(string text)
            => selfInsuranceAnalitics.SendWithoutPlace(text);
        /// <summary>
        /// Passes the order count, whether the task is already completed, an action that completes
        /// the task and creates promises, a retry that reopens this screen with the same Data and
        /// skips the current one, the completion mode, a go-home action that resets history, an
        /// analytics callback and the signature behavior.
        /// </summary>
        protected override SelfInsuranceAndPlannedPaymentCompleteViewModel.InitData.SpecificData GetSpecificDataForCompleteScreen() => new SelfInsuranceAndPlannedPaymentCompleteViewModel.InitData.SpecificData(
            information.PaymentOrderCount,
            task.Completed,
            async () =>
            {
                await selfInsuranceApi.CompleteTaskAndCreatePromises(task.Identity);
            },
            () => GoTo<SelfInsurancePlannedPaymentViewModel, SelfInsuranceViewModelInitInformation>(Data, ScreenHistory.SkipMyself),
            SelfInsuranceAndPlannedPaymentCompleteViewModel.CompleteModeValue.SelfIncurance,
            () => GoToFullscreen<MainPageTabbedModel>(ScreenHistory.Reset),
            text =>
            {
                // The place is switched before sending, so the event counts under completion, and
                // it stays "Complete" for later sends on this analytics object.
                selfInsuranceAnalitics.SetPlace("Complete");
                selfInsuranceAnalitics.Send(text);
            },
            new SelfInsuranceHandlePaymentsSignatureBehavior(selfInsuranceApi));
        /// <summary>
        /// Passes the current information, not the original init data, and pushes the screen so the
        /// user can come back here.
        /// </summary>
        protected override IActionResult GoToUMoney()
            => GoToFullscreen<SelfInsuranceUMoneyListViewModel, SelfInsuranceViewModelInitInformation>(GetInitInformation(), ScreenHistory.Push);
        protected override Task<Stream> DownloadSber() => selfInsuranceApi.DownloadSber(taskIdentity);
        protected override async Task<IActionResult> SavePlannedPayments()
        {
            return await waitWindowHelper.Save(async () =>
            {
                selfInsuranceAnalitics.Send("Сохранение платёжек в список");
                try
                {
                    // The server saves the payments first, and then a pull brings the new planned
                    // payments into local storage.
                    await selfInsuranceApi.SavePlannedPayments(taskIdentity);
                    await server.Pull(null);
                }
                catch (Exception ex)
                {
                    // A failure in either step is logged as a warning and leads to the failure
                    // completion screen instead of propagating.
                    log.Warning("Ошибка сохранения платёжки из взносов за себя", ex);
                    return GoToFullscreen<SelfInsuranceAndPlannedPaymentCompleteViewModel, SelfInsuranceAndPlannedPaymentCompleteViewModel.InitData>(SelfInsuranceAndPlannedPaymentCompleteViewModel.InitData.Fail(null, GetSpecificDataForCompleteScreen()), ScreenHistory.SkipMyself);
                }
                // Both outcomes use SkipMyself, so going back does not land on this pay screen
                // again.
                return GoToFullscreen<SelfInsuranceAndPlannedPaymentCompleteViewModel, SelfInsuranceAndPlannedPaymentCompleteViewModel.InitData>(SelfInsuranceAndPlannedPaymentCompleteViewModel.InitData.Standard(SelfInsuranceAndPlannedPaymentCompleteViewModel.PageMode.SavedToPlannedPayment, GetSpecificDataForCompleteScreen(), null), ScreenHistory.SkipMyself);
            });
        }

        protected override async Task ReloadData()
            => information = await selfInsuranceApi.GetTaskInfo(taskIdentity);
        /// <summary>
        /// The range sent is taken from the FirstNumber and LastNumber properties, together with
        /// the given account and file type.
        /// </summary>
        protected override Task<Stream> DownloadTXTForBank(int firstNumber, int lastNumber, Guid bankAccountId, MobileDownloadBankPayRequestFileType type)
            => selfInsuranceApi.DownloadForBank(taskIdentity, FirstNumber, LastNumber, bankAccountId, type);
        /// <summary>
        /// Starts payment through the selected bank account for the current order range; the token
        /// lets the caller cancel the request.
        /// </summary>
        protected override async Task<string> StartBankPay(PaymentMethod selectedMethod, CancellationToken token)
            => await selfInsuranceApi.StartBankPay(taskIdentity, selectedMethod.BankAccount.Id, FirstNumber, LastNumber, token);
        protected override void SendAnalytics(string information)
            => selfInsuranceAnalitics.Send(information);
        public override string NumberInformation
        {
            get
            {
                // Null, so no hint, for every method other than a TXT download.
                string result = null;
                if (SelectedMethod.MethodType == PaymentMethodType.Txt)
                {
                    if (Count > 1)
                        result = "Сумма к оплате состоит из нескольких частей. На каждую часть — отдельная платёжка.";
                    // Assigned after the multi-part note, so it wins: with three orders and a
                    // number equal to an already printed first number, only the already-downloaded
                    // warning is shown.
                    if (SelectedMethod.PaymentNumberAlreadyPrinted && PaymentOrder == SelectedMethod.FirstPaymentOrderNumber)
                        result = "Вы уже скачивали платёжное поручение с\u00A0указанным номером. При необходимости его можно изменить.";
                }
                return result;
            }
        }

        /// <summary>
        /// Pairs the current information with the task, so data from ReloadData is what gets passed
        /// on.
        /// </summary>
        private SelfInsuranceViewModelInitInformation GetInitInformation() => new SelfInsuranceViewModelInitInformation(information, task);
    }
}
