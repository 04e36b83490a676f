/*
 * Drives a money list screen whose filter is fixed from outside: Init stores the filter in the
 * list's view builder and reloads, and the create, detail and caption members read that same
 * filter back. Clearing the filter and opening the filter screen do nothing, and adding a record
 * offers a two-item menu for incoming or outgoing money.
 */
namespace Kontur.Elba.Mobile.Core.Business.KdrLines
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;

    using Kontur.Elba.Mobile.Core.Analytics;
    using Kontur.Elba.Mobile.Core.Business.ElbaContent;
    using Kontur.Elba.Mobile.Core.Business.Helpers;
    using Kontur.Elba.Mobile.Core.Business.OrganizationSelection;
    using Kontur.Elba.Mobile.Core.DomainModel;
    using Kontur.Elba.Mobile.Core.DomainModel.ElbaContent;
    using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
    using Kontur.Elba.Mobile.Core.Exceptions;
    using Kontur.Elba.Mobile.Core.Helpers;
    using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
    using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
    using Kontur.Elba.Mobile.Core.PlatformDetecting;
    using Kontur.Elba.Mobile.Core.Storage;
    using Kontur.Elba.Mobile.Core.Synchronization;
    using Kontur.Elba.Mobile.Core.UI;
    using Kontur.Elba.Mobile.Core.UI.ActionResults;
    using Kontur.Elba.Mobile.Core.UI.Dialogs;

    public class PaymentsFilteredListViewModel : MainListElbaViewModel<KdrLineListViewData>, IInitableModel<KdrLineListFilterData>, IModalPage
    {
        private readonly KdrLineCreateService kdrLineCreateService;
        private readonly GoToMoneyHelpers goToMoneyHelpers;
        private readonly IDialogs dialogs;
        private readonly KdrLineListViewFilterTextGenerator kdrLineListViewFilterTextGenerator;
        private MenuItem[] addMoneyMenuItems;
        public IphoneVersion IphoneVersion;

        public PaymentsFilteredListViewModel(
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
            KdrLineListViewFilterTextGenerator kdrLineListViewFilterTextGenerator,
            IOrganizationScope organizationScope,
            FilterRepository filterRepository,
            IWhatsNewBannerService whatsNewBannerService)
            : base(
                server,
                sourceProviderFactory,
                currentPlatformDetector,
                organizationSelectionService,
                organizationRepository,
                analytics,
                exceptionsHandler,
                organizationScope,
                filterRepository,
                whatsNewBannerService)
        {
            // The list source provider doubles as the view builder; the cast throws if the factory
            // supplies any other provider type.
            this.KdrLineViewBuilder = (KdrLineViewBuilder)this.sourceProvider;
            this.kdrLineCreateService = kdrLineCreateService;
            this.goToMoneyHelpers = goToMoneyHelpers;
            this.dialogs = dialogs;
            this.kdrLineListViewFilterTextGenerator = kdrLineListViewFilterTextGenerator;
        }

        public override string Title => "Деньги";

        protected override WhatsNewTopic WhatsNewBannerTopic => WhatsNewTopic.Money;

        public override bool ShowOldFilter => true;

        public KdrLineViewBuilder KdrLineViewBuilder { get; }

        /// <summary>
        /// Rebuilt on every read, so it follows the current filter and whatever value the public
        /// IphoneVersion field holds.
        /// </summary>
        public override string[] FilterCaption => this.kdrLineListViewFilterTextGenerator.GetText(this.KdrLineViewBuilder.FilterData, this.IphoneVersion);

        /// <summary>
        /// The filter must be set before Reload so the reloaded list is built from it.
        /// </summary>
        public void Init(KdrLineListFilterData filter)
        {
            this.KdrLineViewBuilder.FilterData = filter;
            this.ListSource.Reload();
        }

        /// <summary>
        /// false selects incoming money and true outgoing; the current filter is passed along with
        /// the choice.
        /// </summary>
        public IActionResult CreateIncomingMoney(Action onErrorCallback) => this.kdrLineCreateService.GoToCreateKdrLine(
            false,
            this.KdrLineViewBuilder.FilterData,
            onErrorCallback);

        public IActionResult CreateOutcomingMoney(Action onErrorCallback) => this.kdrLineCreateService.GoToCreateKdrLine(
            true,
            this.KdrLineViewBuilder.FilterData,
            onErrorCallback);

        #region IListViewModel

        /// <summary>
        /// The menu is built once and reused; its actions read FilterData only when chosen, so a
        /// filter set later by Init still applies.
        /// </summary>
        public override Task<IActionResult> AddNew()
        {
            if (this.addMoneyMenuItems == null)
            {
                this.addMoneyMenuItems = new[]
                {
                    new MenuItem("Поступление", () => this.kdrLineCreateService.GoToCreateKdrLine(false, this.KdrLineViewBuilder.FilterData)),
                    new MenuItem("Списание", () => this.kdrLineCreateService.GoToCreateKdrLine(true, this.KdrLineViewBuilder.FilterData))
                };
            }

            return this.dialogs.NewMenu().AddButtons(this.addMoneyMenuItems).ShowAsync();
        }

        public override async Task UpdateListIfEdited()
        {
            await this.ReloadData(true);
        }

        /// <summary>
        /// The empty panel appears only when the list source has no items.
        /// </summary>
        public override bool IHaveNoItemsAndIMustShowPanel() => !this.ListSource.Any();

        /// <summary>
        /// Nothing to clear here: the filter comes only from Init.
        /// </summary>
        public override void ClearFilterWithoutReloading()
        {
        }

        public override bool FilterTurnedOn => true;

        public override Task<IActionResult> GoToDetail(KdrLineListViewData item) => this.goToMoneyHelpers.GoToDetail(
            item.KdrLine,
            this.KdrLineViewBuilder.FilterData);

        /// <summary>
        /// Clearing and opening the filter screen are no-ops, consistent with FilterTurnedOn always
        /// being true.
        /// </summary>
        public override Task<IActionResult> ClearFilter() => Task.FromResult<IActionResult>(new NoActionResult());

        public override Task<IActionResult> GoToFilterScreen() => Task.FromResult<IActionResult>(new NoActionResult());

        /// <summary>
        /// Returns true as this modal page's result.
        /// </summary>
        public object Output() => true;
        #endregion
    }
}
