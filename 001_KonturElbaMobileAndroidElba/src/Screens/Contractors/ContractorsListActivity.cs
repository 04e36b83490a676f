/*
 * Contractors list screen with a normal list and a separate search list, each backed by its own
 * ContractorListAdapter. setAdapterForFilterOrNormal swaps them on the RecyclerView and shows or
 * hides the filters block. A binding also drives that block: it is visible only when the model has
 * groups and search mode is off. Tapping an item opens its detail, and the FAB goes to contractor
 * creation. On resume, the list reloads only if the shared ContractorUpdatedMarker is set, and the
 * marker is cleared after a successful reload.
 */
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Provider;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Screens.Contractors.Adapters;
using Kontur.Elba.Mobile.AndroidElba.Screens.Modals;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.Core.Business.Contractors;
using Kontur.Elba.Mobile.Core.Logging;
using Android.App;
using Kontur.Elba.Mobile.AndroidElba.UI.List;
using Kontur.Elba.Mobile.Core.Business.Modals.Autocomplete;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using SimpleContainer.Infection;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Contractors
{
    [Activity(WindowSoftInputMode = Android.Views.SoftInput.AdjustPan, ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)] 
    public class ContractorsListActivity : 
        BaseListActivity<ContractorsListViewModel, ContractorViewData>
    {
        /// <summary>
        /// Renders Model.ListSource for the normal list. searchAdapter renders
        /// Model.SearchListSource and replaces it on the RecyclerView while filtering.
        /// </summary>
        private ContractorListAdapter adapter;
        private ContractorListAdapter searchAdapter;

        [Inject]
        private ILog log;
        [Inject] 
        private ContractorUpdatedMarker contractorUpdatedMarker;
        protected override bool addFilterTextPrefix => false;

        protected override bool ShowFilteredViewBlock => true;

        /// <summary>
        /// Only the group sub-block inside filtersBlock is made visible here. Whether filtersBlock
        /// itself shows is decided by the binding in OnBind and by setAdapterForFilterOrNormal.
        /// </summary>
        protected override void OnActivityCreate()
        {
            base.OnActivityCreate();
            var title = this.FindViewById<TextView>(Resource.Id.tv_title);
            title.Text = "Группы";
            var filterGroupBlock = filtersBlock.FindViewById(Resource.Id.llgroupBlock);
            filterGroupBlock.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Closes the floating menu before navigating to the CreateContractorFromFocusViewModel
        /// screen with ScreenHistory.First.
        /// </summary>
        protected override void ClickOnFAB()
        {
            HideFloatMenu();
            screenNavigator.GoTo(typeof(CreateContractorFromFocusViewModel), ScreenHistory.First);
        }

        protected override void OnBind(ModelBinder binder)
        {
            // Both adapters are rebuilt on every bind, each over its own model source, and they
            // share the injected logger.
            this.adapter = new ContractorListAdapter(this, Model.ListSource, log);
            this.searchAdapter = new ContractorListAdapter(this, Model.SearchListSource, log);

            recyclerView.SetAdapter(adapter);
            var decor = new DividerItemDecoration(this, DividerItemDecoration.Vertical);
            decor.SetDrawable(this.Resources.GetDrawableCrossplatform(Resource.Drawable.divider, this.Theme));
            recyclerView.AddItemDecoration(decor);

            // Both adapters get the same hooks. After a reset they rerun InitBlockVisibleState,
            // and an item tap goes through the binder to Model.GoToDetail with the tapped
            // ContractorViewData.
            foreach (var contractorAdapter in new[] { adapter, searchAdapter })
            {
                contractorAdapter.OnAfterReset = InitBlockVisibleState;
                binder.BindAction<ContractorViewData>(action => contractorAdapter.OnClick = action, data => Model.GoToDetail(data));
            }
            
            // Visible only when Model.HaveGroups() is true and InSearchMode is false. For example,
            // with groups present and search active, the block is hidden.
            binder.Bind(() => filtersBlock.Visibility, () => (Model.HaveGroups() && !InSearchMode).ToVisible());
            binder.Bind(() => this.noItemsTextView.Text, () => Model.EmptyListText);
            
            
        }

        /// <summary>
        /// Only the normal adapter's cache is refreshed. The finally block clears both refresh
        /// spinners even if the model reload throws, and the exception still reaches the caller.
        /// </summary>
        protected override async Task OnPullToRefresh()
        {
            this.adapter.RefreshCache();

            try
            {
                await Model.OnPullToRefresh();
            }
            finally
            {
                swipeRefreshLayout.Refreshing = false;
                noMoneyBlockSwipeRefreshLayout.Refreshing = false;
            }
        }

        /// <summary>
        /// Search mode shows searchAdapter and hides the filters block. Normal mode restores the
        /// main adapter and shows the block.
        /// </summary>
        protected override void setAdapterForFilterOrNormal(bool forFilter)
        {
            if (forFilter)
            {
                recyclerView.SetAdapter(searchAdapter);
                filtersBlock.Visibility = ViewStates.Gone;
            }
            else
            {
                recyclerView.SetAdapter(adapter);
                filtersBlock.Visibility = ViewStates.Visible;
            }
        }
        
        

        /// <summary>
        /// An async void lifecycle override. Failures inside the try go to exceptionsHandler rather
        /// than the caller, and the early return skips any reload when nothing was marked updated.
        /// </summary>
        protected async override void OnResume()
        {
            base.OnResume();
            
            
            if (!contractorUpdatedMarker.IsUpdated())
            {
                return;
            }
            
            swipeRefreshLayout.Refreshing = true;
            noMoneyBlockSwipeRefreshLayout.Refreshing = true;

            // The loading indicator is started here and stopped in finally, so it is paired even
            // when the update fails.
            pullToRefreshDataLoadingInProgress.Start();
            
            try
            {
                await Model.UpdateListIfEdited();
                // The marker is cleared only after UpdateListIfEdited succeeds, so a failed reload
                // is tried again on the next resume.
                contractorUpdatedMarker.SetNotUpdated();
                // Scatter is called on the view context's binder after the update. The
                // null-conditionals skip the call when either the context or the binder is null.
                viewContext?.Binder?.Scatter();
            }
            catch (System.Exception ex)
            {
                exceptionsHandler.Handle(ex);
            }
            finally
            {
                pullToRefreshDataLoadingInProgress.Stop();
                swipeRefreshLayout.Refreshing = false;
                noMoneyBlockSwipeRefreshLayout.Refreshing = false;
            }
        }
    }
}
