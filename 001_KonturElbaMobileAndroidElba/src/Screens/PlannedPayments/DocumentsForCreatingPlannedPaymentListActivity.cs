/*
 * Shows a list of documents from which a planned payment can be created, with a block of two
 * buttons above the rows for creating a document or creating a payment manually. OnActivityCreate
 * adds the extra views and blanks the base screen's empty-state texts. OnBind builds the adapter
 * over the model's list source and routes row, button and FAB clicks to model actions. OnBind uses
 * the buttons found in OnActivityCreate, so it must run after it.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure;
using Kontur.Elba.Mobile.AndroidElba.Screens.Documents.Adapters;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.Business.PlannedPayments;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.UI;
using SimpleContainer.Infection;
using IMenu = Android.Views.IMenu;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.PlannedPayments
{
    [Activity(WindowSoftInputMode = SoftInput.AdjustPan, ConfigurationChanges = ConfigChanges.Orientation| ConfigChanges.ScreenSize)]
    public class
        DocumentsForCreatingPlannedPaymentListActivity : BaseListActivity<DocumentsForCreatingPlannedPaymentListViewModel,
            DocumentViewData>
    {
        [Inject] private ILog log;
        [Inject] private IUiThread uiThread;
        
        /// <summary>
        /// Starts as an empty delegate so ClickOnFAB can raise it before OnBind attaches
        /// Model.AddNew, without a null check.
        /// </summary>
        public event Action ClickOnFABAction = () => { };

        private DocumentsListAdapter adapter;
        private Button createDocumentButton, manualCreatingButton;

        protected override bool IsShowFAB => false;

        protected override bool ShowSearchMenu => false;

        protected override bool ShowFilterMenu => false;

        protected override bool ShowMultiselectMenu => false;

        protected override bool ShowFilteredViewBlock => false;

        protected override void OnActivityCreate()
        {
            base.OnActivityCreate();

            // The about block is attached straight into the container above the list.
            LayoutInflater.Inflate(Resource.Layout.sent_with_overdrafts_list_about_block, aboveListBlockView, true);

            // Both empty-state texts are blanked, so an empty list shows no message.
            noItemsTextView.Text = string.Empty;
            filterNotFoundAnythingTextView.Text = string.Empty;

            var documentMainListBlockLinearLayout = FindViewById<LinearLayout>(Resource.Id.documentMainListBlockLinearLayout);
            documentMainListBlockLinearLayout.Clickable = false;

            // Inflated without attaching, so AddView can insert it at index 0 with explicit width
            // and height; attaching during inflation would append it after the existing children.
            var clickableButtonBlock = LayoutInflater.Inflate(
                Resource.Layout.documents_for_creating_autonomous_payment_buttons, documentMainListBlockLinearLayout,
                false);
            documentMainListBlockLinearLayout.AddView(clickableButtonBlock, 0,
                new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));

            createDocumentButton = clickableButtonBlock.FindViewById<Button>(Resource.Id.createDocumentButton);
            manualCreatingButton = clickableButtonBlock.FindViewById<Button>(Resource.Id.manualCreatingButton);
        }

        /// <summary>
        /// forFilter is ignored: the single adapter is always set and the filter block hidden, on
        /// the UI thread because callers may be off it.
        /// </summary>
        protected override void setAdapterForFilterOrNormal(bool forFilter) =>
            uiThread.Invoke(() => {
                recyclerView.SetAdapter(adapter);
                filtersBlock.Visibility = ViewStates.Gone;
            });

        protected override void ClickOnFAB() => ClickOnFABAction();

        protected override async Task OnPullToRefresh()
        {
            // Cached row data is dropped first, so rows rebound after the reload show fresh
            // values.
            adapter.RefreshCache();
            try
            {
                await Model.OnPullToRefresh();
            }
            finally
            {
                // Runs even when the model refresh throws, so neither swipe spinner is left
                // turning.
                swipeRefreshLayout.Refreshing = false;
                noMoneyBlockSwipeRefreshLayout.Refreshing = false;
            }
        }

        protected override void OnBind(ModelBinder binder)
        {
            adapter = new DocumentsListAdapter(this, Model.ListSource, log);
            recyclerView.SetAdapter(adapter);
            // Called after the adapter resets, with whether any rows exist; the view changes go
            // through the UI thread.
            adapter.OnAfterReset = haveItems =>
            {
                uiThread.Invoke(() =>
                {
                    FloatActionButton.Visibility = haveItems.ToVisible();
                    InitBlockVisibleState(haveItems);
                });
            };

            var divider = new DividerItemDecoration(this, DividerItemDecoration.Vertical);
            divider.SetDrawable(UIHelpersAndroid.GetDrawableCrossplatform(Resources, Resource.Drawable.divider, Theme));

            recyclerView.AddItemDecoration(divider);
            
            // A row click passes its DocumentViewData to Model.GoToDetail.
            binder.BindAction<DocumentViewData>(action => adapter.OnClick = action, Model.GoToDetail);
            binder.BindAction(createDocumentButton.OnClick(), () => Model.CreateDocument());
            binder.BindAction(manualCreatingButton.OnClick(), () => Model.CreateManually());
            // Subscribes to the event that ClickOnFAB raises.
            binder.BindAction(action => ClickOnFABAction += action, ()=>Model.AddNew());
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Clears the search item after base creates it; returning true keeps the menu shown.
            base.OnCreateOptionsMenu(menu);
            searchMenuItem.SetVisible(false);
            return true;
        }
    }
}
