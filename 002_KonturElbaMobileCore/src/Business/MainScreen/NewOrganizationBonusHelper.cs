/*
 * Supplies the texts, eligibility checks and activation flow for the free-period bonus offered to
 * a new organization. Eligibility and the IP-specific wording are derived from the active
 * organization in OrganizationRepository on each access. Activate shows a wait window, runs
 * TryActivateBonus, and opens the result screen with the activation result as its input.
 * TryActivateBonus first pushes the requisites to the server and synchronizes around the API call.
 */
using Kontur.Elba.Mobile.Core.Api;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.Synchronization.Commands;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;
using System.Threading;
using System.Threading.Tasks;

namespace Kontur.Elba.Mobile.Core.Business.MainScreen
{
    public class NewOrganizationBonusHelper
    {
        private readonly IMobileBonusActivationApi mobileBonusActivationApi;
        private readonly WaitWindowHelper waitWindowHelper;
        private readonly Server server;
        private readonly OrganizationRepository organizationRepository;

        /// <summary>
        /// Opened by GoToNewOrganizationBonusTermsWeb as a plain URL action result.
        /// </summary>
        public const string GoToNewOrganizationBonusTermsUrl = "https://files.example/Files/userfiles/file/Docs/NewIpYearConditions.docx?v=1594286277";

        public NewOrganizationBonusHelper(
            OrganizationRepository organizationRepository,
            IMobileBonusActivationApi mobileBonusActivationApi,
            WaitWindowHelper waitWindowHelper,
            Server server)
        {
            this.organizationRepository = organizationRepository;
            this.mobileBonusActivationApi = mobileBonusActivationApi;
            this.waitWindowHelper = waitWindowHelper;
            this.server = server;
        }

        public static string Title => "Активируйте бесплатный период";

        public static string SettingsTitle => "Активируйте бесплатный период на\u00A0тарифе «Премиум»";

        public static string DescriptionText => "Укажите ИНН и получите 30 дней Эльбы на\u00A0тарифе «Премиум» бесплатно.";

        public static string IpDescriptionText => "А если вы зарегистрировали ИП не больше 3\u00A0месяцев назад, то мы подарим вам целый\u00A0год.";

        public static string GetGoToTariffsHtml() => "Чтобы пользоваться всеми возможностями Эльбы, <a href='#'>выберите тариф в браузере</a>";

        public static string SettingsText = "Активируйте бесплатный период на\u00A0тарифе «Премиум»";

        /// <summary>
        /// True only when there is an active organization and it is an IP; the terms button follows
        /// the same rule.
        /// </summary>
        public bool ShowNewOrganizationBonusIpDescription
        {
            get
            {
                var activeOrganization = this.organizationRepository.Get();
                return activeOrganization != null && activeOrganization.IsIp();
            }
        }

        public bool ShowNewOrganizationTermsButton => this.ShowNewOrganizationBonusIpDescription;

        /// <summary>
        /// Requires an active organization whose bonus flag is set and whose OrganizationCount is
        /// below 2. A count of 1 qualifies, a count of 2 does not, and no active organization gives
        /// false.
        /// </summary>
        public bool CanGetNewOrganizationBonus
        {
            get
            {
                var activeOrganization = this.organizationRepository.Get();
                if (activeOrganization == null)
                {
                    return false;
                }

                return activeOrganization.CanGetNewOrganizationBonus && activeOrganization.OrganizationCount < 2;
            }
        }

        public static IActionResult GoToNewOrganizationBonusTermsWeb()
        {
            return new GoToUrlActionResult(GoToNewOrganizationBonusTermsUrl);
        }

        public async Task<IActionResult> Activate(ScreenHistory screenHistory)
        {
            // The wait window's Save wrapper encloses both the activation and the navigation, so
            // the result screen is built only after TryActivateBonus completes.
            return await this.waitWindowHelper.Save(async () => ElbaViewModel.GoToFullscreen<NewOrganizationBonusResultViewModel, MobileBonusActivationResult>(await this.TryActivateBonus(), screenHistory));
        }

        /// <summary>
        /// Runs its steps strictly in order. It waits until a SaveRequisitesCommand for the active
        /// organization completes, waits for any running pull to end, and calls the activation API.
        /// It then pulls again, so local data reflects the activation before the result is
        /// returned.
        /// </summary>
        public async Task<MobileBonusActivationResult> TryActivateBonus()
        {
            var cancellationSource = new CancellationTokenSource();
            var cancellationToken = cancellationSource.Token;

            await this.server.WaitForCompletion(new SaveRequisitesCommand(organizationRepository.Get().Id), cancellationToken);

            await this.server.WaitPullEnds();
            var result = await this.mobileBonusActivationApi.Activate();
            await server.Pull();

            return result;
        }
    }
}
