/*
 * Backs a modal page for editing the excess of the minimum tax over the computed USN tax for one
 * task. Init seeds the editable value from the manual sum when present, otherwise from the auto
 * sum. Save sends a new value to the API only when it differs from that starting value, and Output
 * then reports whether a save happened. Init must run before Save, the reset action or the hint
 * text, since they read the fields it sets.
 */
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api.Reports;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting;

namespace Kontur.Elba.Mobile.Core.Business.SelfInsurance
{
    public class SelfInsuranceUsnExcessViewModel : ElbaViewModel, IInitableModel<SelfInsuranceUsnExcessViewModel.InitData>, IModalPage
    {
        private readonly ISelfInsuranceApi selfInsuranceApi;
        private readonly ICurrentPlatformDetector currentPlatformDetector;

        /// <summary>
        /// Set only after SetUsnExcess returns; Output hands it back so the caller can tell whether
        /// the data changed.
        /// </summary>
        private bool isUpdated;

        private MobileTaskIdentity taskIdentity;
        private MobileUsnExcess currentExcess;
        /// <summary>
        /// Value shown at Init, kept as the baseline that Save compares the edited value against.
        /// </summary>
        private decimal currentExcessValue;

        public override string Title => "Минимальный налог над исчисленным";

        public bool ShowResetButton { get; set; }

        public decimal? Excess { get; set; }

        public string UsnExcessHint => $"Превышение минимального налога над исчисленным за {taskIdentity.Year - 1} год";

        public string ExcessSubtitleText
        {
            get
            {
                // iOS gets plain newlines and other platforms get HTML line breaks, as the text
                // also carries an HTML anchor.
                var lineFeed = currentPlatformDetector.GetPlatform() == MobilePlatform.Ios ? "\n" : "<br/>";
                return "Если за прошлый год вы заплатили минимальный налог — 1% от дохода, то можете учесть в расходах сумму, которая превысила единый налог УСН."
                       + lineFeed + "<a href=\"https://help.example/enquiry/53\">Подробнее в статье</a>"
                       + lineFeed + lineFeed + "Например, налог УСН за прошлый год — 1 000 ₽, а минимальный налог — 5 000 ₽."
                       + lineFeed + "В этом году в расходы можно списать 4 000 ₽.";
            }
        }

        public SelfInsuranceUsnExcessViewModel(
            ISelfInsuranceApi selfInsuranceApi,
            ICurrentPlatformDetector currentPlatformDetector)
        {
            this.selfInsuranceApi = selfInsuranceApi;
            this.currentPlatformDetector = currentPlatformDetector;
        }

        public void Init(InitData data)
        {
            taskIdentity = data.TaskIdentity;
            currentExcess = data.Excess;
            currentExcessValue = currentExcess.ManualSum ?? currentExcess.AutoSum;

            Excess = currentExcessValue;
            // Reset is offered only when a manual sum overrides a different auto sum, e.g. manual
            // 4000 with auto 3000 shows it, while manual equal to auto hides it.
            ShowResetButton = currentExcess.ManualSum != null && currentExcess.ManualSum != currentExcess.AutoSum;
        }

        public object Output()
        {
            return isUpdated;
        }

        public async Task<IActionResult> Save()
        {
            // An empty field counts as zero, so clearing the input and saving over a non-zero
            // baseline stores 0.
            var newExcessValue = Excess ?? 0;

            // An unchanged value skips the API call and leaves isUpdated false.
            if (currentExcessValue != newExcessValue)
            {
                await selfInsuranceApi.SetUsnExcess(taskIdentity, newExcessValue);
                isUpdated = true;
            }

            return Close();
        }

        public IActionResult GoToArticle()
        {
            const string url = "https://help.example/enquiry/53";
            return new GoToUrlActionResult(url, true, false);
        }

        public IActionResult ResetExcessValue()
        {
            // Only changes the edited value; nothing is sent until Save, and ShowResetButton is
            // left as it was.
            Excess = currentExcess.AutoSum;
            return NoActionResult.Instance;
        }

        /// <summary>
        /// Carries the task and its current excess into Init.
        /// </summary>
        public class InitData
        {
            public MobileTaskIdentity TaskIdentity { get; private set; }
            public MobileUsnExcess Excess { get; private set; }

            public InitData(MobileTaskIdentity taskIdentity, MobileUsnExcess usnExcess)
            {
                TaskIdentity = taskIdentity;
                Excess = usnExcess;
            }
        }
    }
}
