/*
 * Shows a document list for a DocumentsListViewModel and switches between outcoming and incoming
 * modes by Model.Mode. InitFab inflates one floating-button sheet per mode, and OnBind wires each
 * sheet row to a document-creation command on the model. OnBind also sets up two list adapters,
 * one for the normal list and one for search, which SetAdapterForFilterOrNormal swaps in and out.
 * Multiselect runs through a support ActionMode: StartMultiselectMode saves the active adapter's
 * click handler and clears it, the ActionMode callbacks toggle the adapters and the menu items,
 * and OnDestroyActionMode restores the handler. Filter chips, the empty-state block and the header
 * flags are all derived from the model.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.Design.Chip;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Kontur.Elba.Mobile.Core.Business;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Mobile.Core.ModelBinding.View;
using Kontur.Elba.Mobile.AndroidElba.Screens.Documents.Adapters;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;
using SimpleContainer.Infection;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.Screens.KdrLines;
using Kontur.Elba.Mobile.AndroidElba.UI;
using ActionMode = Android.Support.V7.View.ActionMode;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Documents
{
    /// <summary>
    /// Фрагмент списка документов.
    /// </summary>
    public abstract class DocumentsListFragment<TModel> : BaseListFragment<TModel, DocumentViewData>, ActionMode.ICallback,
        DocumentsListAdapter.OnClickSelectItem
        where TModel : DocumentsListViewModel
    {
        /// <summary>
        /// Adapter over Model.ListSource; it is the only adapter refreshed by RefreshListBody and
        /// OnPullToRefresh.
        /// </summary>
        private DocumentsListAdapter adapter;
        /// <summary>
        /// Adapter over Model.SearchListSource, shown while the list is in filter/search mode.
        /// </summary>
        private DocumentsListAdapter searchAdapter;
        /// <summary>
        /// Sheet animator for outcoming mode; ClickOnFAB, ClickOnFABBackground, OnBackPressed and
        /// OnResume pick between this one and the incoming one by Model.Mode.
        /// </summary>
        private FABAndSheetAnimator FabAndSheetAnimatorOutcoming;

        /// <summary>
        /// Checked in OnResume; when set, the list is reloaded from the model before the flag is
        /// cleared.
        /// </summary>
        [Inject]
        private readonly DocumentUpdatedMarker documentUpdatedMarker;

        [Inject]
        private readonly ILog log;

        /// <summary>
        /// Rows of the outcoming sheet; OnBind binds each one's Click to a GoToCreateDocument call.
        /// </summary>
        private View billClickableBlock;
        private View actClickableBlock;
        private View deliveryNoteClickableBlock;
        private View simplifiedDocumentClickableBlock;
        private View contractClickableBlock;
        private View otherDocClickableBlock;
        private FABAndSheetAnimator FabAndSheetAnimatorIncoming;
        /// <summary>
        /// Rows of the incoming sheet, looked up on the incoming layout because both layouts reuse
        /// the same ids.
        /// </summary>
        private View billIncomingClickableBlock;
        private View actIncomingClickableBlock;
        private View deliveryNoteIncomingClickableBlock;
        /// <summary>
        /// Looked up in the outcoming sheet layout by InitFab.
        /// </summary>
        private View reconciliationActClickableBlock;
        private View simplifiedDocumentIncomingClickableBlock;
        /// <summary>
        /// Assigned through the setter lambdas that InitChips passes to InitChip.
        /// </summary>
        private Chip typeDocumentFilterChip;
        private Chip contractorFilterChip;
        private Chip dateFilterChip;
        private Chip needAttentionFilterChip;
        /// <summary>
        /// Gets Model.MultiselectTurnOn added in OnBind; it is invoked both when multiselect starts
        /// and when the action mode is destroyed.
        /// </summary>
        private Action changeActivationMultiselectMode;
        /// <summary>
        /// Holds the list click handler while multiselect sets it to null, so that taps select
        /// items instead of opening a document.
        /// </summary>
        private Action<DocumentViewData> oldAdapterOnclick;
        /// <summary>
        /// Gets Model.GoToShare added in OnBind and runs from the share action item.
        /// </summary>
        private Action shareDocuments;
        /// <summary>
        /// Captured in OnCreateActionMode; shareMenu is assigned only when the outcoming menu is
        /// inflated, and EnableMenu/DisableMenu accept null.
        /// </summary>
        private IMenuItem deleteMenu;
        private IMenuItem shareMenu;
        /// <summary>
        /// False while a pull-to-refresh is in progress; this keeps the multiselect header control
        /// disabled until the refresh ends.
        /// </summary>
        bool pullToRefreshCompleted = true;
        public override bool ShowFAB => true;
        protected DocumentsListFragment(ViewContext viewContext, AppCompatActivity supportActivity) : base(viewContext,
            supportActivity)
        {
        }

        /// <summary>
        /// Runs the base setup first, because InitFab uses LayoutBaseElbaActivity and
        /// WithFabActivity.
        /// </summary>
        protected override void OnFragmentCreate(View view)
        {
            base.OnFragmentCreate(view);

            InitFab();
        }

        /// <summary>
        /// Inflates each sheet with attachToRoot false and then adds it explicitly. Views are found
        /// on each inflated root, not on the activity, because the two sheets share resource ids.
        /// Both animators drive the same floating action button.
        /// </summary>
        private void InitFab()
        {
            var fabAndSheetLayout = LayoutBaseElbaActivity.SheetsLayout;

            var addFabAndSheetLayoutOutcoming = Activity.LayoutInflater
                .Inflate(Resource.Layout.include_fab_menu_outcoming_documents, fabAndSheetLayout, false);
            fabAndSheetLayout.AddView(addFabAndSheetLayoutOutcoming);
            billClickableBlock = addFabAndSheetLayoutOutcoming.FindViewById(Resource.Id.BillClickableBlock);
            actClickableBlock = addFabAndSheetLayoutOutcoming.FindViewById(Resource.Id.ActClickableBlock);
            contractClickableBlock = addFabAndSheetLayoutOutcoming.FindViewById(Resource.Id.ContractClickableBlock);
            otherDocClickableBlock = addFabAndSheetLayoutOutcoming.FindViewById(Resource.Id.OtherDocClickableBlock);
            deliveryNoteClickableBlock =
                addFabAndSheetLayoutOutcoming.FindViewById(Resource.Id.DeliveryNoteClickableBlock);
            simplifiedDocumentClickableBlock =
                addFabAndSheetLayoutOutcoming.FindViewById(Resource.Id.SimplifiedDocumentClickableBlock);
            reconciliationActClickableBlock =
                addFabAndSheetLayoutOutcoming.FindViewById(Resource.Id.ReconciliationActClickableBlock);

            FabAndSheetAnimatorOutcoming = new FABAndSheetAnimator(
                WithFabActivity.FloatActionButton, addFabAndSheetLayoutOutcoming, HideFabBackground,
                ShowFabBackground);

            var addFabAndSheetLayouIncoming = Activity.LayoutInflater
                .Inflate(Resource.Layout.include_fab_menu_incoming_documents, fabAndSheetLayout, false);
            fabAndSheetLayout.AddView(addFabAndSheetLayouIncoming);
            billIncomingClickableBlock = addFabAndSheetLayouIncoming.FindViewById(Resource.Id.BillClickableBlock);
            actIncomingClickableBlock = addFabAndSheetLayouIncoming.FindViewById(Resource.Id.ActClickableBlock);
            deliveryNoteIncomingClickableBlock =
                addFabAndSheetLayouIncoming.FindViewById(Resource.Id.DeliveryNoteClickableBlock);
            simplifiedDocumentIncomingClickableBlock =
                addFabAndSheetLayouIncoming.FindViewById(Resource.Id.SimplifiedDocumentClickableBlock);
            FabAndSheetAnimatorIncoming = new FABAndSheetAnimator(
                WithFabActivity.FloatActionButton, addFabAndSheetLayouIncoming, HideFabBackground,
                ShowFabBackground);
        }

        /// <summary>
        /// When the filter must be reloaded from the database, shows both refresh spinners and
        /// awaits the reload. It then marks the UI as up to date so the base reload is skipped,
        /// pushes model values into the views with Scatter and updates the empty-state block.
        /// Otherwise it defers to the base reload.
        /// </summary>
        public override async Task ReloadDataIfNeed()
        {
            if (Model.NeedRealoadFilterFromDatabase())
            {
                swipeRefreshLayout.Refreshing = true;
                noMoneyBlockSwipeRefreshLayout.Refreshing = true;
                await Model.RealoadFilterFromDatabase();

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

        /// <summary>
        /// Exactly one of the two refresh layouts is visible: an empty ListSource shows the no-data
        /// layout, and any item shows the list layout.
        /// </summary>
        void UpdateNoDataBlockVisiblity()
        {
            noMoneyBlockSwipeRefreshLayout.Visibility = (!Model.ListSource.Any()).ToVisible();
            swipeRefreshLayout.Visibility = Model.ListSource.Any().ToVisible();
        }

        /// <summary>
        /// Any mode other than Outcoming is treated as incoming.
        /// </summary>
        public override void ClickOnFAB()
        {
            if (Model.Mode == DocumentsQuerieMode.Outcoming)
            {
                FabAndSheetAnimatorOutcoming?.ShowMenu();
            }
            else
            {
                FabAndSheetAnimatorIncoming?.ShowMenu();
            }
        }

        public override void ClickOnFABBackground()
        {
            if (Model.Mode == DocumentsQuerieMode.Outcoming)
            {
                FabAndSheetAnimatorOutcoming?.HideMenu(true);
            }
            else
            {
                FabAndSheetAnimatorIncoming?.HideMenu(true);
            }
        }

        /// <summary>
        /// Returns false, letting the back press propagate, when the current mode's sheet is
        /// closed. Otherwise it closes that sheet with animation and reports the press as handled.
        /// If an animator is null, the NullReferenceException is caught and the press is also
        /// reported as handled.
        /// </summary>
        public override bool OnBackPressed()
        {
            try
            {
                if (!FabAndSheetAnimatorOutcoming.IsMenuOpened && Model.Mode == DocumentsQuerieMode.Outcoming)
                {
                    return false;
                }

                if (!FabAndSheetAnimatorIncoming.IsMenuOpened && Model.Mode == DocumentsQuerieMode.Incoming)
                {
                    return false;
                }

                if (Model.Mode == DocumentsQuerieMode.Outcoming)
                {
                    FabAndSheetAnimatorOutcoming.HideMenu(true);
                }
                else
                {
                    FabAndSheetAnimatorIncoming.HideMenu(true);
                }

                return true;
            }
            catch (NullReferenceException)
            {
                return true;
            }
        }

        /// <summary>
        /// Forces a model reload, clears the main adapter's cache and redraws it; the search
        /// adapter is not touched here.
        /// </summary>
        private async Task RefreshListBody()
        {
            await Model.ReloadData(forceReload: true);

            this.adapter.OnCacheRefresh();
            adapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// Closes the current sheet without animation. In incoming mode it also gives the list a
        /// white background.
        /// </summary>
        public override async void OnResume()
        {
            base.OnResume();

            // Chips are rebuilt only outside multiselect, since ActivateMultiselectMode changes
            // the filter block while selecting.
            if (Model.FilterTurnedOn && !InMultiselectMode)
            {
                InitChips();
            }

            if (Model.Mode == DocumentsQuerieMode.Outcoming)
            {
                FabAndSheetAnimatorOutcoming.HideMenu(false);
            }
            else
            {
                FabAndSheetAnimatorIncoming.HideMenu(false);
                recyclerView.SetBackgroundResource(Resource.Color.white);
            }


            // The marker is cleared only after a reload. An update that arrives during multiselect
            // therefore stays pending until a later resume outside multiselect.
            if (documentUpdatedMarker.IsUpdated())
            {
                if (InMultiselectMode == false)
                {
                    progressBar.Visibility = ViewStates.Visible;
                    await RefreshListBody();
                    viewContext.Binder.Scatter();

                    documentUpdatedMarker.SetNotUpdated();
                }
            }
        }

        /// <summary>
        /// Passes InitChip, for each of the four filters, its show flag, a setter and getter for
        /// the chip field, the model's remove-filter action and its caption.
        /// </summary>
        private void InitChips()
        {
            InitChip(
                Model.ShowTypeDocumentFilter,
                chip => typeDocumentFilterChip = chip,
                () => typeDocumentFilterChip,
                () => Model.RemoveTypeFilter(),
                Model.TypeDocumentFilterCaption);

            InitChip(
                Model.ShowContractorFilter,
                chip => contractorFilterChip = chip,
                () => contractorFilterChip,
                () => Model.RemoveContractorFilter(),
                Model.ContractorFilterCaption);

            InitChip(
                Model.ShowDateFilter,
                chip => dateFilterChip = chip,
                () => dateFilterChip,
                () => Model.RemoveDateFilter(),
                Model.DateFilterCaption);
            InitChip(
                Model.ShowNeedAttentionFilter,
                chip => needAttentionFilterChip = chip,
                () => needAttentionFilterChip,
                () => Model.RemoveNeedAttentionFilter(),
                Model.NeedAttentionFilterCaption);
        }

        /// <summary>
        /// ActivateMultiselectMode leaves the share item dimmed and disabled, so it is re-enabled
        /// here when leaving the screen outside multiselect.
        /// </summary>
        public override void OnPause()
        {
            base.OnPause();

            if (InMultiselectMode == false)
                EnableMenu(shareMenu);
        }

        /// <summary>
        /// Builds the list divider and both adapters. Only the main adapter expands the app bar
        /// when it becomes empty.
        /// </summary>
        protected override void OnBind(ModelBinder binder)
        {
            var divider =
                new DividerItemDecoration(Activity, DividerItemDecoration.Vertical);
            divider.SetDrawable(UIHelpersAndroid.GetDrawableCrossplatform(Resources, Resource.Drawable.line_divider,
                Activity.Theme));

            adapter =
                new DocumentsListAdapter(Activity, Model.ListSource, log);
            adapter.OnEmpty += CollapseAppBarLayout;
            searchAdapter =
                new DocumentsListAdapter(Activity, Model.SearchListSource, log);

            recyclerView.SetAdapter(adapter);
            recyclerView.AddItemDecoration(divider);

            // Both adapters get the same reset callback, the same selection receiver and a click
            // binding that opens the document detail.
            foreach (var documentsListAdapter in new DocumentsListAdapter[] {adapter, searchAdapter})
            {
                documentsListAdapter.OnAfterReset = InitBlockVisibleState;
                documentsListAdapter.SetActionModeReceiver(this);

                // The handler assigned here is the one StartMultiselectMode saves and clears.
                binder.BindAction<DocumentViewData>(action => documentsListAdapter.OnClick = action,
                    data => Model.GoToDetail(data));
            }

            binder.Bind(() => noItemsTextView.Text, () => Model.NoItemsText);
            // Each creation row passes a callback that closes the outcoming sheet without
            // animation.
            binder.BindAction(action => billClickableBlock.Click += (_, __) => action(), () =>
                Model.GoToCreateDocument(MobileDocumentType.Bill, () => FabAndSheetAnimatorOutcoming?.HideMenu(false)));
            binder.BindAction(action => actClickableBlock.Click += (_, __) => action(), () =>
                Model.GoToCreateDocument(MobileDocumentType.Act, () => FabAndSheetAnimatorOutcoming?.HideMenu(false)));
            binder.BindAction(action => deliveryNoteClickableBlock.Click += (_, __) => action(), () =>
                Model.GoToCreateDocument(MobileDocumentType.DeliveryNote, () => FabAndSheetAnimatorOutcoming?.HideMenu(false)));
            binder.BindAction(action => simplifiedDocumentClickableBlock.Click += (_, __) => action(), () =>
                Model.GoToCreateDocument(MobileDocumentType.SimplifiedDocument,
                    () => FabAndSheetAnimatorOutcoming?.HideMenu(false)));
            binder.BindAction(action => contractClickableBlock.Click += (_, __) => action(), () =>
                Model.GoToCreateDocument(MobileDocumentType.Contract,
                    () => FabAndSheetAnimatorOutcoming?.HideMenu(false)));
            binder.BindAction(action => otherDocClickableBlock.Click += (_, __) => action(), () =>
                Model.GoToCreateDocument(MobileDocumentType.OtherDocuments,
                    () => FabAndSheetAnimatorOutcoming?.HideMenu(false)));
            // Incoming rows map to the Incoming* document types and close the incoming sheet.
            binder.BindAction(action => billIncomingClickableBlock.Click += (_, __) => action(), () =>
                Model.GoToCreateDocument(MobileDocumentType.IncomingBill,
                    () => FabAndSheetAnimatorIncoming?.HideMenu(false)));
            binder.BindAction(action => actIncomingClickableBlock.Click += (_, __) => action(), () =>
                Model.GoToCreateDocument(MobileDocumentType.IncomingAct,
                    () => FabAndSheetAnimatorIncoming?.HideMenu(false)));
            binder.BindAction(action => deliveryNoteIncomingClickableBlock.Click += (_, __) => action(), () =>
                Model.GoToCreateDocument(MobileDocumentType.IncomingDeliveryNote,
                    () => FabAndSheetAnimatorIncoming?.HideMenu(false)));
            binder.BindAction(action => simplifiedDocumentIncomingClickableBlock.Click += (_, __) => action(), () =>
                Model.GoToCreateDocument(MobileDocumentType.IncomingSimplifiedDocument,
                    () => FabAndSheetAnimatorIncoming?.HideMenu(false)));
            // Closes the incoming sheet first and then returns the model's task for creating the
            // reconciliation act.
            binder.BindAction(action => reconciliationActClickableBlock.Click += (_, __) => action(), () =>
            {
                FabAndSheetAnimatorIncoming?.HideMenu(false);

                return Model.GoToCreateReconciliationAct();
            });
            binder.BindAction(action => changeActivationMultiselectMode += action, () =>
                Model.MultiselectTurnOn());
            binder.BindAction(action => shareDocuments += action, () => Model.GoToShare());
        }

        /// <summary>
        /// Keeps the base task and returns it without awaiting it; the view checks are skipped
        /// while noItemsTextView is still null.
        /// </summary>
        public override Task OnSelected()
        {
            var result = base.OnSelected();

            if (noItemsTextView != null)
            {
                if (noItemsTextView.IsVisible)
                {
                    CollapseAppBarLayout();
                }

                if (Model.FilterTurnedOn && InMultiselectMode == false)
                {
                    InitChips();
                }
            }

            return result;
        }

        /// <summary>
        /// Runs on the UI thread because it is also raised by the adapter's OnEmpty event.
        /// SetExpanded(true, true) expands the app bar with animation.
        /// </summary>
        private void CollapseAppBarLayout()
        {
            Activity.RunOnUiThread(() => { LayoutBaseElbaActivity?.AppBarLayout?.SetExpanded(true, true); });
        }

        /// <summary>
        /// The cache is reset before the model refresh. The finally block stops both spinners and
        /// re-enables multiselect even if the refresh throws, and the exception still propagates.
        /// </summary>
        protected override async Task OnPullToRefresh()
        {
            pullToRefreshCompleted = false;
            this.adapter.RefreshCache();
            try
            {
                await Model.OnPullToRefresh();
            }
            finally
            {
                swipeRefreshLayout.Refreshing = false;
                noMoneyBlockSwipeRefreshLayout.Refreshing = false;
                pullToRefreshCompleted = true;
                UpdateNoDataBlockVisiblity();
            }
        }

        /// <summary>
        /// The filters block is hidden while the search adapter is shown. A NullReferenceException
        /// is logged with a report of which of the four fields are null and is not rethrown.
        /// </summary>
        protected override void SetAdapterForFilterOrNormal(bool forFilter)
        {
            try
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
            catch (NullReferenceException e)
            {
                log.Error($"DocumentsListFragment.SetAdapterForFilterOrNormal() NullReferenceException:\n" +
                          ReflectionHelpers.CheckForNulls(new {recyclerView, filtersBlock, searchAdapter, adapter}), e);
            }
        }

        public override bool ModelInited => Model.Inited;
        public override bool InFilterMode => Model.FilterTurnedOn;
        public override bool InMultiselectMode { get; set; }
        /// <summary>
        /// The search control stays visible with an empty result while a filter is on, so the user
        /// can still change it.
        /// </summary>
        public override bool ShowSearchViewInHeader => IsAnyItems || InFilterMode;
        public override bool ShowFilterViewInHeader => IsAnyItemsListSource || InFilterMode;
        public override bool ShowMultiselectViewInHeader => IsAnyItemsListSource || InFilterMode;

        /// <summary>
        /// Requires items, no pull-to-refresh in progress and an initialised model.
        /// </summary>
        public override bool EnableMultiselectViewInHeader =>
            IsAnyItems && pullToRefreshCompleted && Model.Inited;

        public override bool MultiselectViewInHeaderGrayed => !IsAnyItems;

        /// <summary>
        /// Non-null only between OnCreateActionMode and OnDestroyActionMode.
        /// </summary>
        private ActionMode actionMode { get; set; }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.btnMultiselect)
            {
                StartMultiselectMode();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Returns if an action mode already exists. Starting the action mode is posted to the UI
        /// thread, and OnCreateActionMode later fills actionMode.
        /// </summary>
        public void StartMultiselectMode()
        {
            if (actionMode != null)
                return;

            Activity.RunOnUiThread(() =>
            {
                LayoutBaseElbaActivity?.StartSupportActionMode(this);
            });

            // Only the adapter currently shown has its click handler saved and cleared.
            if (InSearchMode)
            {
                oldAdapterOnclick = searchAdapter.OnClick;
                searchAdapter.OnClick = null;
            }
            else
            {
                oldAdapterOnclick = adapter.OnClick;
                adapter.OnClick = null;
            }

            changeActivationMultiselectMode?.Invoke();
        }

        /// <summary>
        /// Reports every item as handled, including ids that match neither case.
        /// </summary>
        public bool OnActionItemClicked(ActionMode mode, IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.multiselect_menu_delete:
                    Model.ShowDialogAboutDeleteDocumentsAndroid();
                    break;
                case Resource.Id.multiselect_menu_share:
                    shareDocuments?.Invoke();
                    break;
            }

            return true;
        }

        /// <summary>
        /// Finishing the action mode leads to OnDestroyActionMode, so leaving the screen also ends
        /// multiselect.
        /// </summary>
        public override void OnDeselected()
        {
            base.OnDeselected();

            actionMode?.Finish();
        }

        /// <summary>
        /// Hides the organisation name block and sets the title with a count of 0. In outcoming
        /// mode the share menu is inflated before the common menu that holds delete. It then turns
        /// on selection mode and subscribes to the model's MultiselectTurnedOff event, which
        /// finishes the mode on the UI thread.
        /// </summary>
        public bool OnCreateActionMode(ActionMode mode, IMenu menu)
        {
            DashboardOrganizationNameBlock.Alpha = 0f;
            actionMode = mode;
            mode.Title = GetString(Resource.String.body_side_bar_menu_selected_documents) + " " + 0;

            if (Model.Mode == DocumentsQuerieMode.Outcoming)
            {
                mode.MenuInflater.Inflate(Resource.Menu.dashboard_multiselection_documents_menu, menu);
                shareMenu = menu.FindItem(Resource.Id.multiselect_menu_share);
            }

            mode.MenuInflater.Inflate(Resource.Menu.dashboard_multiselection_menu, menu);
            deleteMenu = menu.FindItem(Resource.Id.multiselect_menu_delete);

            ActivateMultiselectMode(true);

            HideKeyboard();

            Model.MultiselectTurnedOff += () => Activity.RunOnUiThread(() =>
            {
                actionMode?.Finish();
            });

            return true;
        }

        /// <summary>
        /// Does nothing when no view has focus; NotAlways hides the keyboard only if it was not
        /// forced open.
        /// </summary>
        void HideKeyboard()
        {
            var imm = Activity.GetSystemService(Context.InputMethodService) as InputMethodManager;
            View view = Activity.CurrentFocus;
            if (view != null)
            {
                imm.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.NotAlways);
            }
        }

        /// <summary>
        /// Analytics are sent only when selection starts. Pull-to-refresh is disabled during
        /// selection. The adapter chosen by InSearchMode is toggled, the filter block gets the
        /// inverse state, and both menu items are dimmed until OnClickSelectItem enables them.
        /// </summary>
        private void ActivateMultiselectMode(bool isActive)
        {
            if (isActive)
                Model.SendAnalyticsAboutMultiselect("MultiselectTurnOn");

            InMultiselectMode = isActive;
            swipeRefreshLayout.Enabled = !isActive;

            if (InSearchMode)
            {
                searchAdapter.MultiselectModeIsActive(isActive);
            }
            else
            {
                adapter.MultiselectModeIsActive(isActive);
            }

            ChangeStateFilterBlock(!isActive);
            DisableMenu(deleteMenu);
            DisableMenu(shareMenu);
        }

        /// <summary>
        /// Turns selection off first, then fades the organisation name back in over 300 ms. It
        /// returns the saved click handler to the adapter currently shown, clears the model's
        /// selection and invokes the multiselect toggle again.
        /// </summary>
        public void OnDestroyActionMode(ActionMode mode)
        {
            ActivateMultiselectMode(false);

            DashboardOrganizationNameBlock.Alpha = 0f;
            DashboardOrganizationNameBlock.Animate().Alpha(1f)
                .SetDuration(300);

            actionMode = null;
            if (InSearchMode)
            {
                searchAdapter.OnClick = oldAdapterOnclick;
            }
            else
            {
                adapter.OnClick = oldAdapterOnclick;
            }

            Model.UnselectAllSelectedDocuments();

            changeActivationMultiselectMode?.Invoke();
        }

        /// <summary>
        /// Returning false tells ActionMode that the menu was not changed.
        /// </summary>
        public bool OnPrepareActionMode(ActionMode mode, IMenu menu)
        {
            return false;
        }

        /// <summary>
        /// Updates the title with the selected count. For example, with 2 selected, sharing allowed
        /// and not disabled, the title ends with " 2" and both items become enabled. When
        /// ShowShareButton is false, share keeps its earlier state and only delete is enabled.
        /// </summary>
        public void OnClickSelectItem()
        {
            if (actionMode == null)
                return;

            actionMode.Title = GetString(Resource.String.body_side_bar_menu_selected_documents) + " " +
                               Model.SelectedItemsCount;

            if (Model.IsEnableShareAndDeleteButtons)
            {
                EnableMenu(deleteMenu);

                if (Model.ShowShareButton == false)
                    return;

                if (Model.IsDisableShareButton)
                    DisableMenu(shareMenu);
                else
                    EnableMenu(shareMenu);
            }
            else
            {
                DisableMenu(deleteMenu);
                DisableMenu(shareMenu);
            }
        }

        /// <summary>
        /// Dims the icon to 55 of 255 alpha and disables the item on the UI thread; a null item is
        /// skipped.
        /// </summary>
        private void DisableMenu(IMenuItem menuItem)
        {
            Activity.RunOnUiThread(() =>
            {
                menuItem?.Icon.SetAlpha(55);
                menuItem?.SetEnabled(false);
            });
        }

        /// <summary>
        /// Restores full icon alpha (255) and enables the item on the UI thread.
        /// </summary>
        private void EnableMenu(IMenuItem menuItem)
        {
            Activity.RunOnUiThread(() =>
            {
                menuItem?.Icon.SetAlpha(255);
                menuItem?.SetEnabled(true);
            });
        }
    }
}
