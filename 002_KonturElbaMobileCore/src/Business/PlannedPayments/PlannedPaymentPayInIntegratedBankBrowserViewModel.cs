/*
 * Shows the bank's payment page in an in-app browser and detects when the bank redirects back to
 * the Elba server. Init must run before UrlChanged, because it supplies the start Url, the bank
 * account, the processed payments and SpecificData with its signature behavior. On each URL change
 * that points to the current server, the redirect URL goes to that behavior inside the wait
 * window. The number of payments it confirms picks the fail, partial-fail or success result
 * screen.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance;
using JetBrains.Annotations;

namespace Kontur.Elba.Mobile.Core.Business.PlannedPayments
{
    public class PlannedPaymentPayInIntegratedBankBrowserViewModel : ElbaViewModel, IInitableModel<PlannedPaymentPayInIntegratedBankBrowserViewModel.InitData>
    {
        private readonly ElbaEndpoint elbaEndpoint;
        private readonly WaitWindowHelper waitWindowHelper;
        /// <summary>
        /// Taken from SpecificData in Init, and null when SpecificData is null.
        /// </summary>
        private IHandlePaymentsSignatureBehavior handlePaymentsSignatureBehavior { get; set; }

        public override string Title => "Загрузка...";

        private MobileBankPayResultProcessedPayment[] ProcessedPayments { get; set; }

        private SelfInsuranceAndPlannedPaymentCompleteViewModel.InitData.SpecificData SpecificData { get; set; }

        public string Url { get; private set; }

        private Guid BankAccountId;


        public PlannedPaymentPayInIntegratedBankBrowserViewModel(ElbaEndpoint elbaEndpoint, WaitWindowHelper waitWindowHelper)
        {
            this.elbaEndpoint = elbaEndpoint;
            this.waitWindowHelper = waitWindowHelper;
        }

        public void Init(InitData data)
        {
            Url = data.Url;
            BankAccountId = data.BankAccountId;
            SpecificData = data.SpecificData;
            ProcessedPayments = data.ProcessedPayments;
            handlePaymentsSignatureBehavior = data.SpecificData?.HandlePaymentsSignatureBehavior;
        }

        public async Task<IActionResult> UrlChanged(string url)
        {
            // A filled url must be an absolute URI, because new Uri throws for anything else. The
            // host check is a substring match against the current server value, and any other url,
            // including an empty one, returns NoActionResult.
            if (url.IsFilled() && new Uri(url).Host.Contains(elbaEndpoint.GetCurrentServer()))
            {
                return await waitWindowHelper.Save(async () =>
                {
                    var numberSuccessfullyDoPayment = await handlePaymentsSignatureBehavior?.HandlePaymentsSignature(BankAccountId, url, ProcessedPayments);
                    // Example with SpecificData.PaymentsCount of 3: 0 confirmed shows the Fail
                    // page, 2 shows PartFail reporting 2, and 3 or more shows Success. All three
                    // pass ScreenHistory.SkipMyself, and the Fail page is opened with GoTo rather
                    // than GoToFullscreen.
                    if (numberSuccessfullyDoPayment == 0)
                        return GoTo<SelfInsuranceAndPlannedPaymentCompleteViewModel
                                , SelfInsuranceAndPlannedPaymentCompleteViewModel.InitData>
                                (SelfInsuranceAndPlannedPaymentCompleteViewModel.InitData.Standard(SelfInsuranceAndPlannedPaymentCompleteViewModel.PageMode.Fail, SpecificData, null),
                                    ScreenHistory.SkipMyself);
                    if (numberSuccessfullyDoPayment < SpecificData.PaymentsCount)
                        return GoToFullscreen<SelfInsuranceAndPlannedPaymentCompleteViewModel
                                , SelfInsuranceAndPlannedPaymentCompleteViewModel.InitData>(SelfInsuranceAndPlannedPaymentCompleteViewModel.InitData.PartFail(numberSuccessfullyDoPayment, SpecificData), ScreenHistory.SkipMyself);
                    return GoToFullscreen<SelfInsuranceAndPlannedPaymentCompleteViewModel
                            , SelfInsuranceAndPlannedPaymentCompleteViewModel.InitData>
                            (SelfInsuranceAndPlannedPaymentCompleteViewModel.InitData.Standard(SelfInsuranceAndPlannedPaymentCompleteViewModel.PageMode.Success, SpecificData, null),
                                ScreenHistory.SkipMyself);
                });
            }
            return new NoActionResult();
        }

        [PublicAPI]
        public class InitData
        {
            public MobileBankPayResultProcessedPayment[] ProcessedPayments { get; }
            public Guid BankAccountId { get; }
            public string Url { get; }
            public SelfInsuranceAndPlannedPaymentCompleteViewModel.InitData.SpecificData SpecificData { get; }

            public InitData(Guid bankAccountId, string url, MobileBankPayResultProcessedPayment[] processedPayments, SelfInsuranceAndPlannedPaymentCompleteViewModel.InitData.SpecificData specificData)
            {
                ProcessedPayments = processedPayments;
                BankAccountId = bankAccountId;
                SpecificData = specificData;
                Url = url;
            }
        }
    }
}
