/*
 * Drives a payment screen in which the user picks a payment method and a range of payment-order
 * numbers, then completes the payment. Init stores the subclass data, runs the Inited hook, builds
 * Items through PrepareItems and selects the first entry. Selecting an entry sets PaymentOrder
 * from that bank's info and starts an availability check, which fills PaymentOrderWarningText.
 * Complete branches on the method type: bank accounts without integration get PDF or text
 * downloads, integrated banks get a server-side pay task that is polled every second, and the
 * other types go to the abstract hooks. NeedToReload marks that the screen was left for a
 * completion screen, and Reload clears it and rebuilds everything.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.Business.Requisites;
using Kontur.Elba.Mobile.Core.Common;
using Kontur.Elba.Mobile.Core.DomainModel.BankAccounts;
using Kontur.Elba.Mobile.Core.Files;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.PlannedPayment;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.BankAccounts;

namespace Kontur.Elba.Mobile.Core.Business.PlannedPayments
{
    /// <summary>
    /// Subclasses supply the amounts, the payment count, the per-bank info and the actual API
    /// calls; this base class owns method selection, number validation and the navigation after
    /// payment.
    /// </summary>
    public abstract class BasePlannedPaymentPayViewModel<TModel> : ElbaViewModel, IInitableModel<TModel>
        where TModel : BasePaymentPayViewModelInitInformation
    {
        /// <summary>
        /// Shared with subclasses; it also wraps the pull-and-rebuild sequences in Reload and in
        /// the add-account callback.
        /// </summary>
        protected readonly WaitWindowHelper waitWindowHelper;
        /// <summary>
        /// Only Pull is called here; a pull comes before every ReloadData so that the rebuilt list
        /// sees newly added accounts.
        /// </summary>
        protected readonly IServer server;
        private readonly ElbaWebLinkHelper elbaWebLinkHelper;
        protected readonly IPlannedPaymentApi plannedPaymentApi;
        private readonly IOrganizationScope organizationScope;
        /// <summary>
        /// Wraps the availability check in PaymentOrderNumberChanged; its Timeout result decides
        /// whether a finished check is discarded.
        /// </summary>
        private readonly KeyboardWaitHelper keyboardWaitHelper;
        private readonly IFilesService filesService;
        private readonly IDialogs dialogs;
        private readonly IDeviceInfo deviceInfo;
        private readonly ElbaEndpoint elbaEndpoint;

        public abstract decimal Sum { get; }
        public abstract string SumTitle { get; }

        public abstract string NumberInformation { get; }

        public abstract string NumberFieldHint { get; }

        /// <summary>
        /// Number of payment orders created at once; it sets the length of the number range
        /// (FirstNumber to LastNumber), the plural forms in button titles and which number control
        /// is shown.
        /// </summary>
        protected abstract int Count { get; }

        protected abstract MobileSelfInsuranceUMoneyPayment[] UMoneyPayments { get; }
        /// <summary>
        /// Keyed by bank account id; it may be null, and GetBankInfoOrNull treats a null dictionary
        /// the same as a missing key.
        /// </summary>
        protected abstract Dictionary<Guid, MobileSelfInsuranceBankTaskInfo> BanksInformation { get; }
        protected abstract bool ShowCashInSberbank { get; }
        protected abstract bool ShowAddToPlannedPayment { get; }

        protected abstract void SendAnalytics(string information);

        protected abstract void SendStatistic_ForChangePaymentOrder(string text);
        protected abstract SelfInsuranceAndPlannedPaymentCompleteViewModel.InitData.SpecificData
            GetSpecificDataForCompleteScreen();

        protected abstract IActionResult GoToUMoney();
        protected abstract Task<Stream> DownloadSber();
        protected abstract Task<IActionResult> SavePlannedPayments();
        protected abstract Task ReloadData();

        /// <summary>
        /// Receives an inclusive number range; with PaymentOrder 5 and Count 3 the call gets 5 and
        /// 7.
        /// </summary>
        protected abstract Task<Stream> DownloadTXTForBank(
            int firstNumber,
            int lastNumber,
            Guid bankAccountId,
            MobileDownloadBankPayRequestFileType type);

        /// <summary>
        /// Returns the ticket that GetBankPayStatus polls inside CreateBankPayment.
        /// </summary>
        protected abstract Task<string> StartBankPay(PaymentMethod selectedMethod, CancellationToken token);

        /// <summary>
        /// The returned numbers are treated as orders already created this year with the chosen
        /// account; an empty array means no warning.
        /// </summary>
        protected abstract Task<int[]> IsPaymentOrderAvailableFunc(Guid bankAccountId, int firstNumber);

        public bool ShowDownloadButton => SelectedMethod.IntegrationState ==
                                          MobileBankAccountIntegrationStatus.Integrated;

        /// <summary>
        /// The selector (a range) and the single input are mutually exclusive by Count; neither
        /// shows for non-bank methods or when Count is 0.
        /// </summary>
        public bool ShowNumberSelector => Count > 1 && SelectedMethod.MethodType == PaymentMethodType.Bank;
        public bool ShowNumberInput => Count == 1 && SelectedMethod.MethodType == PaymentMethodType.Bank;

        public bool ShowDefaultText => SelectedMethod.IsDefault;
        /// <summary>
        /// OldBank also covers accounts whose last attempt was manual, because CreateBanksList
        /// forces that state when the bank info disallows integrated pay.
        /// </summary>
        public bool ShowConnectToBankText => SelectedMethod.IntegrationState == MobileBankAccountIntegrationStatus.OldBank ||
                                             SelectedMethod.IntegrationState == MobileBankAccountIntegrationStatus.NotConnected;
        /// <summary>
        /// Set when leaving for a completion or signing screen, so the host knows to call Reload on
        /// return; Reload clears it.
        /// </summary>
        public bool NeedToReload { get; private set; }

        /// <summary>
        /// Starts as a no-op so that calls made before a view assigns a handler do nothing.
        /// </summary>
        public Action ReloadView { private get; set; } = () => { };

        public Action<int> ScrollToItem { private get; set; } = _ => { };

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so for a single payment the text shows only when the
        /// number was already printed and PaymentOrder still equals the bank's suggested first
        /// number.
        /// </summary>
        public bool ShowNumberInformation =>
            SelectedMethod.MethodType == PaymentMethodType.Bank &&
            NumberInformation.IsFilled() &&
            (Count > 1 || SelectedMethod.PaymentNumberAlreadyPrinted && PaymentOrder == SelectedMethod.FirstPaymentOrderNumber);

        /// <summary>
        /// The inclusive range; PaymentOrder 5 with Count 3 gives "5-7".
        /// </summary>
        public string PaymentOrderText => string.Format("{0}-{1}", PaymentOrder, PaymentOrder + Count - 1);

        /// <summary>
        /// Nullable and decimal because it is bound to user input; ButtonsEnabled requires it to be
        /// positive.
        /// </summary>
        public decimal? PaymentOrder { get; set; }

        public string PaymentOrderWarningText { get; private set; }

        public BasePlannedPaymentPayViewModel(
            IOrganizationScope organizationScope,
            WaitWindowHelper waitWindowHelper,
            IServer server,
            ElbaWebLinkHelper elbaWebLinkHelper,
            KeyboardWaitHelper keyboardWaitHelper,
            IFilesService filesService,
            IDialogs dialogs,
            IDeviceInfo deviceInfo,
            ElbaEndpoint elbaEndpoint,
            IPlannedPaymentApi plannedPaymentApi)
        {
            this.organizationScope = organizationScope;
            this.waitWindowHelper = waitWindowHelper;
            this.server = server;
            this.elbaWebLinkHelper = elbaWebLinkHelper;
            this.keyboardWaitHelper = keyboardWaitHelper;
            this.filesService = filesService;
            this.dialogs = dialogs;
            this.deviceInfo = deviceInfo;
            this.elbaEndpoint = elbaEndpoint;
            this.plannedPaymentApi = plannedPaymentApi;
        }

        /// <summary>
        /// Items.First() cannot fail here: PrepareItems adds either the bank accounts or the
        /// add-account button, so the list is never empty.
        /// </summary>
        public void Init(TModel data)
        {
            Data = data;

            // Runs before PrepareItems, so subclasses can derive UMoneyPayments, BanksInformation
            // and the Show flags from Data.
            Inited();
            Items = PrepareItems();
            SelectedMethod = Items.First();
            // Goes through SelectItem so that the first entry also gets its starting payment-order
            // number and availability check, which the plain assignment above does not do.
            SelectItem(0);
        }

        public IActionResult ChangePaymentOrder()
        {
            // The editor receives whether an account exists, the current first number, the count
            // and a callback that checks a candidate number against the selected account.
            var initData = new EditPaymentNumberViewModel.InitData(
                SelectedMethod.BankAccount != null, FirstNumber, Count,
                async number => await IsPaymentOrderAvailable(firstNumber: number),
                SendStatistic_ForChangePaymentOrder);

            return GoToModalFullScreen<EditPaymentNumberViewModel, EditPaymentNumberViewModel.InitData>(initData,
                async data =>
                {
                    var result = (EditPaymentNumberViewModel.Result)data;
                    // A closed editor without NeedSave leaves PaymentOrder and the warning
                    // untouched.
                    if (result.NeedSave)
                    {
                        PaymentOrder = result.Number;
                        // Reruns the availability check so that the warning matches the newly
                        // entered number.
                        await PaymentOrderNumberChanged();
                    }
                });
        }

        public async Task<IActionResult> PaymentOrderNumberChanged()
        {
            // Cleared before the wait, so an earlier warning disappears even when no check runs
            // (no account, or a number that is null or not positive).
            PaymentOrderWarningText = null;

            // The wrapped work runs with a 200 argument; after the check, Timeout() returning true
            // makes the result be dropped without touching the warning or the view.
            return await keyboardWaitHelper.Do(200, async () =>
            {
                SendAnalytics("сменили номер платёжки");
                var bankAccountId = SelectedMethod.BankAccount?.Id;
                // Methods without a bank account, such as UMoney or the add button, skip the check
                // entirely.
                if (PaymentOrder != null && PaymentOrder > 0 && bankAccountId != null)
                {
                    var nums = await IsPaymentOrderAvailable(bankAccountId.Value);

                    if (keyboardWaitHelper.Timeout())
                        return new NoActionResult();

                    // The message format depends on how many numbers clash: one number, two joined
                    // by "и", or three or more joined by commas, for example [3, 4, 5] gives "3,
                    // 4, 5". An empty result leaves the text null.
                    if (nums.Length == 1)
                    {
                        PaymentOrderWarningText = string.Format(
                            "Вы уже создавали в текущем году списание с номером {0}",
                            nums[0]);
                    }

                    if (nums.Length == 2)
                    {
                        PaymentOrderWarningText =
                            string.Format("Вы уже создавали в текущем году списания с номерами {0} и {1}",
                                nums[0], nums[1]);
                    }

                    if (nums.Length > 2)
                    {
                        PaymentOrderWarningText =
                            "Вы уже создавали в текущем году списания с номерами " + string.Join(", ", nums);
                    }
                    // Runs even when nothing clashes, so a warning removed at the start also
                    // disappears from the screen.
                    ReloadView();
                }

                return new NoActionResult();
            });
        }

        public IActionResult SelectItem(int itemNumber)
        {
            var defaultOrder = 1;

            // An out-of-range index keeps the current SelectedMethod but still resets PaymentOrder
            // and reruns the check below.
            if (itemNumber < Items.Length)
            {
                SelectedMethod = Items[itemNumber];
                SendAnalytics(
                    "выбран метод платежа " + SelectedMethod.Title.EmptyIfNull() + " " +
                    SelectedMethod.Subtitle.EmptyIfNull());
            }

            var bankInfo = GetBankInfoOrNull(SelectedMethod.BankAccount?.Id);
            // A suggested number of 0 or less, or no info for the account, falls back to 1.
            if (bankInfo != null && bankInfo.FirstPaymentOrderNumber > 0)
                PaymentOrder = bankInfo.FirstPaymentOrderNumber;
            else
                PaymentOrder = defaultOrder;

            // Not awaited: selection returns at once, and the warning appears later through
            // ReloadView.
            PaymentOrderNumberChanged().FireAndForget();

            return new NoActionResult();
        }

        public async Task<IActionResult> Complete()
        {
            SendAnalytics("Click " + CompleteButtonTitle + " " + SelectedMethod.Title.EmptyIfNull() + " " +
                          SelectedMethod.Subtitle.EmptyIfNull());
            switch (SelectedMethod.MethodType)
            {
                case PaymentMethodType.Bank:
                    // OldBank and NotConnected accounts cannot pay directly, so they get the
                    // download menu instead.
                    if (SelectedMethod.IntegrationState != MobileBankAccountIntegrationStatus.Integrated)
                        return await DownloadTXT(SelectedMethod.BankAccount.Id);
                    // Banks that accept signatures go to an in-app browser for signing; the others
                    // only receive the created orders, and the user finishes in the internet bank.
                    if (SelectedMethod.BankSupportPaymentsSignature)
                    {
                        return await CreateBankPayment(
                            SelectedMethod,
                            async result =>
                            {
                                // Only succeeded payments are sent for signing; see GetUrlForSign.
                                var url = await GetUrlForSign(result);
                                NeedToReload = true;
                                return GoTo<PlannedPaymentPayInIntegratedBankBrowserViewModel,
                                    PlannedPaymentPayInIntegratedBankBrowserViewModel.InitData>(
                                    new PlannedPaymentPayInIntegratedBankBrowserViewModel.InitData(
                                        SelectedMethod.BankAccount.Id,
                                        url,
                                        result.ProcessedPayments,
                                        GetSpecificDataForCompleteScreen()),
                                    ScreenHistory.SkipMyself);
                            });
                    }
                    return await CreateBankPayment(
                        SelectedMethod,
                        _ => Task.FromResult<IActionResult>(
                            GoTo<SelfInsuranceAndPlannedPaymentCompleteViewModel,
                                SelfInsuranceAndPlannedPaymentCompleteViewModel.InitData>(
                                SelfInsuranceAndPlannedPaymentCompleteViewModel.InitData.InternetBank(
                                    GetBankInfoOrNull(SelectedMethod.BankAccount?.Id)?.PaymentUrl ?? "",
                                    GetSpecificDataForCompleteScreen()),
                                    ScreenHistory.SkipMyself)));
                case PaymentMethodType.UMoney:
                    return GoToUMoney();
                case PaymentMethodType.CashInSberbank:
                    return await DownloadFile(
                        "self_insurance.pdf",
                        Count == 1 ? "Скачать квитанцию" : "Скачать квитанции",
                        DownloadSber,
                        SelfInsuranceAndPlannedPaymentCompleteViewModel.PageMode.DownloadedQuittanceForSberbank);
                case PaymentMethodType.CreatePlannedPayment:
                    return await SavePlannedPayments();
                case PaymentMethodType.Add:
                    // Opens the account editor without an id; its result callback runs when the
                    // modal closes.
                    return GoToModalFullScreen<EditBankAccountViewModel, Guid?>(null, async obj =>
                    {
                        var data = (EditBankAccountViewModel)obj;
                        if (data.Saved)
                        {
                            await waitWindowHelper.Load(async () =>
                            {
                                // Pull must come before ReloadData and PrepareItems, or the new
                                // account would not be in the rebuilt list.
                                await server.Pull();
                                await ReloadData();
                                Items = PrepareItems();
                                // Picks the new account by id, or the first entry if it is not
                                // found, by direct assignment; PaymentOrder keeps its value and no
                                // availability check runs.
                                SelectedMethod = Items.FirstOrDefault(x => x.BankAccount?.Id == data.BankAccountId)
                                              ?? Items.First();
                                ReloadView();
                                // The 200 ms delay comes between ReloadView and ScrollToItem, so
                                // the scroll happens after the view has had time to redraw.
                                await Task.Delay(200);
                                ScrollToItem(Array.IndexOf(Items, SelectedMethod));
                            });
                        }
                    });
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public async Task<IActionResult> Download()
        {
            SendAnalytics("click скачать платёжку " + SelectedMethod.Title.EmptyIfNull() + " " +
                          SelectedMethod.Subtitle.EmptyIfNull());
            // Assumes a bank account is selected; the button is shown only for integrated banks
            // (ShowDownloadButton).
            return await DownloadTXT(SelectedMethod.BankAccount.Id);
        }

        public IActionResult GoToBankInWeb()
        {
            SendAnalytics("редактирование интеграции банка в вебе");

            // Opens the web configuration of bank accounts, where bank integration is set up.
            return RequisitesHelpers.GoToConfigurationOfBankAccounts(elbaWebLinkHelper, deviceInfo, elbaEndpoint);
        }

        public string DownloadButtonTitle
        {
            get
            {
                if (Count == 1)
                    return "Скачать платёжку";
                // Count.Plural picks the Russian noun form; Count 3 gives "Скачать 3 платёжки" and
                // Count 5 gives "Скачать 5 платёжек".
                return string.Format("Скачать {0} {1}", Count,
                    Count.Plural("платёжку", "платёжки", "платёжек"));
            }
        }

        public string CompleteButtonTitle
        {
            get
            {
                // Mirrors the branches of Complete, so the label always names the action that
                // Complete will take for the same state.
                switch (SelectedMethod.MethodType)
                {
                    case PaymentMethodType.Bank:
                        if (SelectedMethod.IntegrationState == MobileBankAccountIntegrationStatus.Integrated)
                            return SelectedMethod.BankSupportPaymentsSignature ? "Оплатить" : "Добавить в интернет-банк";
                        return DownloadButtonTitle;
                    case PaymentMethodType.UMoney:
                        return "Оплатить онлайн";
                    case PaymentMethodType.CashInSberbank:
                        if (Count == 1)
                            return "Скачать квитанцию";
                        return string.Format("Скачать {0} {1}", Count,
                            Count.Plural("квитанцию", "квитанции", "квитанций"));
                    case PaymentMethodType.Add:
                        return "Добавить счёт";
                    case PaymentMethodType.CreatePlannedPayment:
                        if (Count == 1)
                            return "Сохранить платёжку";
                        return "Сохранить платёжки";
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public bool ButtonsEnabled
        {
            // Blocks the actions until a positive number is present, which FirstNumber and the
            // range calculation rely on.
            get { return PaymentOrder != null && PaymentOrder > 0; }
        }

        public PaymentMethod SelectedMethod { get; private set; }

        public PaymentMethod[] Items { get; private set; }

        protected TModel Data { get; private set; }

        protected int FirstNumber
        {
            // Casts to int, which drops any fraction (12.7 becomes 12); a null order is treated as
            // 1.
            get { return PaymentOrder == null ? 1 : (int)PaymentOrder.Value; }
        }

        protected int LastNumber
        {
            // Inclusive end of the range: FirstNumber 10 with Count 3 gives 12. With Count 0 it is
            // one less than FirstNumber.
            get { return FirstNumber + Count - 1; }
        }

        /// <summary>
        /// Reloads everything after returning from a completion screen or the browser.
        /// </summary>
        public async Task Reload()
        {
            // Cleared before the load starts, so the reload is not requested again while it is
            // still running.
            NeedToReload = false;

            await waitWindowHelper.Load(async () =>
            {
                await server.Pull();
                await ReloadData();
                Items = PrepareItems();
                // Selects the first entry before ReloadView so that the redrawn screen shows a
                // valid selection and number.
                SelectItem(0);
                ReloadView();
                await Task.Delay(200);
                // Scrolls to index 0, because SelectItem(0) has just made the first item the
                // selected one.
                ScrollToItem(Array.IndexOf(Items, SelectedMethod));
                // Selects the first entry a second time, which resets PaymentOrder and starts
                // another availability check after the scroll.
                SelectItem(0);
            });
        }

        protected virtual void Inited()
        {
        }

        protected async Task<string> GetUrlForSign(MobileBankPayResult result)
        {
            // Failed payments are filtered out, so the signing page covers only the orders the
            // bank accepted.
            return await plannedPaymentApi.GetUrlForSign(
                SelectedMethod.BankAccount.Id,
                result.ProcessedPayments
                    .Where(x => x.IsSucceeded)
                    .Select(x => x.RemoteId)
                    .ToArray());
        }

        private MobileSelfInsuranceBankTaskInfo GetBankInfoOrNull(Guid? bankId)
        {
            if (bankId == null || BanksInformation == null)
                return null;
            // When the key is missing, TryGetValue leaves the out variable at its default, so the
            // method returns null.
            BanksInformation.TryGetValue(bankId.Value, out var bankInformation);
            return bankInformation;
        }

        private async Task<IActionResult> DownloadTXT(Guid bankAccountId)
        {
            // The delegates read FirstNumber and LastNumber only when an item is tapped, so the
            // menu always uses the current PaymentOrder.
            return await dialogs.NewMenu()
                .AddButtons(
                    new List<MenuItem>
                    {
                        new MenuItem(
                            "PDF для просмотра и печати",
                            async () =>
                                await DownloadFile(
                                    "PaymentOrder.pdf",
                                    Count == 1 ? "Скачать платёжку" : "Скачать платёжки",
                                    () =>
                                        DownloadTXTForBank(
                                            FirstNumber,
                                            LastNumber,
                                            bankAccountId,
                                            MobileDownloadBankPayRequestFileType.Pdf),
                                    SelfInsuranceAndPlannedPaymentCompleteViewModel.PageMode.DownloadedForBank),
                            false),

                        new MenuItem(
                            "Файл для интернет-банка",
                            async () =>
                                await DownloadFile(
                                    "1c_to_kl.txt",
                                    Count == 1 ? "Скачать платёжку" : "Скачать платёжки",
                                    () =>
                                        DownloadTXTForBank(
                                            FirstNumber,
                                            LastNumber,
                                            bankAccountId,
                                            MobileDownloadBankPayRequestFileType.OneCtoKl),
                                    SelfInsuranceAndPlannedPaymentCompleteViewModel.PageMode.DownloadedForBank),
                            false)
                    }
                )
                .SetCancelable(false)
                .SetCancelableWhenOsIs(MobilePlatform.Ios)
                .ShowAsync();
        }

        private async Task<IActionResult> CreateBankPayment(
            PaymentMethod selectedMethod,
            Func<MobileBankPayResult, Task<IActionResult>> onSuccess)
        {
            // The wait window passes a cancellation token to the action; the loop below checks it
            // before each poll.
            return await dialogs.NewWaitWindow()
                .SetWaitText(Count == 1 ? "Создаём платёжку" : "Создаём платёжки")
                .SetUncancelable(false)
                .SetAction(async token =>
                {
                    // The ticket identifies the server-side pay task and is reused in every status
                    // request.
                    var payTaskTicket = await StartBankPay(selectedMethod, token);
                    while (!token.IsCancellationRequested)
                    {
                        // Polls about once per second; Task.Delay with the token throws
                        // OperationCanceledException if cancellation happens during the wait. For
                        // example, InProgress at the first poll and Success at the second gives
                        // about two seconds before onSuccess runs.
                        await Task.Delay(1000, token);
                        var result = await GetBankPayStatus(payTaskTicket, token);
                        switch (result.Status)
                        {
                            case MobileBankPayResultStatus.Success:
                                return await onSuccess(result);
                            case MobileBankPayResultStatus.Fail:
                                // A failure replaces this screen with the fail screen and shows
                                // the server's error.
                                return GoToFullscreen<SelfInsuranceAndPlannedPaymentCompleteViewModel,
                                    SelfInsuranceAndPlannedPaymentCompleteViewModel.InitData>(
                                    SelfInsuranceAndPlannedPaymentCompleteViewModel.InitData.Fail(result.Error,
                                        GetSpecificDataForCompleteScreen()), ScreenHistory.SkipMyself);
                            case MobileBankPayResultStatus.InProgress:
                                // Breaks out of the switch only, so the while loop polls again.
                                break;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                    }
                    // Reached only when the token is cancelled between polls; it leaves the user
                    // on this screen.
                    return new NoActionResult();
                })
                .ShowAsync();
        }

        private async Task<MobileBankPayResult> GetBankPayStatus(string payTaskTicket, CancellationToken token)
        {            
            // Count goes along with the ticket in each status request.
            return await plannedPaymentApi.GetBankPayStatus(Count, payTaskTicket, token);
        }

        private async Task<IActionResult> DownloadFile(string filename, string title,
            Func<Task<Stream>> downloader, SelfInsuranceAndPlannedPaymentCompleteViewModel.PageMode successPageMode)
        {
            // Without permission to share files, it shows an alert and downloads nothing.
            var hasPermission = await filesService.CanShareFile();
            if (!hasPermission)
                return new AlertActionResult("Без доступа ко внешнему хранилищу " +
                                             "приложение не может сохранить временный файл с документом.");
            // The name is placed in the share folder so that the written file can be handed to the
            // share sheet.
            var tempFileName = ShareServiceBase.GetFileNameWithShareFolder(filename);

            return await waitWindowHelper.Load(async () =>
            {
                // The whole downloaded stream is read into memory before anything is written to
                // disk.
                var bytes = (await downloader()).ReadToEnd();

                // The using block closes the file before its full path is handed to ShareFile.
                using (var tempFile = filesService.Create(tempFileName, FileStorageMode.AppPrivate))
                    tempFile.Write(bytes, 0, bytes.Length);

                var shareResult = ShareResult.ShareFile(
                    filesService.GetFullName(tempFileName, FileStorageMode.AppPrivate), title);
                // Set only after a successful write, so that returning from the completion screen
                // triggers Reload.
                NeedToReload = true;
                return GoTo<SelfInsuranceAndPlannedPaymentCompleteViewModel,
                    SelfInsuranceAndPlannedPaymentCompleteViewModel.InitData>(
                    SelfInsuranceAndPlannedPaymentCompleteViewModel.InitData.Standard(successPageMode,
                        GetSpecificDataForCompleteScreen(), shareResult),
                    ScreenHistory.SkipMyself);
            });
        }

        /// <summary>
        /// Appends one bank entry per account, in the order given, merging the account with its
        /// optional per-bank info.
        /// </summary>
        private void CreateBanksList(List<PaymentMethod> items, IEnumerable<BankAccount> bankAccounts)
        {
            items.AddRange(
                bankAccounts
                    .Select(
                        x =>
                        {
                            var info = GetBankInfoOrNull(x.Id);
                            // Info that exists but disallows integrated pay downgrades the account
                            // to OldBank, which routes Complete to the download menu and shows the
                            // connect-to-bank text.
                            var lastAttemptWasManual = info != null && !info.CanDoIntegratedPay;
                            // When an account has no info, it gets no signature support, a
                            // suggested number of 0 and not-printed.
                            return new PaymentMethod
                            {
                                Title = BankAccountHelpers.AccountNumberSplit(x.AccountNumber),
                                Subtitle = x.BankName,
                                IntegrationState = lastAttemptWasManual
                                    ? MobileBankAccountIntegrationStatus.OldBank
                                    : x.IntegrationState,
                                IsDefault = x.IsDefault,
                                MethodType = PaymentMethodType.Bank,
                                BankAccount = x,
                                BankSupportPaymentsSignature = info?.SupportPaymentsSignature ?? false,
                                FirstPaymentOrderNumber = info?.FirstPaymentOrderNumber ?? 0,
                                PaymentNumberAlreadyPrinted = info?.PaymentNumberAlreadyPrinted ?? false
                            };
                        })
            );
        }

        private void CreateAddNewBankButton(List<PaymentMethod> items)
        {
            items.Add(new PaymentMethod
            {
                Title = "Добавить расчётный счёт",
                Subtitle = "После этого вы сможете работать с\u00A0ним в Эльбе",
                MethodType = PaymentMethodType.Add
            });
        }

        /// <summary>
        /// Order when bank accounts exist: accounts, UMoney, Sberbank cash, add account, save as
        /// planned. Without accounts the add-account button comes first.
        /// </summary>
        private PaymentMethod[] PrepareItems()
        {
            var result = new List<PaymentMethod>();

            var banks = organizationScope.GetRubList();
            // An empty rub list still yields the add-account entry, which keeps Items non-empty.
            if ((banks.Any()))
                CreateBanksList(result, banks);
            else
            {
                CreateAddNewBankButton(result);
            }

            // UMoney is offered only when there are UMoney payments to pay.
            if (UMoneyPayments != null && UMoneyPayments.Any())
            {
                result.Add(new PaymentMethod
                {
                    Title = "ЮMoney",
                    Subtitle = "Онлайн-оплата",
                    MethodType = PaymentMethodType.UMoney
                });
            }

            if (ShowCashInSberbank)
            {
                result.Add(new PaymentMethod
                {
                    Title = "Наличными через Сбербанк",
                    Subtitle = "Сбербанк",
                    MethodType = PaymentMethodType.CashInSberbank
                });
            }

            // With accounts present, the add-account button comes after the other payment options
            // instead of first.
            if (banks.Any())
            {
                CreateAddNewBankButton(result);
            }

            if (ShowAddToPlannedPayment)
            {
                result.Add(new PaymentMethod
                {
                    Title = "Добавить в раздел «Платёжки»",
                    Subtitle = "Оплатите позднее вместе с\u00A0другими платёжками одной пачкой",
                    MethodType = PaymentMethodType.CreatePlannedPayment
                });
            }

            // Order types are assigned first, then last, then second, and later ones overwrite
            // earlier ones. With one item it ends up Last. With two items they are First and
            // Second, because Second overwrites Last. With three items they are First, Second and
            // Last.
            var firstOrDefault = result.FirstOrDefault();
            if (firstOrDefault != null)
                firstOrDefault.OrderType = PaymentOrderType.First;

            var lastOrDefault = result.LastOrDefault();
            if (lastOrDefault != null)
                lastOrDefault.OrderType = PaymentOrderType.Last;

            if (result.Count > 1)
                result[1].OrderType = PaymentOrderType.Second;

            return result.ToArray();
        }

        /// <summary>
        /// Falls back to the selected account and the current PaymentOrder; .Value needs a non-null
        /// value from one of the two sources for each argument. PaymentOrder 12 gives firstNumber
        /// 12.
        /// </summary>
        private async Task<int[]> IsPaymentOrderAvailable(Guid? bankAccountId = null, int? firstNumber = null) =>
            await IsPaymentOrderAvailableFunc(
                (bankAccountId ?? SelectedMethod.BankAccount?.Id).Value,
                firstNumber ?? (int)PaymentOrder.Value);
    }
}
