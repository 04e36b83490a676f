/*
 * Base activity for list screens. It inflates a shared list layout and connects a RecyclerView,
 * pull-to-refresh, a search action view, filter chips or a filter caption, and a "what's new"
 * banner to a MainListElbaViewModel through ModelBinder. OnActivityCreate finds the views that
 * Bind later reads, so it has to run first. Expanding or collapsing search sets InSearchMode,
 * which decides the adapter, the page source for endless scrolling and which empty-state text
 * shows. OnResume and pull-to-refresh share the pullToRefreshDataLoadingInProgress flag, so a
 * reload is skipped while one is running. Subclasses supply the adapters, the refresh work and
 * extra bindings.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.Design.Chip;
using Android.Support.Design.Widget;
using Android.Support.V4.Content;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.List;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core;
using Kontur.Elba.Mobile.Core.Business;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Infrastructure;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using SimpleContainer.Infection;

namespace Kontur.Elba.Mobile.AndroidElba.Screens
{
    [InnerListStyle]
    public abstract class BaseListActivity<TModel, TViewModel> : BaseElbaActivity<TModel>,
        MenuItemCompat.IOnActionExpandListener,
        Android.Support.V7.Widget.SearchView.IOnQueryTextListener
        where TModel : MainListElbaViewModel<TViewModel>
    {
        [Inject]
        protected readonly PullToRefreshDataLoadingInProgress pullToRefreshDataLoadingInProgress;

        [Inject]
        private readonly SynchronizationTimestamp synchronizationTimestamp;

        [Inject]
        private readonly UIUpdatedMarker uiUpdatedMarker;

        [Inject]
        private readonly IUiThread uiThread;

        [Inject]
        private readonly ILog log;

        /// <summary>
        /// Starts as a no-op so that OnQueryTextChange and search collapse can call it before Bind
        /// runs. Bind then appends the model's search handler with +=.
        /// </summary>
        private System.Action<string> onTextChangedAction = text =>
        {
        };

        public event Action OnFilterClick = () =>
        {
        };

        public event Action OnMultiselectClick = () =>
        {
        };

        private ProgressBar progressBar;

        protected SpecialTextView noItemsTextView;
        protected SpecialTextView filterNotFoundAnythingTextView;
        protected RecyclerView recyclerView;
        protected SwipeRefreshLayout noMoneyBlockSwipeRefreshLayout;
        protected SwipeRefreshLayout swipeRefreshLayout;
        protected bool InSearchMode;
        private TextView dashboardOrganizationNameTextView;
        private TextView dashboardTitleTextView;
        protected View filtersBlock;
        private View filteredViewBlock;
        private TextView filterTextView;
        private View clearFilterView;
        /// <summary>
        /// The id returned by uiUpdatedMarker.Register in OnActivityCreate. ReloadDataIfNeed uses
        /// it to ask whether this screen has pending edits to show and to clear that flag.
        /// </summary>
        private Guid updateMarkerId;
        protected IMenuItem searchMenuItem;
        private ArrowToFab arrowToFab;
        private TabLayout tabLayout;
        /// <summary>
        /// While true, ReloadDataIfNeed returns at once, so resuming the screen never reloads the
        /// list under an active selection.
        /// </summary>
        protected bool InMultiselectMode { get; set; }
        protected LinearLayout aboveListBlockView;
        protected IMenuItem filterMenuItem;
        private HorizontalChipsBlock filtersChipsBlock;
        private string whatsNewBannerImageSource;

        protected override bool IsHeaderScrolling => true;
        protected override bool IsShowFAB => true;
        protected EndlessRecyclerOnScrollListener endlessRecyclerOnScrollListener;
        protected View floatingDateCard;
        protected SpecialTextView floatingDateTextView;
        private View whatsNewBannerBlock;
        private SpecialTextView whatsNewBannerTextSpecialTextView;
        private ImageView whatsNewBannerImageView;
        private ImageView whatsNewBannerCloseImageView;
        protected View toolbarDivider;

        protected virtual bool addFilterTextPrefix => true;
        protected virtual bool ShowSearchMenu => true;
        protected virtual bool ShowFilterMenu => false;
        protected virtual bool ShowMultiselectMenu => false;
        protected virtual bool ShowFilteredViewBlock => false;

        /// <summary>
        /// A binding target only. The setter draws the captions into filterTextView, and the getter
        /// always returns an empty array.
        /// </summary>
        private string[] formattedFilterText
        {
            set => SetFilterText(filterTextView, value);
            get => new string[0];
        }

        protected override int GetLayoutId()
        {
            return Resource.Layout.BaseList;
        }

        /// <summary>
        /// LinkMovementMethod makes links in the HTML respond to taps, which a plain TextView would
        /// not do.
        /// </summary>
        protected void SetNoItemsHtmlText(string html)
        {
            noItemsTextView.Clickable = true;
            noItemsTextView.MovementMethod = LinkMovementMethod.Instance;
            noItemsTextView.Html = html;
        }

        /// <summary>
        /// One caption gives a single line, e.g. ["Org"] becomes the singular prefix plus "Org".
        /// Any other count goes through the builder, e.g. ["A","B"] becomes the plural prefix, then
        /// "\nA\nB", each line bulleted. With the prefix turned off, the newline before the first
        /// entry is skipped, giving "A\nB". An empty array yields only the prefix.
        /// </summary>
        private void SetFilterText(TextView textView, string[] value)
        {
            if (value.Length == 1)
            {
                textView.Text = (addFilterTextPrefix ? "Фильтр: " : "") + value[0];
                return;
            }

            var result = new SpannableStringBuilder();
            result.Append(addFilterTextPrefix ? "Фильтры:" : "");
            var index = 0;
            foreach (var formattedFilterTextValue in value)
            {
                if (addFilterTextPrefix || index != 0)
                    result.Append("\n");

                // The Append overload that takes a span exists only from API 21. Older devices
                // append the text and then set the span over the range, which starts at the
                // builder's length before the append.
                if ((int) Build.VERSION.SdkInt < 21)
                {
                    var start = result.ToString().Length;
                    result.Append(formattedFilterTextValue);
                    result.SetSpan(new BulletSpan(15), start, start + formattedFilterTextValue.Length,
                        SpanTypes.ExclusiveExclusive);
                }
                else
                {
                    result.Append(formattedFilterTextValue, new BulletSpan(15), SpanTypes.ExclusiveExclusive);
                }

                index++;
            }

            textView.TextFormatted = result;
        }

        protected override void OnActivityCreate()
        {
            toolbarDivider = FindViewById(Resource.Id.tool_bar_divider);

            // Registered once per activity instance. The id is kept for every later update check.
            updateMarkerId = uiUpdatedMarker.Register();

            recyclerView = FindViewById<RecyclerView>(Resource.Id.RecyclerView);
            progressBar = FindViewById<ProgressBar>(Resource.Id.progressBar);
            noMoneyBlockSwipeRefreshLayout =
                FindViewById<SwipeRefreshLayout>(Resource.Id.noMoneyBlockSwipeRefreshLayout);
            UIHelpersAndroid.SetLoaderColors(noMoneyBlockSwipeRefreshLayout, this);

            swipeRefreshLayout = FindViewById<SwipeRefreshLayout>(Resource.Id.SwipeRefreshLayout);
            UIHelpersAndroid.SetLoaderColors(swipeRefreshLayout, this);

            noItemsTextView = FindViewById<SpecialTextView>(Resource.Id.noItemsTextView);
            filterNotFoundAnythingTextView = FindViewById<SpecialTextView>(Resource.Id.filterNotFoundAnythingTextView);
            // The parent is passed only so the layout parameters can be resolved. The view is not
            // attached, and it is added to AppBarLayoutBox explicitly after its width is forced to
            // match the parent.
            filtersBlock = LayoutInflater.Inflate(Resource.Layout.FiltersBlock, AppBarLayoutBox, false);
            
            filtersBlock.LayoutParameters =  new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

            AppBarLayoutBox.AddView(filtersBlock);

            aboveListBlockView = FindViewById<LinearLayout>(Resource.Id.aboveListBlockView);

            filteredViewBlock = FindViewById(Resource.Id.filteredViewBlock);
            filterTextView = FindViewById<TextView>(Resource.Id.filterTextView);
            clearFilterView = FindViewById(Resource.Id.clearFilterView);
            filtersChipsBlock = filtersBlock.FindViewById<HorizontalChipsBlock>(Resource.Id.filtersChipsBlock);

            tabLayout = FindViewById<TabLayout>(Resource.Id.tabLayout);

            // Any scroll of the list drops focus and hides the soft keyboard, for example while
            // typing in the search field.
            recyclerView.AddOnScrollListener(new OnScrollListenerAction(() =>
            {
                CurrentFocus?.ClearFocus();
                UIHelpersAndroid.HideKeyboard();
            }));

            // The custom view is set up in every case, but Bind shows it only when the model asks
            // for the organization name.
            SupportActionBar.SetCustomView(Resource.Layout.ActionBarDashboard);

            dashboardOrganizationNameTextView =
                SupportActionBar.CustomView.FindViewById<TextView>(Resource.Id.dashboardOrganizationNameTextView);
            dashboardTitleTextView = SupportActionBar.CustomView.FindViewById<TextView>(Resource.Id.dashboardTitleTextView);

            floatingDateCard = FindViewById(Resource.Id.floatingDateCard);
            floatingDateTextView = FindViewById<SpecialTextView>(Resource.Id.floatingDateTextView);
            
            whatsNewBannerBlock = FindViewById(Resource.Id.whatsNewBannerBlock);
            whatsNewBannerTextSpecialTextView =
                whatsNewBannerBlock.FindViewById<SpecialTextView>(Resource.Id.whatsNewBannerTextSpecialTextView);
            whatsNewBannerImageView = whatsNewBannerBlock.FindViewById<ImageView>(Resource.Id.whatsNewBannerImageView);
            whatsNewBannerCloseImageView =
                whatsNewBannerBlock.FindViewById<ImageView>(Resource.Id.whatsNewBannerCloseImageView);
            
            

            // arrowToFab stays null when the FAB is not shown. InitBlockVisibleState checks for
            // null for this reason.
            if (IsShowFAB)
            {
                arrowToFab = FindViewById<ArrowToFab>(Resource.Id.arrowToFab);
                SetArrowToFab();
            }
        }
        
        /// <summary>
        /// The caller's views are merged with the demo-register block, tab layout and banner. Union
        /// drops duplicates. OnResume calls this again, so the set is rebuilt after returning to
        /// the screen. arrowToFab must already be assigned.
        /// </summary>
        public void SetArrowToFab(params View[] additionalViews)
        {
            var globalViews = new View[] {appBarDemoRegisterBlock, tabLayout, whatsNewBannerBlock};
            additionalViews = additionalViews.Union(globalViews).ToArray();
            
            arrowToFab.SetFab(FloatActionButton, additionalViews);
        }
        /// <summary>
        /// Order matters here. The normal adapter is restored, and the search text is reset to
        /// empty through the model handler. Only then is InSearchMode cleared and visibility
        /// recomputed, so ShowFabButton sees the non-search state.
        /// </summary>
        public override bool OnMenuItemActionCollapse(IMenuItem item)
        {
            if (item.ItemId != Resource.Id.search) return true;

            setAdapterForFilterOrNormal(false);
            onTextChangedAction("");
            InSearchMode = false;
            InitBlockVisibleState(haveAnyItems);

            if (IsShowFAB) ShowFAB();

            return true;
        }

        /// <summary>
        /// InSearchMode is set before the adapter switch and visibility update so both read the
        /// search state. The FAB is hidden for as long as search stays open.
        /// </summary>
        public override bool OnMenuItemActionExpand(IMenuItem item)
        {
            if (item.ItemId != Resource.Id.search) return true;

            InSearchMode = true;
            setAdapterForFilterOrNormal(true);
            InitBlockVisibleState(haveAnyItems);

            HideFAB();

            return true;
        }

        /// <summary>
        /// Always checks the main ListSource, even in search mode, so the empty or list layout
        /// reflects the unfiltered data.
        /// </summary>
        protected bool haveAnyItems => Model.ListSource.Any();

        /// <summary>
        /// Search is consumed here and not passed to the base class. Its expansion is driven by the
        /// action view and the expand listener.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {

            var itemId = item.ItemId;
          
            if (itemId == Resource.Id.searchFilters)
            {
                OnFilterClick?.Invoke();
                return true;
            }
            
            if (itemId == Resource.Id.multiselect)
            {
                OnMultiselectClick?.Invoke();
                return true;
            }
            
            if (itemId == Resource.Id.search)
            {
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Search, filters and multiselect; subclasses hide what they do not offer after this call.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.list_search_menu, menu);
            // Uses the cached value because the binder may have set search visibility before the
            // menu existed.
            searchMenuItem = menu.FindItem(Resource.Id.search).SetVisible(searchViewVisibilityValue);
            ((Android.Support.V7.Widget.SearchView)searchMenuItem.ActionView).SetOnQueryTextListener(this);
            MenuItemCompat.SetOnActionExpandListener(searchMenuItem, this);
            filterMenuItem = menu.FindItem(Resource.Id.searchFilters).SetVisible(ShowFilterMenu);
            menu.FindItem(Resource.Id.multiselect).SetVisible(ShowMultiselectMenu);
            return true;
        }

        protected abstract void setAdapterForFilterOrNormal(bool forFilter);

        /// <summary>
        /// Returning false leaves submit handling to the SearchView's default behaviour. Searching
        /// is driven only by text changes.
        /// </summary>
        public override bool OnQueryTextSubmit(string query)
        {
            return false;
        }

        public override bool OnQueryTextChange(string newText)
        {
            onTextChangedAction(newText);
            return false;
        }

        private bool searchViewVisibilityValue = true;

        /// <summary>
        /// Caches the value so a binding made before OnCreateOptionsMenu is not lost.
        /// searchMenuItem is null until then, hence the null-conditional call.
        /// </summary>
        private bool searchViewVisibility
        {
            get => searchViewVisibilityValue;
            set
            {
                searchViewVisibilityValue = value;
                searchMenuItem?.SetVisible(value);
            }
        }

        /// <summary>
        /// Posts to the UI thread. With haveItems true, the list layout shows, the empty-state
        /// layout hides and the progress bar is gone. With false, the reverse happens, and the FAB
        /// arrow follows ShowFabButton. Nothing changes if the empty-state layout was not found.
        /// The catch only covers posting the work; an exception inside the lambda happens later and
        /// is not caught here.
        /// </summary>
        protected void InitBlockVisibleState(bool haveItems)
        {
            try
            {
                RunOnUiThread(() =>
                {
                    if (noMoneyBlockSwipeRefreshLayout != null)
                    {
                        noMoneyBlockSwipeRefreshLayout.Visibility = (!haveItems).ToVisible();
                        if (arrowToFab != null)
                            arrowToFab.Visibility = ShowFabButton(haveItems).ToVisible();
                        if (swipeRefreshLayout != null)
                            swipeRefreshLayout.Visibility = haveItems.ToVisible();
                        if (progressBar != null)
                            progressBar.Visibility = ViewStates.Gone;
                    }
                });
            }
            catch (Exception ex)
            {
                log.Warning("InitBlockVisibleState", ex);
            }
        }

        /// <summary>
        /// The arrow pointing to the FAB shows only on an empty list that is neither searched nor
        /// filtered. For example, no items with a filter on gives false, because the empty result
        /// comes from the filter.
        /// </summary>
        protected virtual bool ShowFabButton(bool haveItems)
        {
            return !haveItems && !InSearchMode && !Model.FilterTurnedOn;
        }

        public sealed override void Bind(ModelBinder binder)
        {
            // Lets the model push its state to all bindings on the UI thread whenever it wants.
            Model.ReloadView = binder.ScatterOnUiThread;

            binder.Bind(() => progressBar.Visibility, () => (!Model.Inited).ToVisible());
            
            // noItemsTextView and filterNotFoundAnythingTextView depend on opposite conditions, so
            // exactly one of them is visible at a time.
            binder.Bind(() => noItemsTextView.Visibility, () =>
                (!Model.FilterTurnedOn && !InSearchMode).ToVisible());

            binder.Bind(() => filterNotFoundAnythingTextView.Visibility, () =>
                (Model.FilterTurnedOn || InSearchMode).ToVisible());

            var mLayoutManager = new PreloadLinearLayoutManager(this, log);
            recyclerView.SetLayoutManager(mLayoutManager);
            // The page source is chosen each time the scroll listener fires, so paging follows
            // whatever search mode is active at that moment.
            endlessRecyclerOnScrollListener = new EndlessRecyclerOnScrollListener(mLayoutManager, async () =>
            {
                if (InSearchMode)
                    await Model.SearchListSource.LoadNextPage();
                else
                    await Model.ListSource.LoadNextPage();
            });
            recyclerView.AddOnScrollListener(endlessRecyclerOnScrollListener);

            // Both refresh layouts route to the same callback, so pulling on the empty state
            // refreshes just like pulling on the list.
            binder.BindAction(
                action => swipeRefreshLayout.Refresh += delegate { action(); },
                OnPullToRefreshCallback);

            binder.BindAction(
                action => noMoneyBlockSwipeRefreshLayout.Refresh += delegate { action(); },
                OnPullToRefreshCallback);
            
            // Search is offered only once data has loaded, the list is not empty, the subclass
            // allows it and no filter is active.
            binder.Bind(() => searchViewVisibility, () => Model.Inited && haveAnyItems && ShowSearchMenu && !Model.FilterTurnedOn);
            
            // ShowFilteredViewBlock picks the caption block or the chip row. With a filter on,
            // exactly one of the two shows.
            binder.Bind(() => filteredViewBlock.Visibility, () => (Model.FilterTurnedOn && ShowFilteredViewBlock).ToVisible() );

            binder.Bind(() => filtersChipsBlock.Visibility, () =>
                (Model.FilterTurnedOn && !ShowFilteredViewBlock).ToVisible());

            binder.BindAction<string>(
                action => onTextChangedAction += action,
                text => Model.SearchTextChanged(text));

            binder.BindAction(
                clearFilterView.OnClick(),
                Model.ClearFilter);

            binder.BindAction(
                filtersBlock.OnClick(),
                Model.GoToFilterScreen);

            // FilterCaption flows into the formattedFilterText setter, which calls SetFilterText.
            binder.Bind(() => formattedFilterText, () => Model.FilterCaption);
            
            // The custom action bar view replaces the standard title only when the organization
            // name is shown. Otherwise the standard title is restored and the name view is hidden.
            if (Model.ShowOrganizationName)
            {
                SupportActionBar.SetDisplayShowTitleEnabled(false);
                SupportActionBar.SetDisplayShowCustomEnabled(true);
                
                binder.Bind(() => dashboardTitleTextView.Text, () => Model.Title);
                binder.Bind(() => dashboardOrganizationNameTextView.Text, () => Model.OrganizationName);
                dashboardOrganizationNameTextView.Visibility = ViewStates.Visible;
            }
            else
            {
                SupportActionBar.SetDisplayShowTitleEnabled(true);
                SupportActionBar.SetDisplayShowCustomEnabled(false);
                dashboardOrganizationNameTextView.Visibility = ViewStates.Gone;
            }
            
            binder.Bind(() => whatsNewBannerBlock.Visibility, () => Model.ShowWhatsNewBanner.ToVisible());
            binder.Bind(() => whatsNewBannerTextSpecialTextView.Text, () => Model.WhatsNewBannerText);
            // Goes through the property setter, which loads the image from app assets.
            binder.Bind(() => WhatsNewBannerImageSource, () => Model.WhatsNewBannerImage);
            
            binder.BindAction(
                whatsNewBannerBlock.OnClick(),
                Model.GoToWhatsNewItem);
            
            binder.BindAction(
                whatsNewBannerCloseImageView.OnClick(),
                Model.DismissWhatsNewItemBanner);

            // The subclass hook runs after the base bindings, so subclasses can add to them or
            // adjust them.
            OnBind(binder);
            
            // The screen first enters the list state. Only if the model is already initialized is
            // the state recomputed from the actual items.
            InitBlockVisibleState(true);

            if (!Model.Inited)
                return;

            InitBlockVisibleState(haveAnyItems);
        }
        
        /// <summary>
        /// Treats the value as an asset path and builds a drawable from it. An empty value stores
        /// the value but keeps the previous image.
        /// </summary>
        public string WhatsNewBannerImageSource
        {
            set
            {
                whatsNewBannerImageSource = value;

                if (whatsNewBannerImageSource.IsFilled())
                {
                    Drawable d = Drawable.CreateFromStream(Assets.Open(value), null);
                    whatsNewBannerImageView.SetImageDrawable(d);
                }
            }
            get => whatsNewBannerImageSource;
        }

        /// <summary>
        /// async void, so failures from the reload are routed to exceptionsHandler. The banner
        /// refresh and FAB setup run only after the reload finishes or fails.
        /// </summary>
        protected override async void OnResume()
        {
            base.OnResume();
            try
            {
                await ReloadDataIfNeed();
            }
            catch (Exception ex)
            {
                exceptionsHandler.Handle(ex);
            }

            Model.UpdateWhatsNewBannerBlock();

            if (IsShowFAB)
            {
                SetArrowToFab();
            }
            
        }

        /// <summary>
        /// Skipped during multiselect or while another refresh holds the shared flag. The first
        /// phase applies edits made elsewhere when the marker says so, then scatters the bindings.
        /// The second phase runs a full refresh when synchronization is due, but not while
        /// searching. The finally block releases the flag on every path past the guards, including
        /// exceptions.
        /// </summary>
        private async Task ReloadDataIfNeed()
        {
            if (InMultiselectMode)
                return;

            if (pullToRefreshDataLoadingInProgress.IsInProgress())
                return;

            try
            {
                if (uiUpdatedMarker.IsNeedToUpdate(updateMarkerId))
                {
                    pullToRefreshDataLoadingInProgress.Start();
                    await Model.UpdateListIfEdited();
                    uiUpdatedMarker.SetNotNeedToUpdate(updateMarkerId);
                    viewContext?.Binder?.Scatter();
                }

                if (!InSearchMode && synchronizationTimestamp.NeedToSynchronize())
                {
                    pullToRefreshDataLoadingInProgress.Start();
                    // Both refresh spinners are shown so an automatic sync looks the same as a
                    // manual pull.
                    swipeRefreshLayout.Refreshing = true;
                    noMoneyBlockSwipeRefreshLayout.Refreshing = true;
                    await OnPullToRefresh();
                }
            }
            finally
            {
                pullToRefreshDataLoadingInProgress.Stop();
            }
        }

        protected abstract Task OnPullToRefresh();

        /// <summary>
        /// Runs the refresh on the UI thread and lets the binder await it through a
        /// TaskCompletionSource. Refresh errors are passed to exceptionsHandler, so the returned
        /// task always completes with NoActionResult. The in-progress flag is held for the whole
        /// refresh.
        /// </summary>
        private async Task<IActionResult> OnPullToRefreshCallback()
        {
            var function = new TaskCompletionSource<IActionResult>();
            uiThread.Invoke(async () =>
            {
                pullToRefreshDataLoadingInProgress.Start();
                try
                {
                    await OnPullToRefresh();
                }
                catch (Exception e)
                {
                    exceptionsHandler.Handle(e);
                }

                pullToRefreshDataLoadingInProgress.Stop();
                function.TrySetResult(new NoActionResult());
            });
            return await function.Task;
        }

        protected abstract void OnBind(ModelBinder binder);

        /// <summary>
        /// getter and setter give access to a chip field the subclass owns. If showIt is true and
        /// there is no chip, one is created, wired and stored. If the text differs, the chip is
        /// removed, its text updated and re-added. If showIt is false and a chip exists, it is
        /// removed and the field cleared. Equal text with showIt true leaves everything unchanged.
        /// </summary>
        protected void InitChip(bool showIt, Action<Chip> setter, Func<Chip> getter, Func<Task> removeTask, string value)
        {
            if (showIt)
            {
                if (getter() == null)
                {
                    var chip = CreateChipFilter(value);
                    // Awaits the model-side removal first, then removes whichever chip the field
                    // holds at that moment and clears the field.
                    chip.SetOnCloseIconClickListener(new OnClickListener(async position =>
                    {
                        await removeTask();
                        RemoveChipFilter(getter());
                        setter(null);
                    }));
                    AddChipFilter(chip);
                    setter(chip);
                }
                else if (getter().Text != value)
                {
                    RemoveChipFilter(getter());
                    getter().Text = value;
                    AddChipFilter(getter());
                }
            }
            else
            {
                if (getter() != null)
                {
                    RemoveChipFilter(getter());
                    setter(null);
                }
            }
        }

        private void AddChipFilter(Chip chip)
        {
            filtersChipsBlock.AddChip(chip);
        }

        /// <summary>
        /// Scatters the bindings after removal so visibility and captions reflect the changed
        /// filters at once.
        /// </summary>
        private void RemoveChipFilter(Chip chip)
        {
            filtersChipsBlock.RemoveChip(chip);
            viewContext.Binder.Scatter();
        }

        private Chip CreateChipFilter(string text)
        {
            // Styled through a ContextThemeWrapper. Clickable is false, so only the close icon
            // reacts to taps.
            var chip = new Chip(new ContextThemeWrapper(this, Resource.Style.CustomChipFilter))
            {
                Text = text,
                ChipBackgroundColor = ContextCompat.GetColorStateList(this, Resource.Color.colorWhite),
                Clickable = false,
                CloseIconVisible = true,
                CloseIconTint = ContextCompat.GetColorStateList(this, Resource.Color.secondary)
            };

            return chip;
        }

        /// <summary>
        /// Enables or disables the whole chip row, for example while the filter state is changing.
        /// </summary>
        protected void ChangeStateFilterBlock(bool isActive)
        {
            filtersChipsBlock.SetEnabled(isActive);
        }
    }
}
