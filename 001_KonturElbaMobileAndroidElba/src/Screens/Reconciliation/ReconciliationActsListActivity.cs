/*
 * List screen for reconciliation acts, built on BaseListActivity. It hides the filter options and
 * the search and filter menu items, and replaces the empty-list text. OnBind creates the adapter
 * over Model.ListSource, adds dividers, sends row taps to Model.GoToDetail and sends FAB taps to
 * Model.AddNew through clickOnAdd. Pull-to-refresh clears the adapter cache, waits for the model
 * to refresh, and then updates the list and stops both refresh spinners on the UI thread.
 */
using Android.App;
using Android.Content.PM;
using System;
using Android.Support.V7.Widget;
using Android.Views;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.Core.Business;
using Kontur.Elba.Mobile.Core.Business.Reconciliation;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Logging;
using SimpleContainer.Infection;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Reconciliation
{
    [Activity(ConfigurationChanges = Constants.ConfigurationChangesList, WindowSoftInputMode = SoftInput.AdjustResize)]
    public class ReconciliationActsListActivity : BaseListActivity<ReconciliationActListViewModel, ReconciliationActViewData>
    {
        [Inject]
        ILog log;
        ReconciliationActAdapter adapter;
        /// <summary>
        /// Null until OnBind subscribes, so a FAB tap before that does nothing.
        /// </summary>
        Action clickOnAdd;

        protected override void OnActivityCreate()
        {
            base.OnActivityCreate();
            // The base layout has filter options that this list does not use, so they are hidden.
            filtersBlock.FindViewById(Resource.Id.onlyUnread).Visibility = ViewStates.Gone;
            filtersBlock.FindViewById(Resource.Id.withAttachments).Visibility = ViewStates.Gone;

            noItemsTextView.Text = "Создать акт сверки";
        }

        /// <summary>
        /// Left empty: the same adapter is used whether or not a filter is active.
        /// </summary>
        protected override void setAdapterForFilterOrNormal(bool forFilter) { }

        protected override void ClickOnFAB() => clickOnAdd?.Invoke();

        protected override async Task OnPullToRefresh()
        {
            // The cache is cleared before the reload so rows are not rebuilt from stale data.
            adapter.RefreshCache();
            try
            {
                await Model.OnPullToRefresh();
            }
            finally
            {
                // The finally block stops the spinners even if the refresh throws, and the
                // exception still reaches the caller. The work is posted to the UI thread because
                // the code after await may resume on another thread.
                RunOnUiThread(() =>
                {
                    adapter.NotifyDataSetChanged();
                    swipeRefreshLayout.Refreshing = false;
                    noMoneyBlockSwipeRefreshLayout.Refreshing = false;
                });
            }
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            base.OnCreateOptionsMenu(menu);
            // The base class creates these items; this screen hides them after the base call.
            searchMenuItem.SetVisible(false);
            filterMenuItem.SetVisible(false);
            return true;
        }

        protected override void OnBind(Core.ModelBinding.Binding.ModelBinder binder)
        {
            var decorator = new DividerItemDecoration(this, DividerItemDecoration.Vertical);
            decorator.SetDrawable(this.Resources.GetDrawableCrossplatform(
                Resource.Drawable.divider, 
                this.Theme));
            
            // The adapter is created here rather than in OnActivityCreate because it needs
            // Model.ListSource.
            adapter = new ReconciliationActAdapter(this, Model.ListSource, log);
            recyclerView.SetAdapter(adapter);
            recyclerView.AddItemDecoration(decorator);
            
            // InitBlockVisibleState runs after every reset of the adapter's data.
            adapter.OnAfterReset = InitBlockVisibleState;
            adapter.OnAfterReset = InitBlockVisibleState;
            // Row taps replace any earlier handler, because adapter.OnClick is assigned, not added
            // to.
            binder.BindAction(action => adapter.OnClick = action,
                (ReconciliationActViewData data) => Model.GoToDetail(data));
            binder.BindAction(action => clickOnAdd += action, () => Model.AddNew());
        }
    }
}
