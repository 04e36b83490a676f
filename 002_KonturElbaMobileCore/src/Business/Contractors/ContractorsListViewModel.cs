/*
 * View model for the contractor list screen. It pages data through the ContractorViewBuilder that
 * the base class holds as its source provider. The group filter lives in that builder's Group
 * property; GoToFilterScreen and ClearFilter write it and reload the list source. Reinit caches
 * the combobox choices, including two fixed entries for all groups and for ungrouped contractors,
 * and runs again after pull-to-refresh. UpdateListIfEdited reloads only when
 * ContractorUpdatedMarker reports an edit. The add actions send an analytics event before opening
 * the INN-based create screen.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Linq.Expressions;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.Modals.Combobox;
using Kontur.Elba.Mobile.Core.Business.OrganizationSelection;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
using Kontur.Elba.Mobile.Core.DomainModel.ElbaContent;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.Business.ElbaContent;
using Kontur.Elba.Mobile.Core.DomainModel.Groups;
using GroupType = Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.MobileGroupType;

namespace Kontur.Elba.Mobile.Core.Business.Contractors
{
    public class ContractorsListViewModel : MainListElbaViewModel<ContractorViewData>
    {
        private readonly ContractorUpdatedMarker contractorUpdatedMarker;
        private readonly OfflineAnalytics offlineAnalitics;
        private readonly IGoToComboboxHelper comboboxHelper;
        private readonly ContractorViewBuilder contractorViewBuilder;

        public override string Title { get { return "Контрагенты"; } }
        protected override WhatsNewTopic WhatsNewBannerTopic { get { return WhatsNewTopic.Contractors; } }
        /// <summary>
        /// Combobox choices built by Reinit. The first two entries are always the fixed all-groups
        /// and without-group items.
        /// </summary>
        private ContractorGroupItemForComboboxFilter[] contractorGroups { get; set; }

        public ContractorsListViewModel(IServer server,
                             Func<IListSourceProvider<ContractorViewData>> sourceProviderFactory,
                             ICurrentPlatformDetector currentPlatformDetector,
                             ContractorUpdatedMarker contractorUpdatedMarker,
                             OrganizationScope organizationScope, 
                             OfflineAnalytics offlineAnalitics, 
                             IGoToComboboxHelper comboboxHelper, 
                             OrganizationSelectionService organizationSelectionService, 
                             OrganizationRepository organizationRepository, 
                             AnalyticsWrapper analytics,
                             ExceptionsHandler exceptionsHandler, 
                             IAbonentContext abonentContext,
                             FilterRepository filterRepository,
                             IWhatsNewBannerService whatsNewBannerService)
            : base(server, sourceProviderFactory, currentPlatformDetector,
                organizationSelectionService, organizationRepository, analytics,
                exceptionsHandler, organizationScope, filterRepository, whatsNewBannerService)
        {
            this.contractorUpdatedMarker = contractorUpdatedMarker;
            this.offlineAnalitics = offlineAnalitics;
            this.comboboxHelper = comboboxHelper;
            // The cast needs the base's source provider, made by sourceProviderFactory, to be a
            // ContractorViewBuilder; otherwise the constructor throws InvalidCastException.
            contractorViewBuilder = (ContractorViewBuilder) sourceProvider;
            Reinit();
            IsNoManager = !ContextHelpers.IsManager(abonentContext);
        }

        bool IsNoManager { get; }

        public string EmptyListText
        {
            get
            {
                // Users who are not managers get the longer text, which also mentions receipts and
                // write-offs.
                return IsNoManager
                    ? "В этом разделе появятся клиенты\nи поставщики, которых вы укажете\nв документах, поступлениях\nили списаниях"
                    : "В этом разделе появятся клиенты\nи поставщики, которых вы укажете\nв документах";
            }
        }

        public override bool FilterTurnedOn
        {
            // True for any chosen id, including Guid.Empty, so the without-group choice also
            // counts as an active filter.
            get { return contractorViewBuilder.Group.Id.HasValue; }
        }

        public override string[] FilterCaption
        {
            get { return new[] { FilterText }; }
        }

        public override bool ShowOldFilter
        {
            get { return true; }
        }

        string FilterText
        {
            get { return "Группа: " + contractorViewBuilder.Group.Name; }
        }

        /// <summary>
        /// Clears the marker before reloading, so one edit triggers one reload. With no edit it
        /// returns a completed task and leaves the list as it is.
        /// </summary>
        public override Task UpdateListIfEdited()
        {
            if (!contractorUpdatedMarker.IsUpdated())
                return Task.FromResult(0);

            contractorUpdatedMarker.SetNotUpdated();
            return ReloadData(true);
        }

        public void Reinit()
        {
            // Takes groups of the contractor type sorted by name. The later Prepend lands first,
            // so groups B and A give [Все группы, Без группы, A, B]. ToArray runs the query before
            // Select builds the items in memory.
            contractorGroups = organizationScope.Select<Group>()
                .Where(x => x.Type == GroupType.Contractors)
                .OrderBy(x => x.Name)
                .ToArray()
                .Select(x => new ContractorGroupItemForComboboxFilter(new ContractorGroupItem(x.Id, x.Name)))
                .Prepend(new ContractorGroupItemForComboboxFilter(new ContractorGroupItem(Guid.Empty, "Без группы")))
                .Prepend(new ContractorGroupItemForComboboxFilter(new ContractorGroupItem(null, "Все группы")))
                .ToArray();
        }

        public override Task<IActionResult> AddNew()
        {
	        offlineAnalitics.SendEvent("CreateContractor");
	        return Task.FromResult<IActionResult>(
                GoToFullscreen<CreateContractorFromFocusViewModel>(ScreenHistory.Push));
        }

        protected override void AfterPullToRefresh()
        {
            Reinit();
        }

        /// <summary>
        /// Checks whether any contractor exists at all, ignoring the group filter, so an empty
        /// group does not count as no items.
        /// </summary>
        public override bool IHaveNoItemsAndIMustShowPanel()
        {
            return !organizationScope.Select<Contractor>().Any();
        }

        /// <summary>
        /// Resets Group to no filter without reloading. The caption then shows the all-groups name.
        /// </summary>
        public override void ClearFilterWithoutReloading()
        {
            contractorViewBuilder.Group = new ContractorGroupItem(null, "Все группы");
        }
        
        public override Task<IActionResult> GoToDetail(ContractorViewData item)
        {
            return Task.FromResult<IActionResult>(
                GoTo<DetailContractorViewModel, DetailContractorViewModel.InitData>(item.Contractor.Id, ScreenHistory.Push));
        }

        public override async Task<IActionResult> GoToFilterScreen()
        {
            var inputData = new ComboboxViewModelInputData<ContractorGroupItemForComboboxFilter>
            {
                Title = "Группы",
                Items = contractorGroups.WrapToComboboxDataWrapDictionary(new ContractorGroupItemForComboboxFilter(contractorViewBuilder.Group))
            };
            // The callback changes the filter only when the combobox reports NeedSave. The list
            // reloads first, and ForceNoItemsUpdate runs after the reload finishes.
            return await comboboxHelper.GoToCombobox(inputData, async data =>
            {
                if (data.NeedSave)
                {
                    await ChangeFilter(new ContractorGroupItem(data.SelectedValue.Id, data.SelectedValue.Name));
                    ForceNoItemsUpdate.Invoke();
                }
            });
        }

        public IActionResult AddButtonClick()
        {
            // Same analytics event and navigation as AddNew, but returns the result directly
            // rather than as a Task.
            offlineAnalitics.SendEvent("CreateContractor");
            return GoToFullscreen<CreateContractorFromFocusViewModel>(ScreenHistory.Push);
        }

        public override async Task<IActionResult> ClearFilter()
        {
            // A null id removes the group filter as ClearFilterWithoutReloading does, but the
            // caption name is ВСЕ and the list reloads.
            await ChangeFilter(new ContractorGroupItem(null, "ВСЕ"));
            return new NoActionResult();
        }

        /// <summary>
        /// Group must be set before Reload, because the builder reads it while fetching the new
        /// pages.
        /// </summary>
        async Task ChangeFilter(ContractorGroupItem contractorGroupItem)
        {
            contractorViewBuilder.Group = contractorGroupItem;
            await ListSource.Reload();
        }

        /// <summary>
        /// More than two entries means at least one real group beyond the two fixed items that
        /// Reinit always adds.
        /// </summary>
        public bool HaveGroups()
        {
            return contractorGroups.Length > 2;
        }
    }
}
