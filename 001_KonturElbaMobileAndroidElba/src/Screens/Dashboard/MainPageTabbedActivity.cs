/*
 * Hosts the main screen's tabs (dashboard, documents list, money lines and more pages) behind a
 * bottom navigation bar. All four fragments are created and added once at start-up, and each is
 * registered in fragmentsData under its bottom-menu id together with its container view. Switching
 * tabs only changes which container is visible and which fragment is marked current. The toolbar's
 * search, filter and multiselect items mirror flags of the current fragment, refreshed whenever
 * that fragment reports a change. Other screens request a tab through the static NextTabModelType,
 * which is applied once on resume or back press and then cleared.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.Design.Internal;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Kontur.Elba.Mobile.AndroidElba.BackgroundDataLoader;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.PushNotifications;
using Kontur.Elba.Mobile.AndroidElba.Screens.Chat;
using Kontur.Elba.Mobile.AndroidElba.Screens.Documents;
using Kontur.Elba.Mobile.AndroidElba.Screens.KdrLines;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.Business.MainScreen;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Shared;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using SimpleContainer.Infection;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Dashboard
{
    [Activity(Theme = "@style/DismissAnimateElbaTheme", WindowSoftInputMode = SoftInput.AdjustResize,
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MainPageTabbedActivity : BaseElbaActivity<MainPageTabbedModel>, SearchView.IOnQueryTextListener, MenuItemCompat.IOnActionExpandListener
    {
        /// <summary>
        /// Alpha 255 is fully opaque; 130 is roughly half, used to show an icon as greyed.
        /// </summary>
        private const int ALPHA_OF_ENABLED_VIEW = 255;

        private const int ALPHA_OF_DISABLED_VIEW = 130;

        /// <summary>
        /// These resource ids are both the bottom-menu item ids and the keys of fragmentsData.
        /// </summary>
        private const int dashboardViewId = Resource.Id.rlDashboardFragment;
        private const int documentsViewId = Resource.Id.rlListDocumentsFragment;
        private const int moneyViewId = Resource.Id.rlMoneyFragment;
        private const int morePagesViewId = Resource.Id.rlMorePagesFragment;

        [Inject] private readonly ActivityControllerFactory activityControllerFactory;
        [Inject] private readonly AndroidPushActivator androidPushActivator;
        [Inject] private readonly IUiThread uiThread;
        [Inject] private readonly DocumentUpdatedMarker documentUpdatedMarker;
        [Inject] private readonly IDialogs dialogs;
        /// <summary>
        /// Used to post tab clicks from model events and pending tab requests back onto the UI
        /// thread.
        /// </summary>
        [Inject] private UiThreadInvoker uiThreadInvoker;

        private readonly Dictionary<int, FragmentData> fragmentsData = new Dictionary<int, FragmentData>();

        private IMenuItem searchMenuItem;
        private IMenuItem filterMenuItem;
        private IMenuItem multiselectMenuItem;

        private BottomNavigationView bottomNavigationView;
        private BaseElbaFragment currentFragment;
        private bool isShowArrow;
        private int currentId;
        private BottomNavigationItemView dashboardButtonView;
        private BottomNavigationItemView documentsButtonView;
        private BottomNavigationItemView moneyButtonView;
        private BottomNavigationItemView moreButtonView;
        private TextView moreTabBadge;

        private DashboardFragment dashboardFragment;
        private MorePagesFragment morePagesFragment;
        private ModernNewDocumentsListFragment documentsListFragment;
        private KdrLinesListFragment kdrLinesListFragment;

        private bool SearchViewVisibility
        {
            set { searchMenuItem?.SetVisible(value); }
        }

        private bool FilterViewVisibility
        {
            set { filterMenuItem?.SetVisible(value); }
        }

        private bool MultiselectViewVisibility
        {
            set { multiselectMenuItem?.SetVisible(value); }
        }

        private bool MultiselectViewEnabled
        {
            // Unlike the other menu setters, this one is posted to the UI thread, so it applies
            // after the current UI work finishes.
            set { RunOnUiThread(() => multiselectMenuItem?.SetEnabled(value)); }
        }

        private bool MultiselectViewGrayed
        {
            set
            {
                if (multiselectMenuItem != null)
                {
                    multiselectMenuItem.Icon.Alpha = value ? ALPHA_OF_DISABLED_VIEW : ALPHA_OF_ENABLED_VIEW;
                }
            }
        }

        private bool InSearchMode { get; set; }

        private int ContentInsetRightOld { get; set; }

        private int ContentInsetLeftOld { get; set; }

        protected override bool IsHeaderScrolling => true;

        protected override int SheetBottomOffset => 56;

        /// <summary>
        /// If the current fragment doesn't consume back, the activity finishes when on the
        /// dashboard, and in every unhandled case a switch to the dashboard tab is requested and
        /// applied through ChangeTabIfNeed.
        /// </summary>
        public override async void OnBackPressed()
        {
            if (currentFragment.OnBackPressed())
            {
                return;
            }

            if (currentFragment == dashboardFragment)
            {
                Finish();
                
            }

            NextTabModelType = typeof(DashboardViewModel);
            await ChangeTabIfNeed();
        }

        public override void ClickOnFABBackground()
        {
            currentFragment.ClickOnFABBackground();
        }

        public override void Bind(ModelBinder binder)
        {
            // Reads the dashboard entry of fragmentsData, so the fragments must already have been
            // registered through SetFragment.
            var model = (DashboardViewModel) fragmentsData[dashboardViewId].Fragment.GetModel();
            model.GoToMoneyTab += () => uiThreadInvoker.Invoke(() =>
            {
                if (Model.ShowMoneyTab())
                {
                    // Makes the next tab switch show the back arrow once; InvalidateArrow consumes
                    // and resets the flag.
                    isShowArrow = true;
                    // Clicking the tab view goes through the same selection path as a user tap.
                    moneyButtonView.PerformClick();
                }
            });
            model.GoToDocumentsTab += _ => uiThreadInvoker.Invoke(() => documentsButtonView.PerformClick());

            foreach (var fragment in new BaseElbaFragment[]
                {dashboardFragment, morePagesFragment, documentsListFragment, kdrLinesListFragment})
            {
                fragment.AfterScatter += () =>
                {
                    // Every fragment stays attached while hidden, so events from background tabs
                    // are ignored and don't touch the shared toolbar.
                    if (fragment != currentFragment)
                    {
                        return;
                    }

                    SetVisibilityMenuItems();

                    if (searchMenuItem != null)
                    {
                        // In filter mode the search item is greyed out and disabled.
                        searchMenuItem.Icon.Alpha = fragment.InFilterMode
                            ? ALPHA_OF_DISABLED_VIEW
                            : ALPHA_OF_ENABLED_VIEW;
                        searchMenuItem.SetEnabled(!fragment.InFilterMode);
                    }

                    // Multiselect hides the bottom bar and FAB. The bar is restored only outside
                    // search mode, because search expansion also hides it.
                    if (fragment.InMultiselectMode)
                    {
                        bottomNavigationView.Visibility = ViewStates.Gone;
                        HideFAB();
                    }
                    else if (!InSearchMode)
                    {
                        bottomNavigationView.Visibility = ViewStates.Visible;
                    }

                    if (FloatActionButton != null && !InSearchMode && !fragment.InMultiselectMode && fragment.ShowFAB)
                    {
                        ShowFAB();
                    }
                };
                fragment.OnTitleChanged += title =>
                {
                    if (fragment != currentFragment)
                    {
                        return;
                    }

                    Title = title;
                };
            }

            Model.OnCounterChangedEvent += count => RunOnUiThread(() => SetBadgeValue(moreTabBadge, count));

            // Without the money tab, its menu item is removed and the other item views are looked
            // up again, and the badge is placed for a three-tab bar.
            if (!Model.ShowMoneyTab())
            {
                bottomNavigationView.Menu.RemoveItem(Resource.Id.rlMoneyFragment);
                documentsButtonView =
                    bottomNavigationView.FindViewById<BottomNavigationItemView>(documentsViewId);
                dashboardButtonView =
                    bottomNavigationView.FindViewById<BottomNavigationItemView>(dashboardViewId);
                moreButtonView = bottomNavigationView.FindViewById<BottomNavigationItemView>(morePagesViewId);

                moreTabBadge = CreateBadgeView(moreButtonView, 3);
                return;
            }

            // The number passed in is the tab count, which CreateBadgeView uses to work out one
            // tab's width.
            moreTabBadge = CreateBadgeView(moreButtonView, 4);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.filterItem)
            {
                (currentFragment as IBaseElbaFragment)?.OnFilterClick();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public override bool OnCreateOptionsMenu(Android.Views.IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.search_filter_bar, menu);
            searchMenuItem = menu.FindItem(Resource.Id.search);
            ((Android.Support.V7.Widget.SearchView) searchMenuItem.ActionView).SetOnQueryTextListener(this);
            MenuItemCompat.SetOnActionExpandListener(searchMenuItem, this);
            filterMenuItem = menu.FindItem(Resource.Id.filterItem);
            MenuItemCompat.SetOnActionExpandListener(filterMenuItem, this);

            multiselectMenuItem = menu.FindItem(Resource.Id.btnMultiselect);

            // The visibility flags come from the fragment's model, so they are applied here only
            // once it is initialised; otherwise AfterScatter applies them later.
            if (currentFragment.ModelInited)
            {
                SetVisibilityMenuItems();
            }

            return true;
        }

        public override bool OnMenuItemActionCollapse(IMenuItem item)
        {
            // This listener is also set on the filter item; only the search item changes any
            // state.
            if (item.ItemId != Resource.Id.search)
            {
                return true;
            }

            if (filterMenuItem != null)
            {
                filterMenuItem.Icon.Alpha = ALPHA_OF_ENABLED_VIEW;
                filterMenuItem.SetEnabled(true);
            }

            // The filter item stays hidden on the dashboard even if the fragment asks to show it.
            FilterViewVisibility = currentFragment != dashboardFragment && currentFragment.ShowFilterViewInHeader;
            bottomNavigationView.Visibility = ViewStates.Visible;
            (currentFragment as IBaseElbaFragment)?.OnSearchEnd();
            if (currentFragment.ShowFAB)
            {
                ShowFAB();
            }

            InSearchMode = false;

            return true;
        }

        /// <summary>
        /// Entering search greys out and disables the filter, hides the bottom bar and FAB, and
        /// tells the fragment, so that nothing else competes with the search field.
        /// </summary>
        public override bool OnMenuItemActionExpand(IMenuItem item)
        {
            if (item.ItemId != Resource.Id.search)
            {
                return true;
            }

            if (filterMenuItem != null)
            {
                filterMenuItem.Icon.Alpha = ALPHA_OF_DISABLED_VIEW;
                filterMenuItem.SetEnabled(false);
            }

            bottomNavigationView.Visibility = ViewStates.Gone;
            (currentFragment as IBaseElbaFragment)?.OnSearchBegin();
            HideFAB();

            InSearchMode = true;

            return true;
        }

        public override bool OnQueryTextSubmit(string query)
        {
            // Returning false lets SearchView perform its default submit action; the query is
            // delivered as it is typed through OnQueryTextChange.
            return false;
        }

        public override bool OnQueryTextChange(string newText)
        {
            (currentFragment as IBaseElbaFragment)?.OnTextChangedAction(newText);
            return false;
        }

        /// <summary>
        /// Static, so any screen can set it before this activity resumes. ChangeTabIfNeed maps it
        /// to a tab and resets it to null.
        /// </summary>
        public static Type NextTabModelType { get; set; }

        protected override int GetLayoutId()
        {
            return Resource.Layout.main_tabbed_master;
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            androidPushActivator.OnErrorDialogCallbackIfNeeed(requestCode, resultCode);
        }

        protected override void OnActivityCreate()
        {
            InitBottomNavigationView();

            // Each fragment gets its own context built for its view model type.
            var dashboardContext =
                activityControllerFactory.GetContextForFragment(typeof(DashboardViewModel), null);
            dashboardFragment = new DashboardFragment(dashboardContext, this);

            var kdrLinesViewContext =
                activityControllerFactory.GetContextForFragment(typeof(KdrLineListViewModel), null);
            kdrLinesListFragment = new KdrLinesListFragment(kdrLinesViewContext, this);

            var moderNewDocumentsListViewContext =
                activityControllerFactory.GetContextForFragment(typeof(ModerNewDocumentsListsViewModel),
                    null);
            documentsListFragment = new ModernNewDocumentsListFragment(moderNewDocumentsListViewContext,
                this,
                activityControllerFactory,
                documentUpdatedMarker);

            var morePagesContext =
                activityControllerFactory.GetContextForFragment(typeof(MorePagesViewModel), null);
            morePagesFragment = new MorePagesFragment(morePagesContext, this);
            
            SetFragment(dashboardFragment, Resource.Id.dashboardContainer, dashboardViewId);
            SetFragment(documentsListFragment, Resource.Id.documentsContainer, documentsViewId);
            SetFragment(kdrLinesListFragment, Resource.Id.moneyContainer, moneyViewId);
            SetFragment(morePagesFragment, Resource.Id.moreContainer, morePagesViewId);

            
            // The dashboard is marked current before any tab has been activated, but currentId
            // stays 0 until SetActiveFragmentAsync runs.
            currentFragment = dashboardFragment;

            SupportActionBar.SetCustomView(Resource.Layout.title_with_status);

            // The toolbar's original insets are saved here.
            ContentInsetLeftOld = Toolbar.ContentInsetLeft;
            ContentInsetRightOld = Toolbar.ContentInsetRight;
            BackgroundDownloadingService.StartService(this, ElbaApplication.Container);
        }

        protected override void ClickOnFAB()
        {
            currentFragment.ClickOnFAB();
        }

        protected override async void OnResume()
        {
            base.OnResume();

            SetBadgeValue(moreTabBadge, Model.GetCount());
            // A pending tab request is applied before the current tab is resumed and reselected.
            await ChangeTabIfNeed();
            
            // A currentId of 0 means no tab has been activated yet, because the menu ids are
            // non-zero resource ids.
            if (currentId != 0)
            {
                fragmentsData[currentId].Fragment.OnResume();
            }
            
            androidPushActivator.UpdateSettingsIfNeed(this);
            // Reselects the current tab, or the dashboard on first resume, so container
            // visibility, menu items and the app bar are brought up to date.
            await SetActiveFragmentAsync(currentId != 0 ? currentId : dashboardViewId);

            // A pending error message is shown once and then cleared, so it doesn't reappear on
            // the next resume.
            if (Model?.ExceptionText != null)
            {
                dialogs.NewAlert()
                    .SetMessage(Model.ExceptionText)
                    .Show();
                Model.ExceptionText = null;
            }
        }

        private void InitBottomNavigationView()
        {
            // The bar is inflated and attached directly into the coordinator layout.
            var view = LayoutInflater.From(this).Inflate(Resource.Layout.bottom_navigation, CoordinatorLayoutWrapper, true);
            bottomNavigationView = view.FindViewById<BottomNavigationView>(Resource.Id.bottom_navigation);

            bottomNavigationView.NavigationItemSelected += async (sender, args) =>
            {
                await BottomNavigationViewOnNavigationItemSelected(args.Item.ItemId);
            };

            UIHelpersAndroid.TurnOffShifting(bottomNavigationView);
            moneyButtonView = bottomNavigationView.FindViewById<BottomNavigationItemView>(moneyViewId);
            documentsButtonView =
                bottomNavigationView.FindViewById<BottomNavigationItemView>(documentsViewId);
            dashboardButtonView =
                bottomNavigationView.FindViewById<BottomNavigationItemView>(dashboardViewId);
            moreButtonView =
                bottomNavigationView.FindViewById<BottomNavigationItemView>(morePagesViewId);
        }

        /// <summary>
        /// Adds a badge layout to the tab and returns its text view, hidden until SetBadgeValue
        /// gives it a positive count. The left padding puts the badge half a tab width plus a
        /// quarter of the icon width from the tab's left edge. For example, on a 1080 px screen
        /// with 4 tabs and a 96 px icon with a 32 px top margin, the step is 270 and the padding is
        /// 159 px left and 8 px top.
        /// </summary>
        private TextView CreateBadgeView(BottomNavigationItemView tab, int wholeSize)
        {
            var badgeView = LayoutInflater.From(this)
                .Inflate(Resource.Layout.bottom_navigation_badge, tab, false);
            var defaultBadgeTextView = badgeView.FindViewById<TextView>(Resource.Id.badgeTextView)
                .MutateIfCan(b => b.Visibility = ViewStates.Gone);

            var point = new Point();
            WindowManager.DefaultDisplay.GetSize(point);

            double step = (double) point.X / wholeSize;

            tab.AddView(badgeView);

            var iconLayoutParams = tab.FindViewById(Resource.Id.icon).LayoutParameters as FrameLayout.LayoutParams;
            // A missing or non-FrameLayout layout gives 0, so only the half-tab offset is used.
            double iconSize = iconLayoutParams?.Width ?? 0;
            double marginTop = iconLayoutParams?.TopMargin ?? 0;

            badgeView.SetPadding(
                (int) (step / 2.0 + iconSize / 4.0),
                (int) (marginTop / 4.0),
                badgeView.PaddingRight,
                badgeView.PaddingBottom);

            return defaultBadgeTextView;
        }

        /// <summary>
        /// The bar's Enabled flag works as a busy marker: a new selection polls every 100 ms until
        /// the previous switch has finished, then claims the bar, and the finally block releases it
        /// even if the switch throws.
        /// </summary>
        private async Task BottomNavigationViewOnNavigationItemSelected(int itemId)
        {
            try
            {
                if (bottomNavigationView != null)
                {
                    while (!bottomNavigationView.Enabled)
                    {
                        await Task.Delay(TimeSpan.FromMilliseconds(100));
                    }

                    bottomNavigationView.Enabled = false;
                }

                // Collapsing the search view first runs OnMenuItemActionCollapse, so search mode
                // ends before the tab changes.
                searchMenuItem?.CollapseActionView();

                await SetActiveFragmentIfNeedAsync(itemId);
            }
            finally
            {
                if (bottomNavigationView != null)
                {
                    bottomNavigationView.Enabled = true;
                }
            }
        }

        private async Task SetActiveFragmentIfNeedAsync(int id)
        {
            // Selecting the tab that is already current does nothing, so a repeated tap doesn't
            // re-run selection.
            if (currentId == id)
            {
                return;
            }

            await SetActiveFragmentAsync(id);
        }

        /// <summary>
        /// currentId and currentFragment are updated at once, and the view changes are queued on
        /// the UI thread. The returned task completes when the new fragment's OnSelected has
        /// finished, not when the whole UI block is done.
        /// </summary>
        private async Task SetActiveFragmentAsync(int id)
        {
            InvalidateArrow();
            var taskCompletionSource = new TaskCompletionSource<bool>();

            currentId = id;
            var fragmentData = fragmentsData[id];
            currentFragment = fragmentData.Fragment;
            uiThread.Invoke(async () =>
            {
                foreach (var item in fragmentsData)
                {
                    var shouldShow = id == item.Key;
                    // Every container except the chosen one is hidden, and every hidden fragment
                    // is told it was deselected, including ones that were already hidden.
                    item.Value.View.Visibility = shouldShow.ToVisible();
                    if (!shouldShow)
                    {
                        item.Value.Fragment.OnDeselected();
                    }

                    item.Value.Fragment.IsCurrent = shouldShow;
                    SetVisibilityMenuItems();
                }

                await currentFragment.OnSelected();
                // The app bar is expanded with animation except on the dashboard and more pages
                // tabs, where it snaps open.
                AppBarLayout.SetExpanded(true,
                    currentFragment != dashboardFragment && !(currentFragment == morePagesFragment));
                taskCompletionSource.TrySetResult(true);

                var model = currentFragment.GetModel();
                appBarDemoRegisterBlock.SetVisibility(demoRegistrationBlockHelper.GetBlockVisibility(model.DemoRegistrationBlockMode).ToVisible());
                appBarDemoRegisterSpecialTextView.SetHtmlWithLinks(demoRegistrationBlockHelper.GetBlockText(model.DemoRegistrationBlockMode));
            });
            await taskCompletionSource.Task;
        }

        private void InvalidateArrow()
        {
            // The flag is read before it is reset, because the queued UI action runs later and
            // must see the value from before this switch.
            var previous = isShowArrow;
            uiThread.Invoke(() => ShowBackArrow(previous));
            isShowArrow = false;
        }

        /// <summary>
        /// Each fragment is added in its own transaction and kept on the back stack, and its
        /// container and fragment are registered under the menu id; registering the same menu id
        /// twice throws.
        /// </summary>
        private void SetFragment(BaseElbaFragment fragment, int viewId, int menuId)
        {
            var transaction = SupportFragmentManager.BeginTransaction();
            transaction.Add(viewId, fragment);
            transaction.AddToBackStack(null);
            transaction.Commit();

            fragmentsData.Add(menuId, new FragmentData {View = FindViewById(viewId), Fragment = fragment});
        }

        private void SetBadgeValue(TextView badge, int value)
        {
            // Counts of zero or less hide the badge; above 99 the text is capped, so 150 shows
            // "99+" and 7 shows "7".
            badge.Visibility = (value > 0).ToVisible();
            badge.Text = value > 99 ? "99+" : value.ToString();
        }

        private void SetVisibilityMenuItems()
        {
            SearchViewVisibility = currentFragment.ShowSearchViewInHeader;
            FilterViewVisibility = currentFragment.ShowFilterViewInHeader;
            MultiselectViewVisibility = currentFragment.ShowMultiselectViewInHeader;
            MultiselectViewEnabled = currentFragment.EnableMultiselectViewInHeader;
            MultiselectViewGrayed = currentFragment.MultiselectViewInHeaderGrayed;
        }

        /// <summary>
        /// At most one branch matches the requested type. The tab is activated directly, then its
        /// view is clicked so the bar's highlighted item matches. A request for the money tab is
        /// dropped when that tab is hidden.
        /// </summary>
        private async Task ChangeTabIfNeed()
        {
            if (NextTabModelType == typeof(DashboardViewModel))
            {
                await SetActiveFragmentIfNeedAsync(dashboardViewId);
                uiThreadInvoker?.Invoke(() => dashboardButtonView?.PerformClick());
            }

            if (NextTabModelType == typeof(DocumentsListViewModel) ||
                NextTabModelType == typeof(ModerNewDocumentsListsViewModel))
            {
                await SetActiveFragmentIfNeedAsync(documentsViewId);
                uiThreadInvoker?.Invoke(() => documentsButtonView?.PerformClick());
            }

            if (NextTabModelType == typeof(KdrLineListViewModel))
            {
                if (Model.ShowMoneyTab())
                {
                    await SetActiveFragmentIfNeedAsync(moneyViewId);
                    uiThreadInvoker?.Invoke(() => moneyButtonView?.PerformClick());
                }
            }

            if (NextTabModelType == typeof(MorePagesViewModel))
            {
                await SetActiveFragmentIfNeedAsync(morePagesViewId);
                uiThreadInvoker?.Invoke(() => moreButtonView?.PerformClick());
            }

            // Cleared in every case, so a request is applied only once even if its type matched no
            // tab.
            NextTabModelType = null;
        }

        /// <summary>
        /// Pairs a tab's container view, whose visibility is toggled on switching, with the
        /// fragment inside it.
        /// </summary>
        private class FragmentData
        {
            public View View { get; set; }
            public BaseElbaFragment Fragment { get; set; }
        }
    }
}
