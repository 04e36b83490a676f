/*
 * Runs the Android list screen of KdrLine entries. OnFragmentCreate builds extra header views and
 * an add-money sheet, and OnBind then binds those views and two list adapters to the view model,
 * so OnFragmentCreate must run first. One adapter shows the normal list and the other shows search
 * results, and SetAdapterForFilterOrNormal swaps them on the recycler view. Pull-to-refresh,
 * resume and filter reloads go through the model, then refresh the adapter and its cache.
 * Afterwards the empty-list block or the list is shown, depending on whether the list source has
 * items.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;

using Android.Content.Res;
using Android.Views;
using Android.Widget;

using Kontur.Elba.Mobile.AndroidElba.Screens.KdrLines.Adapters;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.ModelBinding;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Mobile.Core.ModelBinding.View;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.Logging;

using SimpleContainer.Infection;

using Android.Support.Design.Chip;
using Android.Support.V7.App;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.Helpers;
using ModelBindingActionResult = Kontur.Elba.Mobile.Core.ModelBinding.ActionResults.IActionResult;
using Orientation = Android.Widget.Orientation;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.KdrLines
{
    public class KdrLinesListFragment : BaseListFragment<KdrLineListViewModel, KdrLineListViewData>
    {
        /// <summary>
        /// Used only to post the scroll-to-top from list changes onto the UI thread.
        /// </summary>
        [Inject]
        private IUiThread uiThread;

        /// <summary>
        /// Checked in OnResume. When it reports an update, the list body is reloaded and the marker
        /// is then cleared.
        /// </summary>
        [Inject]
        private KdrLineUpdatedMarker kdrLineUpdatedMarker;

        [Inject]
        private ILog log;

        /// <summary>
        /// Bound to Model.ListSource. searchAdapter is bound to Model.SearchListSource, and only
        /// one of the two is attached to recyclerView at a time.
        /// </summary>
        private KdrLinesListAdapter adapter;
        private KdrLinesListAdapter searchAdapter;

        private KdrLinesListActivitySyncBlock kdrLinesListActivitySyncBlock;
        private FABAndSheetAnimator fabAndSheetAnimator;

        private LinearLayout appBarLayoutBottomContainer;
        private View incomingMoneyClickableBlock;
        private View outcomingMoneyClickableBlock;

        private bool selected;

        private Chip typeFilterChip;
        private Chip formOfMoneyFilterChip;
        private Chip bankAccountFilterChip;
        private Chip contractorFilterChip;
        private Chip dateFilterChip;

        private View turnoversBlock;
        private LinearLayout turnoversValuesBlock;
        private MoneyTextView incomeTurnovers;
        private MoneyTextView outcomeTurnovers;

        private SpecialTextView plannedPaymentBlockCaptionTextView;

        private View plannedPaymentBlock;

        /// <summary>
        /// Written only by the binding to Model.IsBiggerTurnovers. true stacks income over outcome
        /// with 4px bottom padding on income. false puts them side by side with 25px right padding
        /// on income.
        /// </summary>
        private bool? IsBiggerTurnovers
        {
            get { return null; }
            set
            {
                if (value.Value)
                {
                    turnoversValuesBlock.Orientation = Orientation.Vertical;
                    incomeTurnovers.SetPadding(0, 0, 0, 4);
                }
                else
                {
                    turnoversValuesBlock.Orientation = Orientation.Horizontal;
                    incomeTurnovers.SetPadding(0, 0, 25, 0);
                }
            }
        }

        public override bool ShowFAB => true;

        public KdrLinesListFragment(ViewContext viewContext, AppCompatActivity supportActivity) : base(viewContext, supportActivity)
        {
        }

        protected override void OnFragmentCreate(View view)
        {
            base.OnFragmentCreate(view);

            //Not AppLocalization
            SetNoItemsHtmlText(@"Поступления и списания<br/>будут появляться автоматически,<br/>если включена <a href=https://accounting.example/features#bank>интеграция с банком</a><br/><br/>Ещё их можно добавить<br/>вручную");

            // The container belongs to the activity. OnSelected and OnDeselected toggle it, and
            // filter mode hides it.
            appBarLayoutBottomContainer = WithFabActivity.AppBarLayoutBottomContainer;
            kdrLinesListActivitySyncBlock = new KdrLinesListActivitySyncBlock(Activity, appBarLayoutBottomContainer);

            // Inflated detached (false) so match-parent width and wrap-content height can be set
            // before it is added to the container in one explicit AddView.
            plannedPaymentBlock = LayoutInflater.Inflate(Resource.Layout.view_planned_pyament_activity, appBarLayoutBottomContainer, false);
            var layoutParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
            plannedPaymentBlock.LayoutParameters = layoutParams;
            appBarLayoutBottomContainer.AddView(plannedPaymentBlock);

            plannedPaymentBlockCaptionTextView = plannedPaymentBlock.FindViewById<SpecialTextView>(Resource.Id.planPaymentCaption);


            // The add-money sheet goes into the activity's sheets layout, not into this fragment's
            // view.
            var fabBackgroundContainer = LayoutBaseElbaActivity.SheetsLayout;

            var sheetView = Activity.LayoutInflater.Inflate(Resource.Layout.panel_add_money, fabBackgroundContainer, false);
            fabBackgroundContainer.AddView(sheetView);

            incomingMoneyClickableBlock = sheetView.FindViewById(Resource.Id.incomingCashControl);
            outcomingMoneyClickableBlock = sheetView.FindViewById(Resource.Id.outcomingMoneyContainer);

            // Ties the FAB to the sheet. The two callbacks let the animator hide and show the FAB
            // background as the sheet closes and opens.
            fabAndSheetAnimator = new FABAndSheetAnimator(
                WithFabActivity.FloatActionButton,
                sheetView,
                HideFabBackground,
                ShowFabBackground);

            // The turnover views live inside the base class's filtersBlock. They must be found
            // here, because OnBind binds them.
            turnoversBlock = filtersBlock.FindViewById(Resource.Id.turnoversBlock);
            turnoversValuesBlock = filtersBlock.FindViewById<LinearLayout>(Resource.Id.turnoversValuesBlock);
            incomeTurnovers = filtersBlock.FindViewById<MoneyTextView>(Resource.Id.turnoversIncome);
            outcomeTurnovers = filtersBlock.FindViewById<MoneyTextView>(Resource.Id.turnoversOutcome);

            // Called last, because the array it builds includes the sync block and the
            // planned-payment block created above.
            SetArrowToFab();
        }

        protected override void OnBind(ModelBinder binder)
        {
            adapter = new KdrLinesListAdapter(Activity, Model.ListSource, log);
            searchAdapter = new KdrLinesListAdapter(Activity, Model.SearchListSource, log);
            recyclerView.SetAdapter(adapter);
            // Both adapters get the same reset hook and click binding, so a tap in search results
            // opens the detail screen just like a tap in the normal list.
            foreach (var listAdapter in new[] { adapter, searchAdapter })
            {
                listAdapter.OnAfterReset = InitBlockVisibleState;
                binder.BindAction<KdrLineListViewData>(action => listAdapter.OnClick = action, GoToDetail);
            }

            // Any change to the list source scrolls the list back to the top.
            Model.ListSource.CollectionChanged += OnListSourceChanged;
            // The scroll listener reports the number of the first visible cell to
            // UpdateFloatingDate.
            EndlessRecyclerOnScrollListener.FirstCellChangedCallback += UpdateFloatingDate;

            binder.Bind(() => kdrLinesListActivitySyncBlock.SyncData, () => Model.SyncData);
            binder.Bind(() => kdrLinesListActivitySyncBlock.SyncDataBlock.Visibility, () => Model.SyncDataViewIsVisible.ToVisible());
            binder.BindAction(kdrLinesListActivitySyncBlock.SyncDataBlock.OnClick(), GoToBankAccountsInWeb);
            binder.Bind(() => plannedPaymentBlock.Visibility, () => Model.ShowPlannedPaymentHeader.ToVisible());
            binder.Bind(() => plannedPaymentBlockCaptionTextView.Text, () => Model.PlannedPaymentHeaderTitle);
            binder.BindAction(plannedPaymentBlock.OnClick(), GoToPlannedPaymentList);

            // The totals are counted only while a filter is on.
            binder.Bind(() => turnoversBlock.Visibility, () => Model.FilterTurnedOn.ToVisible());
            binder.Bind(() => incomeTurnovers.MoneyText, () => Model.IncomeTurnovers);
            binder.Bind(() => outcomeTurnovers.MoneyText, () => Model.OutcomeTurnovers);
            binder.Bind(() => IsBiggerTurnovers, () => Model.IsBiggerTurnovers);

            binder.BindAction(incomingMoneyClickableBlock.OnClick(), CreateIncomingMoney);
            binder.BindAction(outcomingMoneyClickableBlock.OnClick(), CreateOutcomingMoney);

            // Also called from OnResume while a filter is on.
            InitChips();
        }

        /// <summary>
        /// Merges the caller's views with the header views before handing them to ArrowToFab. The
        /// ?. leaves a null entry in the array when the activity is not a WithFabActivity, and that
        /// null is passed on.
        /// </summary>
        public void SetArrowToFab(params View[] additionalViews)
        {
            View[] currentAdditionalViews = new View[] {
                kdrLinesListActivitySyncBlock.SyncDataBlock,
                plannedPaymentBlock,
                WhatsNewBannerBlock,
                (Activity as WithFabActivity)?.appBarDemoRegisterBlock,
                filtersBlock,
            };
            // Union keeps the caller's views first, then adds each header view not already
            // present, dropping duplicates.
            additionalViews = additionalViews.Union(currentAdditionalViews).ToArray();

            ArrowToFab.SetFab(WithFabActivity.FloatActionButton, additionalViews);
        }

        public override void ClickOnFAB()
        {
            fabAndSheetAnimator.ShowMenu();
        }

        public override void ClickOnFABBackground()
        {
            // The background tap and the back button close the sheet with generateClickTo: true.
            // Resume and the create callbacks pass false.
            fabAndSheetAnimator.HideMenu(generateClickTo: true);
        }

        public override bool OnBackPressed()
        {
            // With the sheet closed, returning false leaves the back press to default handling.
            // Otherwise the sheet is closed and the press is consumed.
            if (!fabAndSheetAnimator.IsMenuOpened)
            {
                return false;
            }
            fabAndSheetAnimator.HideMenu(generateClickTo: true);
            return true;
        }

        public override Task OnSelected()
        {
            selected = true;
            // The null check covers OnSelected arriving before OnFragmentCreate has set the
            // container.
            if (appBarLayoutBottomContainer != null)
            {
                appBarLayoutBottomContainer.Visibility = ViewStates.Visible;
            }

            return base.OnSelected();
        }

        public override void OnDeselected()
        {
            selected = false;
            //we need do it for hide previous visibility for add animation
            appBarLayoutBottomContainer.Visibility = ViewStates.Gone;
            base.OnDeselected();
        }

        public override async Task ReloadDataIfNeed()
        {
            // When the model needs its filter reloaded, both spinners are shown around the reload.
            // The update marker for this screen is cleared, the binder's Scatter runs (skipped if
            // the context or binder is null), and the empty-state block is recomputed. Any other
            // case falls through to the base reload.
            if (Model.NeedRealoadFilterFromDatabase())
            {
                swipeRefreshLayout.Refreshing = true;
                noMoneyBlockSwipeRefreshLayout.Refreshing = true;

                await Model.ReloadFilterFromDatabase();
                uiUpdatedMarker.SetNotNeedToUpdate(updateMarkerId);
                viewContext?.Binder?.Scatter();

                UpdateNoDataBlockVisiblity();
                swipeRefreshLayout.Refreshing = false;
                noMoneyBlockSwipeRefreshLayout.Refreshing = false;
            }
            else
            {
                await base.ReloadDataIfNeed();
            }
        }

        protected override async Task OnPullToRefresh()
        {
            try
            {
                // Any exception from Refresh is logged here, so a failed refresh never leaves the
                // pull gesture.
                await Refresh();
            }
            catch (Exception e)
            {
                log.Error("KdrLinesListFragment Refresh error", e);
            }
        }

        private async Task Refresh()
        {
            try
            {
                // Paired with OnCacheRefresh in the finally block, which runs whether or not the
                // model reload succeeds.
                adapter.RefreshCache();
                // The continuation runs after OnPullToRefresh finishes, even if it faulted.
                // Awaiting the continuation task does not rethrow the antecedent's exception.
                await Model.OnPullToRefresh().ContinueWith(a =>
                {
                    Model.UpdateTurnoversAndOtherDataIfNeed();
                });
            }
            catch (NullReferenceException e)
            {
                log.Error("DashboardFragment.OnSelected() NullReferenceException:\n" + ReflectionHelpers.CheckForNulls(new
                {
                    adapter,
                    Model,
                    Activity,
                    swipeRefreshLayout,
                    noMoneyBlockSwipeRefreshLayout,
                }), e);
            }
            finally
            {
                // Posted to the UI thread from finally, so the spinners stop and the empty-state
                // block updates even after a failed refresh.
                Activity.RunOnUiThread(() =>
                {
                    adapter.OnCacheRefresh();
                    adapter.NotifyDataSetChanged();

                    swipeRefreshLayout.Refreshing = false;
                    noMoneyBlockSwipeRefreshLayout.Refreshing = false;

                    UpdateNoDataBlockVisiblity();
                });
            }

        }

        void UpdateNoDataBlockVisiblity()
        {
            // Exactly one of the two layouts is visible: the empty-list block when ListSource has
            // no items, the list otherwise.
            noMoneyBlockSwipeRefreshLayout.Visibility = (!Model.ListSource.Any()).ToVisible();
            swipeRefreshLayout.Visibility = (Model.ListSource.Any()).ToVisible();
        }

        /// <summary>
        /// A forced reload with the same turnover-update continuation as Refresh. Unlike Refresh,
        /// it does not call RefreshCache first.
        /// </summary>
        private async Task refreshListBody()
        {
            await Model.ReloadData(force: true).ContinueWith(a =>
            {
                Model.UpdateTurnoversAndOtherDataIfNeed();
            });
            adapter.OnCacheRefresh();
            adapter.NotifyDataSetChanged();
        }

        public override async void OnResume()
        {
            base.OnResume();

            if (Model.FilterTurnedOn)
            {
                InitChips();
            }

            // The animator may still be null here, hence the ?.
            fabAndSheetAnimator?.HideMenu(generateClickTo: false);

            if (!kdrLineUpdatedMarker.IsUpdated())
            {
                return;
            }

            // The progress bar is shown and the list hidden only when the marker reports an
            // update. Otherwise the method returns above.
            progressBar.Visibility = ViewStates.Visible;
            swipeRefreshLayout.Visibility = ViewStates.Gone;

            await refreshListBody();
            viewContext.Binder.Scatter();

            // Cleared only after the reload and Scatter finish. If either throws, the marker stays
            // set and the next resume tries again.
            kdrLineUpdatedMarker.SetNotUpdated();
        }

        /// <summary>
        /// Each of the five filters passes its show flag, a setter and a getter for its chip field,
        /// its remove action and its caption to the base InitChip.
        /// </summary>
        private void InitChips()
        {
            InitChip(Model.ShowTypeFilter, chip => typeFilterChip = chip, () => typeFilterChip, () => Model.RemoveTypeFilter(), Model.TypeFilterCaption);
            InitChip(Model.ShowFormOfMoneyFilter, chip => formOfMoneyFilterChip = chip, () => formOfMoneyFilterChip, () => Model.RemoveFormOfMoneyFilter(), Model.FormOfMoneyFilterCaption);
            InitChip(Model.ShowBankAccountFilter, chip => bankAccountFilterChip = chip, () => bankAccountFilterChip, () => Model.RemoveBankAccountFilter(), Model.BankAccountFilterCaption);
            InitChip(Model.ShowContractorFilter, chip => contractorFilterChip = chip, () => contractorFilterChip, () => Model.RemoveContractorFilter(), Model.ContractorFilterCaption);
            InitChip(Model.ShowDateFilter, chip => dateFilterChip = chip, () => dateFilterChip, () => Model.RemoveDateFilter(), Model.DateFilterCaption);
        }

        protected override void SetAdapterForFilterOrNormal(bool forFilter)
        {
            // Filter mode attaches the search adapter and hides the filters block and the bottom
            // container. Normal mode reverses all three.
            if (forFilter)
            {
                recyclerView.SetAdapter(searchAdapter);
                filtersBlock.Visibility = ViewStates.Gone;
                appBarLayoutBottomContainer.Visibility = ViewStates.Gone;
            }
            else
            {
                recyclerView.SetAdapter(adapter);
                filtersBlock.Visibility = ViewStates.Visible;
                appBarLayoutBottomContainer.Visibility = ViewStates.Visible;
            }
        }

        public override bool ModelInited => Model.Inited;

        private ModelBindingActionResult GoToPlannedPaymentList()
        {
            return Model.GoToPlannedPaymentList();
        }

        private ModelBindingActionResult GoToBankAccountsInWeb()
        {
            return Model.GoToBankAccountsInWeb();
        }

        private void OnListSourceChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            // The scroll is posted through uiThread, and ?. skips it when recyclerView is null.
            uiThread.Invoke(() =>
            {
                recyclerView?.ScrollToPosition(0);
            });
        }

        private Task<ModelBindingActionResult> GoToDetail(KdrLineListViewData data)
        {
            return Model.GoToDetail(data);
        }

        private ModelBindingActionResult CreateIncomingMoney()
        {
            // The model gets a callback that closes the sheet without a generated click. When to
            // call it is the model's choice.
            return Model.CreateIncomingMoney(() =>
            {
                fabAndSheetAnimator?.HideMenu(generateClickTo: false);
            });
        }

        private ModelBindingActionResult CreateOutcomingMoney()
        {
            return Model.CreateOutcomingMoney(() =>
            {
                fabAndSheetAnimator?.HideMenu(generateClickTo: false);
            });
        }

        /// <summary>
        /// The search view needs any items or an active filter. The filter view checks only
        /// ListSource items, via IsAnyItemsListSource.
        /// </summary>
        public override bool ShowSearchViewInHeader => IsAnyItems || InFilterMode;

        public override bool ShowFilterViewInHeader => IsAnyItemsListSource || InFilterMode;

        public override bool InFilterMode => Model.FilterTurnedOn;

        private void UpdateFloatingDate(Int32 itemNumber)
        {
            // At item 0 the date card fades out, unless it is already Gone. For any other item it
            // fades in if not already Visible and shows that item's date. For example, first
            // visible item 5 shows item 5's date, taken from the search source in search mode.
            if (itemNumber == 0)
            {
                if (FloatingDateCard.Visibility != ViewStates.Gone)
                {
                    FloatingDateCard.FadeOutFast();
                }
            }
            else
            {
                if (FloatingDateCard.Visibility != ViewStates.Visible)
                {
                    FloatingDateCard.FadeInFast();
                }
                var itemData = InSearchMode
                            ? Model.SearchListSource.GetByNumber(itemNumber)
                            : Model.ListSource.GetByNumber(itemNumber);

                // A null item leaves the previous date text in place.
                if (itemData != null)
                {
                    FloatingDateTextView.Text = itemData.Date;
                }
            }
        }
    }
}
