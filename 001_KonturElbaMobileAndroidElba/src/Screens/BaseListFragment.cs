/*
 * Abstract base for list screens: it finds the shared list layout's views, adds a filter strip and
 * a banner to the host activity's app bar, and ties their visibility, text and actions to the list
 * view model through ModelBinder. The sealed Bind wires the common bindings, then calls the
 * subclass's OnBind, then sets the initial block visibility. Bind uses views found in
 * OnFragmentCreate, so OnFragmentCreate must run first. OnSelected calls ReloadDataIfNeed, which
 * checks a pull-to-refresh in-progress flag, an update marker registered at creation and a
 * synchronization timestamp. InSearchMode decides whether paging and emptiness checks use
 * ListSource or SearchListSource.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Android.Support.V4.Content;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Text.Method;
using Android.Content;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure;
using Android.Views.Animations;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.List;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Infrastructure;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Mobile.Core.ModelBinding.View;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using SimpleContainer.Infection;
using Android.Support.V7.App;
using Android.Support.Design.Widget;
using Android.Support.Design.Chip;

namespace Kontur.Elba.Mobile.AndroidElba.Screens
{
    [InnerListStyle]
    public abstract class BaseListFragment<TModel, TViewModel> : BaseElbaFragment<TModel>, IBaseListFragment, IBaseElbaFragment
        where TModel : MainListElbaViewModel<TViewModel>
    {
        /// <summary>
        /// Started and stopped around each refresh here; ReloadDataIfNeed polls it to wait until a
        /// running refresh ends.
        /// </summary>
        [Inject] readonly PullToRefreshDataLoadingInProgress pullToRefreshDataLoadingInProgress;
        [Inject] readonly SynchronizationTimestamp synchronizationTimestamp;
        /// <summary>
        /// Checked by the id registered in OnFragmentCreate, so this screen's "needs update" state
        /// is read and cleared through updateMarkerId.
        /// </summary>
        [Inject] protected readonly UIUpdatedMarker uiUpdatedMarker;
        [Inject] readonly IUiThread uiThread;
        [Inject] readonly ILog log;
        protected ProgressBar progressBar;
        protected SpecialTextView noItemsTextView;
        protected RecyclerView recyclerView;
        protected SwipeRefreshLayout noMoneyBlockSwipeRefreshLayout;
        protected SwipeRefreshLayout swipeRefreshLayout;
        protected View filtersBlock;
        HorizontalChipsBlock filtersChipsBlock;
        View bannerBlock;
        protected SpecialTextView bannerText;
        public ArrowToFab ArrowToFab { get; private set; }

        /// <summary>
        /// Null-safe in both directions: it reads false and ignores writes until CreateBanner has
        /// run.
        /// </summary>
        protected bool bannerBlockVisibility
        {
            get => bannerBlock?.Visibility == ViewStates.Visible;
            set
            {
                if (bannerBlock != null) bannerBlock.Visibility = value.ToVisible();
            }
        }

        protected string bannerBlockText
        {
            get => bannerText?.Html;
            set
            {
                if (bannerText != null) bannerText.Html = value;
            }
        }

        /// <summary>
        /// Chooses which list source IsAnyItems and endless paging use; OnDeselected and
        /// OnSearchEnd reset it to false.
        /// </summary>
        public bool InSearchMode { get; set; }
        protected event Action OnBannerClose;
        protected Guid updateMarkerId;


        View filterNotFoundAnythingTextView;
        /// <summary>
        /// Starts as a no-op, so OnTextChangedAction and OnSearchEnd can call it before Bind adds
        /// the model's handler with +=.
        /// </summary>
        Action<string> onTextChangedAction = text => { };
        Action onFilterClick;
        protected readonly View DashboardOrganizationNameBlock;

        protected EndlessRecyclerOnScrollListener EndlessRecyclerOnScrollListener;
        protected View FloatingDateCard;
        protected SpecialTextView FloatingDateTextView;
        protected View WhatsNewBannerBlock;
        SpecialTextView whatsNewBannerTextSpecialTextView;
        ImageView whatsNewBannerImageView;
        ImageView whatsNewBannerCloseImageView;

        /// <summary>
        /// Set to true in the constructor; it is the last condition InitBlockVisibleState checks
        /// before showing the arrow.
        /// </summary>
        private bool IsShowArrowToFab { get; set; }

        protected BaseListFragment(ViewContext viewContext, AppCompatActivity supportActivity)
            : base(viewContext, supportActivity)
        {
            IsShowArrowToFab = true;

            // The null-conditional chain yields null when there is no activity, action bar or
            // custom view, rather than throwing.
            DashboardOrganizationNameBlock = supportActivity?.SupportActionBar?.CustomView?.FindViewById(Resource.Id.dashboardOrganizationNameBlock);
        }

        /// <summary>
        /// Clickable plus LinkMovementMethod make links inside the HTML respond to taps;
        /// noItemsTextView is only set in OnFragmentCreate, so call this afterwards.
        /// </summary>
        protected void SetNoItemsHtmlText(string html)
        {
            noItemsTextView.Clickable = true;
            noItemsTextView.MovementMethod = LinkMovementMethod.Instance;
            noItemsTextView.Html = html;
        }

        protected override int GetLayoutId()
        {
            return Resource.Layout.BaseListFragment;
        }

        protected override void OnFragmentCreate(View view)
        {
            // Registered before any loading so that ReloadDataIfNeed can ask whether this screen's
            // list needs updating.
            updateMarkerId = uiUpdatedMarker.Register();
            recyclerView = view.FindViewById<RecyclerView>(Resource.Id.baseListView);
            progressBar = view.FindViewById<ProgressBar>(Resource.Id.baseProgressBar);
            noMoneyBlockSwipeRefreshLayout = view.FindViewById<SwipeRefreshLayout>(Resource.Id.noMoneyBlockSwipeRefreshLayout);
            noMoneyBlockSwipeRefreshLayout.SetLoaderColors(Activity);
            swipeRefreshLayout = view.FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefreshLayout);
            swipeRefreshLayout.SetLoaderColors(Activity);
            noItemsTextView = view.FindViewById<SpecialTextView>(Resource.Id.noItemsTextView);
            filterNotFoundAnythingTextView = view.FindViewById(Resource.Id.filterNotFoundAnythingTextView);

            // Inflated with the app bar box as parent only to get layout params (attachToRoot is
            // false); only filtersBlock is added, to AppBarLayout.
            var filtersView = Activity.LayoutInflater.Inflate(Resource.Layout.filterView, LayoutBaseElbaActivity.AppBarLayoutBox, false);
            filtersBlock = filtersView.FindViewById(Resource.Id.filtersBlock);
            LayoutBaseElbaActivity.AppBarLayout.AddView(filtersBlock);

            bannerBlock = CreateBanner();
            LayoutBaseElbaActivity.AppBarLayoutBox.AddView(bannerBlock);

            filtersBlock.Visibility = ViewStates.Gone;
            // The cast relies on filtersBlock having just been added to AppBarLayout; the
            // assignment replaces any scroll flags from the layout with enter-always alone.
            var lp = (AppBarLayout.LayoutParams)filtersBlock.LayoutParameters;

            lp.ScrollFlags = AppBarLayout.LayoutParams.ScrollFlagEnterAlways;
            filtersBlock.LayoutParameters = lp;
            filtersChipsBlock = filtersBlock.FindViewById<HorizontalChipsBlock>(Resource.Id.filtersChipsBlock);

            // On every scroll event, removes focus and hides the soft keyboard, so a search field
            // loses its cursor once the list moves.
            recyclerView.AddOnScrollListener(new OnScrollListenerAction(() =>
            {
                Activity.CurrentFocus?.ClearFocus();

                UIHelpersAndroid.HideKeyboard();
            }));
            FloatingDateCard = view.FindViewById(Resource.Id.FloatingDateCard);
            FloatingDateTextView = view.FindViewById<SpecialTextView>(Resource.Id.FloatingDateTextView);

            WhatsNewBannerBlock = view.FindViewById(Resource.Id.WhatsNewBannerBlock);
            whatsNewBannerTextSpecialTextView = WhatsNewBannerBlock.FindViewById<SpecialTextView>(Resource.Id.WhatsNewBannerBlockTextSpecialTextView);
            whatsNewBannerImageView = WhatsNewBannerBlock.FindViewById<ImageView>(Resource.Id.WhatsNewBannerBlockImageView);
            whatsNewBannerCloseImageView = WhatsNewBannerBlock.FindViewById<ImageView>(Resource.Id.WhatsNewBannerImageViewClose);

            ArrowToFab = view.FindViewById<ArrowToFab>(Resource.Id.arrowToFab);
            SetArrowToFab();
        }

        /// <summary>
        /// WhatsNewBannerBlock is always appended to the caller's views; with no arguments the FAB
        /// arrow gets just that banner. OnFragmentCreate calls it with none, and subclasses may
        /// call it again with more views.
        /// </summary>
        public void SetArrowToFab(params View[] additionalViews)
        {
            additionalViews = additionalViews.Append(WhatsNewBannerBlock).ToArray();
            ArrowToFab.SetFab(WithFabActivity.FloatActionButton, additionalViews);
        }

        /// <summary>
        /// A changed organization clears the filter without reloading; the reload itself happens
        /// when OnSelected runs ReloadDataIfNeed.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();

            if (Model.IsOrganizationChanged())
            {
                Model.ClearFilterWithoutReloading();
            }
        }

        /// <summary>
        /// Builds the hidden default banner and, as a side effect, sets bannerText, so
        /// bannerBlockText only works after this has run.
        /// </summary>
        View CreateBanner()
        {
            var bannerView = Activity.LayoutInflater.Inflate(Resource.Layout.DefaultBanner, LayoutBaseElbaActivity.AppBarLayoutBox, false);
            bannerView.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            bannerView.Visibility = ViewStates.Gone;
            bannerText = bannerView.FindViewById<SpecialTextView>(Resource.Id.defaultBannerTextView);
            return bannerView;
        }

        /// <summary>
        /// The filter strip is shown only outside search mode. After the reload, Scatter pushes
        /// model values into the bound views. Any exception goes to exceptionsHandler, and the
        /// What's New banner is still updated afterwards. When the organization name is shown, the
        /// action bar switches from its title to its custom view.
        /// </summary>
        public override async Task OnSelected()
        {
            await base.OnSelected();

            if (filtersBlock != null)
                filtersBlock.Visibility = (!InSearchMode).ToVisible();

            try
            {
                await ReloadDataIfNeed();
                viewContext.Binder.Scatter();

                if (Model.ShowOrganizationName)
                {
                    supportActivity.SupportActionBar.SetDisplayShowTitleEnabled(false);
                    supportActivity.SupportActionBar.SetDisplayShowCustomEnabled(true);
                    dashboardTitleTextView.Text = Model.Title;
                }
            }
            catch (Exception e)
            {
                exceptionsHandler.Handle(e);
            }
            Model.UpdateWhatsNewBannerBlock();
        }

        /// <summary>
        /// Hides the banner and filter strip and leaves search mode, so the next OnSelected starts
        /// from the normal list.
        /// </summary>
        public override void OnDeselected()
        {
            base.OnDeselected();

            bannerBlockVisibility = false;

            if (filtersBlock != null)
            {
                filtersBlock.Visibility = ViewStates.Gone;
            }

            InSearchMode = false;
        }

        /// <summary>
        /// Example: in search mode with 5 items in ListSource and none in SearchListSource, this is
        /// false, because only the search source counts.
        /// </summary>
        protected bool IsAnyItems => (!InSearchMode && Model.ListSource.Any()) || (InSearchMode && Model.SearchListSource.Any());
        protected bool IsAnyItemsListSource => Model.ListSource.Any();

        /// <summary>
        /// Runs on the UI thread and does nothing if the fragment has no Activity. Exactly one of
        /// the two refresh layouts is visible. The arrow shows only for an empty list when no
        /// search or filter is active and IsShowArrowToFab is set.
        /// </summary>
        protected void InitBlockVisibleState(bool haveItems)
        {
            Activity?.RunOnUiThread(() =>
            {
                noMoneyBlockSwipeRefreshLayout.Visibility = (!haveItems).ToVisible();
                ArrowToFab.Visibility = (!haveItems && !InSearchMode && !Model.FilterTurnedOn && IsShowArrowToFab).ToVisible();
                swipeRefreshLayout.Visibility = haveItems.ToVisible();
                progressBar.Visibility = ViewStates.Gone;
            });
        }

        protected abstract void OnBind(ModelBinder binder);

        /// <summary>
        /// Sealed so that the shared bindings always come before the subclass's OnBind. ReloadView
        /// lets the model re-scatter values onto the UI thread by itself.
        /// </summary>
        public sealed override void Bind(ModelBinder binder)
        {
            Model.ReloadView = binder.ScatterOnUiThread;
            base.Bind(binder);
            binder.Bind(() => InFilterMode, () => Model.FilterTurnedOn);

            if (Model.ShowOrganizationName)
                binder.Bind(() => dashboardOrganizationNameTextView.Text, () => Model.OrganizationName);

            // Example: with a filter on, not searching and ListSource empty, this text is visible
            // while noItemsTextView (next binding) is hidden because FilterTurnedOn is true.
            binder.Bind(() => filterNotFoundAnythingTextView.Visibility, () => (InFilterMode && !IsAnyItems || InSearchMode && !IsAnyItems).ToVisible());
            binder.Bind(() => progressBar.Visibility, () => (!Model.Inited).ToVisible());
            binder.Bind(() => noItemsTextView.Visibility,
                () => ((Model.FilterTurnedOn == false) && !InSearchMode).ToVisible());

            var layoutManager = new PreloadLinearLayoutManager(Activity, log);
            recyclerView.SetLayoutManager(layoutManager);

            // When scrolling nears the end, loads the next page of whichever source search mode
            // selects.
            EndlessRecyclerOnScrollListener = new EndlessRecyclerOnScrollListener(layoutManager, async () =>
            {
                if (InSearchMode)
                    await Model.SearchListSource.LoadNextPage();
                else
                    await Model.ListSource.LoadNextPage();
            });

            recyclerView.AddOnScrollListener(EndlessRecyclerOnScrollListener);
            // Both refresh layouts route to the same callback, so pulling on the empty-state
            // layout refreshes just like pulling on the list.
            binder.BindAction(action => swipeRefreshLayout.Refresh += (sender, args) => action(), () => OnPullToRefreshCallback());
            binder.BindAction(action => noMoneyBlockSwipeRefreshLayout.Refresh += (sender, args) => action(), () => OnPullToRefreshCallback());

            binder.Bind(() => filtersChipsBlock.Visibility, () => Model.FilterTurnedOn.ToVisible());
            // These add the model's handlers to the delegates that OnTextChangedAction and
            // OnFilterClick invoke.
            binder.BindAction<string>(action => onTextChangedAction += action, text => Model.SearchTextChanged(text));
            binder.BindAction(action => onFilterClick += action, () => Model.GoToFilterScreen());

            binder.Bind(() => WhatsNewBannerBlock.Visibility, () => Model.ShowWhatsNewBanner.ToVisible());

            binder.Bind(() => whatsNewBannerTextSpecialTextView.Text, () => Model.WhatsNewBannerText);
            binder.Bind(() => WhatsNewBannerImageSource, () => Model.WhatsNewBannerImage);
            binder.BindAction(WhatsNewBannerBlock.OnClick(), () => Model.GoToWhatsNewItem());
            binder.BindAction(whatsNewBannerCloseImageView.OnClick(), () => Model.DismissWhatsNewItemBanner());

            OnBind(binder);

            // Shows the list container first, with progress hidden. If the model is not yet inited
            // it stops there; otherwise it recomputes visibility from the real item count.
            InitBlockVisibleState(true);
            OnListBindCompleted?.Invoke();
            if (!Model.Inited) return;

            InitBlockVisibleState(IsAnyItems);
        }

        string whatsNewBannerImageSource;

        /// <summary>
        /// The value is an asset path, and the image is decoded from that asset. A null or empty
        /// value is stored but leaves the previously shown image in place. The stream is disposed
        /// when the if block ends.
        /// </summary>
        public string WhatsNewBannerImageSource
        {
            get => whatsNewBannerImageSource;
            set
            {
                whatsNewBannerImageSource = value;

                if (StringHelpers.IsFilled(value))
                {
                    using var stream = Context.Assets.Open(value);
                    Drawable whatsNewBannerBlockImageDrawable = Drawable.CreateFromStream(stream, null);
                    whatsNewBannerImageView.SetImageDrawable(whatsNewBannerBlockImageDrawable);
                }
            }
        }

        /// <summary>
        /// Keeps one chip in step with a filter value through a getter/setter pair. Shown with no
        /// chip: create, add and store it. Shown with different text: remove, retext and re-add it.
        /// Hidden: remove it and clear it. Its close icon awaits removeTask before removing and
        /// clearing the chip.
        /// </summary>
        protected void InitChip(bool showIt, Action<Chip> setter, Func<Chip> getter, Func<Task> removeTask, string value)
        {
            if (showIt)
            {
                if (getter() == null)
                {
                    var chip = CreateChipFilter(value);
                    chip.SetOnCloseIconClickListener(new OnClickListener(async _ =>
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
            else if (getter() != null)
            {
                RemoveChipFilter(getter());
                setter(null);
            }
        }

        Chip CreateChipFilter(string text)
        {
            // The ContextThemeWrapper applies FilterChipStyle. The chip body is not clickable; the
            // close icon gets its own listener in InitChip.
            Chip chip = new Chip(new ContextThemeWrapper(Context, Resource.Style.FilterChipStyle));
            chip.Text = text;
            chip.ChipBackgroundColor = ContextCompat.GetColorStateList(Activity, Resource.Color.chipBackground);
            chip.Clickable = false;
            chip.CloseIconVisible = true;
            chip.CloseIconTint = ContextCompat.GetColorStateList(Activity, Resource.Color.iconColor);

            return chip;
        }

        /// <summary>
        /// Re-scatters after removal so that bound values, such as the chips block visibility, are
        /// pushed to the views again.
        /// </summary>
        void RemoveChipFilter(Chip chip)
        {
            filtersChipsBlock.RemoveChip(chip);
            viewContext.Binder.Scatter();
        }

        void AddChipFilter(Chip chip)
        {
            filtersChipsBlock.AddChip(chip);
        }

        /// <summary>
        /// Invoked once per Bind, after the subclass's OnBind and before the visibility is settled;
        /// it may be left null.
        /// </summary>
        public Action OnListBindCompleted { private get; set; }

        /// <summary>
        /// Runs the refresh through uiThread and signals completion through the
        /// TaskCompletionSource after the flag is stopped. Exceptions are caught and handled, so
        /// the awaited result is always NoActionResult.
        /// </summary>
        async Task<IActionResult> OnPullToRefreshCallback()
        {
            var taskCompletionSource = new TaskCompletionSource<IActionResult>();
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
                taskCompletionSource.TrySetResult(new NoActionResult());
            });

            return await taskCompletionSource.Task;
        }

        /// <summary>
        /// Switches back to the normal adapter and sends "" through the bound handler to clear the
        /// model's search text. It leaves search mode before InitBlockVisibleState so IsAnyItems
        /// counts ListSource. Only NullReferenceException is caught and logged; anything else
        /// propagates.
        /// </summary>
        public void OnSearchEnd()
        {
            try
            {
                SetAdapterForFilterOrNormal(false);
                onTextChangedAction("");
                InSearchMode = false;
                InitBlockVisibleState(IsAnyItems);
            }
            catch (NullReferenceException e)
            {
                log.Error("OnSearchEnd error", e);
            }
        }

        /// <summary>
        /// Search mode is set before the adapter switch and the visibility check, so both see the
        /// search source.
        /// </summary>
        public void OnSearchBegin()
        {
            InSearchMode = true;
            SetAdapterForFilterOrNormal(true);
            InitBlockVisibleState(IsAnyItems);
        }

        protected abstract void SetAdapterForFilterOrNormal(bool forFilter);
        protected abstract Task OnPullToRefresh();

        /// <summary>
        /// Returns at once in multiselect mode. If a refresh is already running, it polls every 300
        /// ms with both spinners on, then reloads once and returns, skipping the marker and sync
        /// checks. Otherwise it applies pending edits if the marker says so, and runs a full
        /// refresh when synchronization is due and no search is active. The finally block always
        /// stops the flag and both spinners.
        /// </summary>
        public virtual async Task ReloadDataIfNeed()
        {
            if (InMultiselectMode)
            {
                return;
            }

            bool secondUpdate = false;
            while (pullToRefreshDataLoadingInProgress.IsInProgress())
            {
                secondUpdate = true;
                swipeRefreshLayout.Refreshing = true;
                noMoneyBlockSwipeRefreshLayout.Refreshing = true;
                await Task.Delay(300);
            }

            if (secondUpdate)
            {
                await Model.ReloadData(true);
                pullToRefreshDataLoadingInProgress.Stop();
                swipeRefreshLayout.Refreshing = false;
                noMoneyBlockSwipeRefreshLayout.Refreshing = false;

                return;
            }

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

                    swipeRefreshLayout.Refreshing = true;
                    noMoneyBlockSwipeRefreshLayout.Refreshing = true;
                    await OnPullToRefresh();
                }
            }
            finally
            {
                pullToRefreshDataLoadingInProgress.Stop();
                swipeRefreshLayout.Refreshing = false;
                noMoneyBlockSwipeRefreshLayout.Refreshing = false;
            }
        }

        /// <summary>
        /// Forwards search text to the handlers added in Bind; before Bind it reaches only the
        /// initial no-op.
        /// </summary>
        public void OnTextChangedAction(string text)
        {
            onTextChangedAction(text);
        }

        /// <summary>
        /// Calls the handler that Bind adds, which opens the filter screen.
        /// </summary>
        public void OnFilterClick()
        {
            onFilterClick();
        }

        /// <summary>
        /// Enables or disables the chips block, and with it the chips it contains.
        /// </summary>
        protected void ChangeStateFilterBlock(bool isActive)
        {
            filtersChipsBlock.SetEnabled(isActive);
        }
    }
}
