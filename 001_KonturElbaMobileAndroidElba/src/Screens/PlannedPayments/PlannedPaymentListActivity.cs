/*
 * Shows planned payments as a tabbed list with sticky headers and sends taps, filters, multiselect
 * and bulk-payment actions to PlannedPaymentListViewModel. OnActivityCreate adds a tab strip to
 * the app bar and a bottom floating button. OnBind builds the adapter and uses the ModelBinder to
 * connect view events and properties to the model. Multiselect runs as a support ActionMode that
 * this class handles itself: it takes away the adapter's item click, disables the tabs and
 * pull-to-refresh, and puts them back when the mode is destroyed. A tab change reloads data
 * through Model.ChangeTab and then pushes model values back to the views with
 * binder.ScatterOnUiThread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

using Android.App;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.Design.Chip;
using Android.Support.Design.Widget;
using Android.Support.V7.View;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.List;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business;
using Kontur.Elba.Mobile.Core.Business.PlannedPayments;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Mobile.Core.Logging;

using SimpleContainer.Infection;

using static Kontur.Elba.Mobile.AndroidElba.UI.UIHelpersAndroid;
using static Kontur.Elba.Mobile.Core.Business.PlannedPayments.PlannedPaymentViewData;

using OnClickListener = Kontur.Elba.Mobile.AndroidElba.UI.OnClickListener;
using ActionMode = Android.Support.V7.View.ActionMode;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.PlannedPayments
{
    /// <summary>
    /// The activity handles orientation and screen-size changes itself, so Android does not
    /// recreate it on rotation. The adapter, the binder and any running action mode stay alive.
    /// </summary>
    [Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, WindowSoftInputMode=Android.Views.SoftInput.AdjustPan)]
    public class PlannedPaymentListActivity : BaseListActivity<PlannedPaymentListViewModel, PlannedPaymentViewData>,
        TabLayout.IOnTabSelectedListener,  ActionMode.ICallback, PlannedPaymentsAdapter.OnClickSelectItem
    {
        private PlannedPaymentsAdapter adapter;
        private StickyHeaderItemDecorator stickyHeaderItemDecorator;
        private TabLayout tabLayout;
        /// <summary>
        /// It starts as an empty delegate, so ClickOnFAB can invoke it before OnBind adds the
        /// handler that calls Model.AddNew.
        /// </summary>
        public event Action ClickOnFABAction = () => { };

        protected override bool ShowTopToolbarDivider => false;
        protected override bool IsShowFAB => true;
        protected override bool IsShowFAB2 => false;
        protected override bool addFilterTextPrefix => false;
        protected override bool ShowFilterMenu => true;
        protected override bool ShowMultiselectMenu => true;
        protected override bool ShowSearchMenu => false;

        /// <summary>
        /// These are alpha values on the 0–255 drawable scale, applied to menu icons by
        /// GetEnabledAlpha.
        /// </summary>
        private const int ALPHA_OF_ENABLED_VIEW = 255;
        private const int ALPHA_OF_DISABLED_VIEW = 130;

        private IMenuItem multiselectMenuItem;

        [Inject]
        private ILog log;
        private Chip contractorFilterChip;
        private Chip dateFilterChip;
        private int selectedCount;
        /// <summary>
        /// It receives the binder action that calls Model.MultiselectTurnOn. It runs when
        /// multiselect starts, on every selection toggle, and when the action mode is destroyed.
        /// </summary>
        private Action changeActivationMultiselectMode;
        /// <summary>
        /// It holds the adapter's detail-navigation handler while multiselect has cleared it, so
        /// OnDestroyActionMode can restore it.
        /// </summary>
        private Action<PlannedPaymentViewData> oldAdapterOnClick;
        private ModelBinder binder;
        private Button floatingPaymentFilterButton;
        /// <summary>
        /// It holds the last non-empty snapshot of the tab views, used to re-enable them when
        /// multiselect ends.
        /// </summary>
        private List<View> touchbles;

        /// <summary>
        /// The tab box is inflated without being attached, then added at full width. The floating
        /// button is pinned to the bottom of SheetsLayout. Both are added before
        /// base.OnActivityCreate runs.
        /// </summary>
        protected override void OnActivityCreate()
        {
            var tabBox = LayoutInflater.Inflate(Resource.Layout.screen_planned_payment_tab, AppBarLayoutBox, false);
            var tabParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            tabBox.LayoutParameters = tabParams;
            AppBarLayoutBox.AddView(tabBox);
            tabLayout = FindViewById<TabLayout>(Resource.Id.screen_agreements_tabLayout);
            tabLayout.SetOnTabSelectedListener(this);

            var floatingButton = LayoutInflater.Inflate(Resource.Layout.screen_planned_payment_floating_button_with_counter, SheetsLayout, false);
            var btnParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            btnParams.AddRule(LayoutRules.AlignParentBottom);
            SheetsLayout.AddView(floatingButton, btnParams);
            floatingPaymentFilterButton = floatingButton.FindViewById<Button>(Resource.Id.screen_agreements_add_new);

            base.OnActivityCreate();
            toolbarDivider.Visibility = ViewStates.Gone;
        }
        /// <summary>
        /// The method has no body, so no adapter is swapped when the filter state changes, and the
        /// adapter set in OnBind serves both cases.
        /// </summary>
        protected override void setAdapterForFilterOrNormal(bool forFilter)
        {

        }

        protected override void ClickOnFAB()
        {
            ClickOnFABAction.Invoke();
        }

        /// <summary>
        /// The finally block stops both refresh spinners even if the model refresh throws. The
        /// exception still propagates to the caller.
        /// </summary>
        protected override async Task OnPullToRefresh()
        {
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
        /// The binder is stored because OnTabSelected later calls ScatterOnUiThread on it. The
        /// multiselect menu click is wired directly to StartMultiselectMode rather than through the
        /// binder.
        /// </summary>
        protected override void OnBind(ModelBinder binder)
        {
            this.binder = binder;
            adapter = new PlannedPaymentsAdapter(this, Model.ListSource, log);
            stickyHeaderItemDecorator = new StickyHeaderItemDecorator(adapter);
            recyclerView.SetAdapter(adapter);
            recyclerView.AddItemDecoration(stickyHeaderItemDecorator);
            adapter.OnAfterReset = InitBlockVisibleState;
            adapter.SetActionModeReceiver(this);

            // The adapter's OnClick opens the detail screen. StartMultiselectMode saves and clears
            // this handler, and OnDestroyActionMode restores it.
            binder.BindAction<PlannedPaymentViewData>(action => adapter.OnClick = action, data => Model.GoToDetail(data));
            binder.BindAction(action => OnFilterClick += action, () => Model.GoToFilterScreen());
            this.OnMultiselectClick += StartMultiselectMode;
            binder.BindAction(action => changeActivationMultiselectMode += action, () => Model.MultiselectTurnOn());
            binder.Bind(() => filterNotFoundAnythingTextView.Text, () => Model.EmptyListText);
            binder.Bind(() => noItemsTextView.Text, () => Model.EmptyListText);
            binder.BindAction(action => adapter.PayAll += action, () => Model.GoToPayAll());
            binder.Bind(() => floatingPaymentFilterButtonVisibility, () => Model.ShowFloatingPaymentButton);
            binder.Bind(() => SelectedCountChanged, () => Model.SelectedCount);
            binder.BindAction(floatingPaymentFilterButton.OnClick(), () => Model.GoToPaySelected());

            binder.Bind(() => RightButtonEnabled, () => Model.RightButtonEnabled);
            RightButtonEnabled = Model.RightButtonEnabled; //even if it does not change (a default value)
            binder.BindAction(action => ClickOnFABAction += action, () => Model.AddNew());
        }

        /// <summary>
        /// The getter always returns null, so the property only receives values from the binder.
        /// The setter runs on the UI thread because it touches menu items.
        /// </summary>
        private bool? RightButtonEnabled
        {
            get => default;
            set
            {
                RunOnUiThread(() =>
                {
                    // A null value counts as enabled.
                    var enabled = value?? true;
                    // The menu items are null until OnCreateOptionsMenu runs, which applies the
                    // model value again once they exist.
                    if (multiselectMenuItem != null)
                    {
                        multiselectMenuItem.SetEnabled(enabled);
                        multiselectMenuItem.Icon.Alpha = GetEnabledAlpha(enabled);
                    }
                    if(filterMenuItem != null)
                    {
                        // The filter item stays enabled whenever a filter is on, even if the model
                        // disables the right buttons, so an active filter can still be opened.
                        var filterEnabled = enabled || Model.FilterTurnedOn;
                        filterMenuItem.SetEnabled(filterEnabled);
                        filterMenuItem.Icon.Alpha = GetEnabledAlpha(filterEnabled);
                    }
                });
            }
        }

        /// <summary>
        /// This re-applies RightButtonEnabled here because the menu items it updates are found only
        /// now.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            var result = base.OnCreateOptionsMenu(menu);
            multiselectMenuItem = menu.FindItem(Resource.Id.multiselect);

            RightButtonEnabled = Model.RightButtonEnabled;
            return result;
        }

        /// <summary>
        /// For example, false gives 130 and true gives 255.
        /// </summary>
        private int GetEnabledAlpha(bool enabled)
        {
            return !enabled ? ALPHA_OF_DISABLED_VIEW : ALPHA_OF_ENABLED_VIEW;
        }

        /// <summary>
        /// The stored count is not used for the caption. The button shows the model's full and
        /// short texts, and SetDifferentSingleLines receives both.
        /// </summary>
        private int SelectedCountChanged
        {
            get => selectedCount;
            set
            {
                selectedCount = value;
                floatingPaymentFilterButton.SetDifferentSingleLines(Model.FloatingPaymentButtonText, Model.FloatingPaymentButtonTextShort);
            }
        }

        /// <summary>
        /// Showing the button fades it in, while hiding it sets Gone at once.
        /// </summary>
        private bool floatingPaymentFilterButtonVisibility
        {
            get => floatingPaymentFilterButton.Visibility == ViewStates.Visible;
            set
            {
                if (value)
                {
                    floatingPaymentFilterButton.FadeInFast();
                }
                else
                {
                    floatingPaymentFilterButton.Visibility = ViewStates.Gone;
                }
            }
        }

        protected override void OnResume()
        {
            // This static flag works once: it is cleared, then the first tab is selected before
            // base.OnResume runs.
            if (PlannedPaymentListViewModel.SetFirstTabScreen)
            {
                PlannedPaymentListViewModel.SetFirstTabScreen = false;
                tabLayout.GetTabAt(0).Select();
            }

            base.OnResume();
            // Filter chips are rebuilt on every resume while a filter is on.
            if (Model.FilterTurnedOn)
            {
                InitChips();
            }
        }

        private void InitChips()
        {
            // Each InitChip call gets its show flag, a setter and a getter for the chip field, the
            // removal action and the caption.
            InitChip(Model.ShowContractorFilter, chip => contractorFilterChip = chip, () => contractorFilterChip, Model.RemoveContractorFilter, Model.ContractorFilterCaption);
            InitChip(Model.ShowDateFilter, chip => dateFilterChip = chip, () => dateFilterChip, Model.RemoveDateFilter, Model.DateFilterCaption);
        }

        public void OnTabReselected(TabLayout.Tab tab) { }

        /// <summary>
        /// The method waits for the model to switch to the tab's index, rebuilds the chips if
        /// filtering, then copies the new model values into the bound views on the UI thread.
        /// </summary>
        public async void OnTabSelected(TabLayout.Tab tab)
        {
            await Model.ChangeTab(tab.Position);

            if (Model.FilterTurnedOn)
            {
                InitChips();
            }

            binder.ScatterOnUiThread();
        }

        public void OnTabUnselected(TabLayout.Tab tab) { }

        /// <summary>
        /// It is non-null only between OnCreateActionMode and OnDestroyActionMode.
        /// </summary>
        ActionMode actionMode { get; set; }

        /// <summary>
        /// The adapter calls this after a checkbox toggle. Outside action mode it does nothing.
        /// Inside, the title becomes the selected string followed by the count, for example with a
        /// count of 3.
        /// </summary>
        public void OnClickSelectItem()
        {
            if (actionMode == null)
            {
                return;
            }
            changeActivationMultiselectMode?.Invoke();
            actionMode.Title = $"{GetString(Resource.String.selected)} {Model.SelectedItemsCount}";
        }
        /// <summary>
        /// A call is ignored while a mode is active. The adapter's click handler is saved and
        /// cleared, and the tabs are disabled, in the same call that starts the action mode.
        /// </summary>
        public void StartMultiselectMode()
        {
            if (actionMode != null)
                return;
            RunOnUiThread(() =>
            {
                StartSupportActionMode(this);
            });
            oldAdapterOnClick = adapter.OnClick;
            adapter.OnClick = null;
            changeActivationMultiselectMode?.Invoke();
            ChangeTabEnablingByMultiselectMode();
        }

        /// <summary>
        /// Android leaves disabled views out of Touchables, so the list is empty while the tabs are
        /// disabled. That is why the snapshot is refreshed only when it is non-empty, and why the
        /// re-enable path uses the stored snapshot.
        /// </summary>
        void ChangeTabEnablingByMultiselectMode()
        {
            UIHelpersAndroid.SetTabTextColors(this, tabLayout, InMultiselectMode);
            if (!tabLayout.Touchables.IsEmpty())
            {
                touchbles = tabLayout.Touchables.ToList();
            }

            // InMultiselectMode must already be updated by ActivateMultiselectMode before this
            // runs.
            if(InMultiselectMode)
            {
                tabLayout.Touchables.ToList().ForEach(tab => tab.Enabled = false);
            }
            else
            {
                touchbles.ForEach(tab => tab.Enabled = true);
            }
        }

        /// <summary>
        /// Returning true marks the item click as handled.
        /// </summary>
        public bool OnActionItemClicked(ActionMode mode, IMenuItem item)
        {
            //nothing to do
            return true;
        }

        /// <summary>
        /// The title starts with a count of 0. When the model reports that multiselect is off, the
        /// mode is finished on the UI thread. Returning true lets the mode be shown.
        /// </summary>
        public bool OnCreateActionMode(ActionMode mode, IMenu menu)
        {
            actionMode = mode;
            mode.Title = $"{GetString(Resource.String.selected)} {0}";
            ActivateMultiselectMode(true);
            Model.MultiselectTurnedOff += () => RunOnUiThread(()=>actionMode?.Finish());
            return true;
        }

        /// <summary>
        /// The steps undo StartMultiselectMode: they re-enable refresh and the filter block,
        /// restore the saved click handler, clear the selections, call the bound model action and
        /// re-enable the tabs.
        /// </summary>
        public void OnDestroyActionMode(ActionMode mode)
        {
            ActivateMultiselectMode(false);
            actionMode = default;
            adapter.OnClick = oldAdapterOnClick;
            Model.UnselectAllSelectedDocuments();
            changeActivationMultiselectMode?.Invoke();
            ChangeTabEnablingByMultiselectMode();

        }

        /// <summary>
        /// Returning false tells Android the action menu did not change.
        /// </summary>
        public bool OnPrepareActionMode(ActionMode mode, IMenu menu)
        {
            //false, because nothing changed
            return false;
        }
        /// <summary>
        /// This sets the shared InMultiselectMode flag, blocks pull-to-refresh while active, makes
        /// the adapter rebind every row, and disables the filter block during selection.
        /// </summary>
        private void ActivateMultiselectMode(bool isActive)
        {
            InMultiselectMode = isActive;
            swipeRefreshLayout.Enabled = !isActive;
            adapter.MultiselectModeIsActive(isActive);
            ChangeStateFilterBlock(!isActive);
        }
    }
}
