/*
 * Shows, as a modal page, the money lines paid toward one self-insurance tax receiver for one
 * year, and lets the user edit them, add new ones and read about any overpayment. Init must run
 * first: it stores the task information passed in by the caller, sets the receiver and year filter
 * on the list builder and reloads the list. After an edit, UpdateListIfEdited fetches fresh task
 * information from the server, and Output hands it back to the opener. Filtering is switched off,
 * so the filter-related overrides do nothing. ShowOverpayment offers a button that downloads a
 * statement template and shares it as a file.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.Api.Reports;
using Kontur.Elba.Mobile.Core.Business.ElbaContent;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.Business.OrganizationSelection;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Exceptions;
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
using Kontur.Elba.Xamarin.DataContracts.CrossplatformEnums;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting;

namespace Kontur.Elba.Mobile.Core.Business.SelfInsurance
{
    public class SelfInsurancePaymentsListViewModel : MainListElbaViewModel<KdrLineListViewData>, IInitableModel<SelfInsurancePaymentsListViewModel.InitData>, IModalPage
    {
        private readonly KdrLineCreateService kdrLineCreateService;
        private readonly GoToMoneyHelpers goToMoneyHelpers;
        private readonly IDialogs dialogs;
        private readonly KdrLineUpdatedMarker kdrLineUpdatedMarker;
        private readonly ISelfInsuranceApi selfInsuranceApi;
        private readonly WaitWindowHelper waitWindowHelper;
        private readonly SelfInsuranceAnalitics selfInsuranceAnalitics;
        private readonly IFilesService filesService;
        /// <summary>
        /// Created on first download and then reused for every later download from this instance.
        /// </summary>
        private HttpClient httpClient;

        /// <summary>
        /// Data the opener passes to Init; Information carries both the task information and the
        /// task it belongs to.
        /// </summary>
        public class InitData
        {
            public string Title { get; set; }
            public MobileTaxReceiver? TaxReceiver { get; set; }
            public int Year { get; set; }
            public SelfInsuranceViewModelInitInformation Information { get; set; }
        }

        public KdrLineViewBuilder KdrLineViewBuilder { get; }

        public override string[] FilterCaption => new string[] { };

        private const string nbsp = "\u00A0";

        /// <summary>
        /// Only meaningful when ShowOverpayments is true, since Overpayments can be zero or
        /// negative.
        /// </summary>
        public string OverpaymentsTitle => "У вас переплата за этот год " + MoneyHelpers.FormatMoneyWithCopecksAndSpaces(Overpayments, roubleSign: true) + " ₽.";

        /// <summary>
        /// Total paid minus the maximum due, for the current receiver only. For example, payments
        /// of 40 000 and 20 000 against a maximum of 55 000 give 5 000. It reads information and
        /// taxReceiver, so it depends on Init having run.
        /// </summary>
        private decimal Overpayments => 
            information.Payments
            .Where(x => x.Type == taxReceiver).Sum(x=> x.Sum) - 
            information.PaymentsMax
            .Where(x => x.Type == taxReceiver).Sum(x => x.Sum);

        public bool ShowOverpayments =>  Overpayments > 0; 

        /// <summary>
        /// Rows without a KdrLine are skipped, so only real money lines add to the total.
        /// </summary>
        public decimal Sum => ListSource
            .Where(x => x.KdrLine != null)
            .Sum(x => x.KdrLine.Sum);

        public SelfInsurancePaymentsListViewModel(
            IServer server,
            Func<IListSourceProvider<KdrLineListViewData>> sourceProviderFactory, 
            OrganizationRepository organizationRepository, 
            ICurrentPlatformDetector currentPlatformDetector,
            OrganizationSelectionService organizationSelectionService,
            KdrLineCreateService kdrLineCreateService,
            AnalyticsWrapper analytics,
            ExceptionsHandler exceptionsHandler,
            GoToMoneyHelpers goToMoneyHelpers,
            IDialogs dialogs,
            KdrLineUpdatedMarker kdrLineUpdatedMarker,
            ISelfInsuranceApi selfInsuranceApi,
            WaitWindowHelper waitWindowHelper,
            SelfInsuranceAnalitics selfInsuranceAnalitics,
            IFilesService filesService,
            IOrganizationScope organizationScope,
            FilterRepository filterRepository,
            IWhatsNewBannerService whatsNewBannerService
            ) : base(server, sourceProviderFactory, currentPlatformDetector, organizationSelectionService,
                organizationRepository, analytics, exceptionsHandler, organizationScope, filterRepository, whatsNewBannerService
            )
        {
            // The list source set up by the base class must be a KdrLineViewBuilder, otherwise
            // this cast throws. Keeping it typed gives direct access to FilterData.
            KdrLineViewBuilder = (KdrLineViewBuilder)sourceProvider;
            this.kdrLineCreateService = kdrLineCreateService;
            this.goToMoneyHelpers = goToMoneyHelpers;
            this.dialogs = dialogs;
            this.kdrLineUpdatedMarker = kdrLineUpdatedMarker;
            this.selfInsuranceApi = selfInsuranceApi;
            this.waitWindowHelper = waitWindowHelper;
            this.selfInsuranceAnalitics = selfInsuranceAnalitics;
            this.filesService = filesService;
        }

        public void Init(InitData data)
        {
            selfInsuranceAnalitics.SetPlace(data.Title);
            Title = data.Title;
            // These fields feed Overpayments, UpdateListIfEdited and Output, so they must be set
            // before the list is shown or queried.
            information = data.Information.Information;
            taskIdentity = data.Information.Task.Identity;
            task = data.Information.Task;
            taxReceiver = data.TaxReceiver;

            // The filter is built from an empty one, so only the receiver and year limit the list.
            var filterData = KdrLineListFilterData.CreateEmpty()
                .ChangeSelfInsuranceTaxReceiver(new KdrLineListFilterData.SelfInsurancePaymentFilter
                {
                    TaxReceiver = data.TaxReceiver,
                    Year = data.Year
                });

            // The filter is assigned before Reload so the first load already returns only this
            // receiver's lines for this year.
            KdrLineViewBuilder.FilterData = filterData;
            ListSource.Reload();
        }

        /// <summary>
        /// Replaced after an edit by UpdateListIfEdited; it is the value returned to the opener
        /// through Output.
        /// </summary>
        private MobileSelfInsuranceTaskInfo information;
        private MobileTaskIdentity taskIdentity;
        private MobileTaxReceiver? taxReceiver;
        private ReportingTask task;

        public override Task<IActionResult> AddNew()
        {
            // Passes the current receiver and year filter to the create flow together with the
            // self-insurance flag.
            var addResult =
                kdrLineCreateService.GoToCreateKdrLine(
                    isSelfInsurancePayment: true,
                    kdrLineFilterData: KdrLineViewBuilder.FilterData
                );
            return Task.FromResult(addResult);
        }

        /// <summary>
        /// Runs when the list needs refreshing after returning from a detail or create screen. Task
        /// information is fetched again only when the marker reports an edit. The list is reloaded
        /// every time.
        /// </summary>
        public override async Task UpdateListIfEdited()
        {
            if (kdrLineUpdatedMarker.IsUpdated())
            {
                selfInsuranceAnalitics.Send("отредактировали деньги");
                await waitWindowHelper.Save(async () =>
                {
                    // Waits for the pending sync pull so the server-side task information includes
                    // the edit.
                    await server.WaitPullEnds();
                    var info = await selfInsuranceApi.GetTaskInfo(taskIdentity);
                    information = info;
                    // The marker is cleared only after the new information is stored. If the fetch
                    // throws, the marker stays set and the next call tries again.
                    kdrLineUpdatedMarker.SetNotUpdated();
                });
            }

            await ReloadData(true);
            // Lets the view hook in after the reload; nothing happens if no handler is set.
            ForceScatter?.Invoke();
        }

        public override bool IHaveNoItemsAndIMustShowPanel()
        {
            return !ListSource.Any();
        }

        public override void ClearFilterWithoutReloading()
        {
        }

        public override bool FilterTurnedOn => false;

        public override Task<IActionResult> GoToDetail(KdrLineListViewData item)
        {
            // Rows without a money line have no detail screen and produce NoActionResult.
            if (item.KdrLine != null)
            {
                return goToMoneyHelpers.GoToDetail(item.KdrLine, KdrLineViewBuilder.FilterData, rvoPlanInfo: null);
            }
            return Task.FromResult((IActionResult) new NoActionResult());
        }

        public override Task<IActionResult> ClearFilter()
        {
            return Task.FromResult((IActionResult) new NoActionResult());
        }

        public override Task<IActionResult> GoToFilterScreen()
        {
            return Task.FromResult((IActionResult) new NoActionResult());
        }

        /// <summary>
        /// Meant to be shown when ShowOverpayments is true. It reads
        /// information.OverpaymentDocumentUrl when the download button is pressed.
        /// </summary>
        public Task<IActionResult> ShowOverpayment()
        {
            var button = new ButtonForAlert("Скачать шаблон заявления",
                    () =>
                    {
                        selfInsuranceAnalitics.Send("скачать шаблон заявления о переплате");
                        return waitWindowHelper.Wait(async () =>
                        {
                            // Sharing is checked before downloading, so nothing is fetched when
                            // the file could not be shared anyway.
                            if (!await filesService.CanShareFile())
                            {
                                return new AlertActionResult("Без доступа ко внешнему хранилищу приложение не может сохранить временный файл с документом для отправки.");
                            }
                            var url = information.OverpaymentDocumentUrl;

                            // The file name comes from the last URL segment without its final
                            // extension. For example, "…/Zayavlenie%20o%20vozvrate.docx" splits
                            // into ["Zayavlenie%20o%20vozvrate", "docx"], the name part is
                            // URL-decoded to "Zayavlenie o vozvrate" and then cleaned. Inner dots
                            // are dropped by the empty join, so "a.b.docx" gives "ab".
                            var parts = url.Split('/').Last().Split('.');
                            var fileName =
                                FileHelpers.ClearFileName(WebUtility.UrlDecode(string.Join("",
                                    (parts.Length > 1) ? parts.Take(parts.Length - 1) : parts)));

                            // The extension is the text after the last dot of the whole URL.
                            var fileExtention = information.OverpaymentDocumentUrl.Split('.').Last();


                            var fileNameWithextention = fileName + "." + fileExtention;


                            // A fixed file name in a shared folder, so downloading the same
                            // template again writes to the same path.
                            var savedFileNameWithFolder = "share_files/" + fileNameWithextention;

                            if (httpClient == null)
                            {
                                httpClient = new HttpClient();
                            }
                            var uri = new Uri(information.OverpaymentDocumentUrl);

                            var response = await httpClient.GetAsync(uri);

                            if (!response.IsSuccessStatusCode)
                            {
                                return new AlertActionResult("Ошибка скачивания файла");
                            }

                            var file = await response.Content.ReadAsStreamAsync();

                            // The whole response body is read into memory before it is written to
                            // app-private storage.
                            var data = file.ReadToEnd();
                            
                            using (var stream = filesService.Create(savedFileNameWithFolder,
                                FileStorageMode.AppPrivate))
                            {
                                stream.Write(data, 0, data.Length);
                            }

                            // Shares the saved file by its full path; the stream is already closed
                            // by the using block.
                            return ShareResult.ShareFile(
                                filesService.GetFullName(savedFileNameWithFolder, FileStorageMode.AppPrivate),
                                title: "Шаблон заявления о переплате");
                        }, message: "Скачиваем...");


                    }
                );

            var buttonHide = new ButtonForAlert("Закрыть");

            const string nbsp = "\u00A0";

            // On platforms other than Android, the message starts with an extra line break.
            var isAndroid = (currentPlatformDetector.GetPlatform() == MobilePlatform.Android);

            // Non-breaking spaces keep short words attached to their neighbours so lines don't
            // wrap after them.
            var message = (isAndroid ? "" : "\n") + 
                          "Есть два варианта:\n\n" +
                          $"1.{nbsp}Ничего не{nbsp}делать. "+
                          "Тогда налоговая учтёт переплату в" +
                          $"{nbsp}счёт будущих платежей, и" +
                          $"{nbsp}в{nbsp}следующем году вы заплатите меньше.\n\n" +
                          $"2.{nbsp}Вернуть переплату. Для" +
                          $"{nbsp}этого подайте в{nbsp}налоговую заявление на{nbsp}возврат.\n";

            return dialogs.NewAlert()
                .SetTitle($"Что делать с{nbsp}переплатой?")
                .SetMessage(message)
                .SetMainButton(button)
                .SetHideButton(buttonHide)
                .SetIosLeftAlignedMiniText(true)
                .ShowAsync();
        }

        /// <summary>
        /// Wraps the possibly refreshed information with the original task. The opener casts it
        /// back to SelfInsuranceViewModelInitInformation.
        /// </summary>
        public object Output() => new SelfInsuranceViewModelInitInformation(information, task);
        
        
        /// <summary>
        /// Optional hook called at the end of UpdateListIfEdited.
        /// </summary>
        public Action ForceScatter;
    }
}
