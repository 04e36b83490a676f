/*
 * Hosts the outgoing and incoming document lists as two pages of a ViewPager, with a TabLayout
 * placed in the activity's app bar whose tab index equals the page index (0 outgoing, 1 incoming).
 * Most header and FAB properties and actions are forwarded to whichever page the pager currently
 * shows. Tab taps move the pager through OnTabSelected, swipes re-select the tab from
 * PageSelected, and tabPosition remembers the last position so the two do not trigger each other
 * endlessly. The static DocumentsListViewModel.ForceDocumentsListTab lets other code request a
 * tab, which OnSelected applies. Child fragments report binding and scatter events back here to
 * refresh selection, tab colours and swipe state.
 */
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.ModelBinding.View;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Documents
{
    /// <summary>
    /// Фрагмент с двумя списками  - входящих и исходящих документов
    /// </summary>
    public class ModernNewDocumentsListFragment : BaseElbaFragment<ModerNewDocumentsListsViewModel>,
                                                  TabLayout.IOnTabSelectedListener, IBaseElbaFragment
    {
        private readonly ActivityControllerFactory activityControllerFactory;
        private TabLayout.Tab incomingDocumentTab;
        private TabLayout.Tab oucomingDocumentTab;
        private ElbaViewPager viewPager;
        private View tabsBlock;
        private DocumentsListViewPagerAdapter adapter;
        private TabLayout tabLayout;
        /// <summary>
        /// Last tab/page index chosen through the tabs or a forced tab. PageSelected compares
        /// against it to tell a swipe from a tab-driven move.
        /// </summary>
        private int tabPosition;
        private View toolbarDivider;

        private readonly DocumentUpdatedMarker documentUpdatedMarker;

        /// <summary>
        /// Set once per child on its first scatter, so SetArrowToFab runs only that first time.
        /// </summary>
        private bool firstInitCompleteIncomingFragment;
        private bool firstInitCompleteOutcomingFragment;
        private OutcomingDocumentsListFragment outcomingDocumentsListFragment;
        private IncomingDocumentsListFragment incomingDocumentsListViewFragment;
        /// <summary>
        /// Organization the lists were last shown for. When Model.OrganizationId differs,
        /// OnSelected switches back to the first tab.
        /// </summary>
        private Guid currentOrganizationId;

        /// <summary>
        /// Last non-empty snapshot of the tab layout's touchable views, kept so that tabs disabled
        /// during multiselect can be re-enabled.
        /// </summary>
        private List<View> touchbles;

        public ModernNewDocumentsListFragment()
        {

        }

        public ModernNewDocumentsListFragment(
            ViewContext viewContext,
            AppCompatActivity supportActivity,
            ActivityControllerFactory activityControllerFactory,
            DocumentUpdatedMarker documentUpdatedMarker)
            : base(viewContext, supportActivity)
        {
            this.activityControllerFactory = activityControllerFactory;
            this.documentUpdatedMarker = documentUpdatedMarker;
        }

        public override void ClickOnFAB()
        {
            currentFragment.ClickOnFAB();
        }
        public override bool ModelInited => currentFragment.ModelInited;
        public override bool ShowSearchViewInHeader => currentFragment.ShowSearchViewInHeader;
        public override bool ShowFilterViewInHeader => currentFragment.ShowFilterViewInHeader;
        public override bool ShowMultiselectViewInHeader => currentFragment.ShowMultiselectViewInHeader;
        public override bool EnableMultiselectViewInHeader => currentFragment.EnableMultiselectViewInHeader;
        public override bool MultiselectViewInHeaderGrayed => currentFragment.MultiselectViewInHeaderGrayed;
        /// <summary>
        /// The FAB is hidden while the current list is in multiselect, whatever that page itself
        /// reports.
        /// </summary>
        public override bool ShowFAB => currentFragment.ShowFAB && !currentBaseListFragment.InMultiselectMode;
        public override bool InFilterMode => currentFragment.InFilterMode;
        public override bool InMultiselectMode
        {
            // Multiselect state lives in the current list page, so reading it forwards there.
            get => currentBaseListFragment.InMultiselectMode;
            set { }
        }

        protected override int GetLayoutId()
        {
            return Resource.Layout.documents_list_layout;
        }

        public override void ClickOnFABBackground()
        {
            currentFragment.ClickOnFABBackground();
        }

        protected override void OnFragmentCreate(View view)
        {

            // The tabs go into the activity's app bar rather than this fragment's view, and they
            // start hidden. setTabsVisibility shows them once OnSelected has run.
            tabsBlock = Activity.LayoutInflater.Inflate(Resource.Layout.documents_list_tabs_layout,
                LayoutBaseElbaActivity.AppBarLayoutBox, false);
            toolbarDivider = Activity.FindViewById(Resource.Id.toolbar_divider);

            var lp = new LinearLayout.LayoutParams(
                ViewGroup.LayoutParams.MatchParent,
                ViewGroup.LayoutParams.WrapContent);

            tabsBlock.LayoutParameters = lp;

            LayoutBaseElbaActivity.AppBarLayoutBox.AddView(tabsBlock);

            tabsBlockVisibility = false;

            // Убираем отступ между таблами и кнопкой Регистрация
            tabsBlock.FindViewById(Resource.Id.registration_button).Visibility = ViewStates.Gone;

            tabLayout = tabsBlock.FindViewById<TabLayout>(Resource.Id.tabLayout);

            oucomingDocumentTab = tabLayout.NewTab();
            oucomingDocumentTab.SetText("Исходящие");

            incomingDocumentTab = tabLayout.NewTab();
            incomingDocumentTab.SetText("Входящие");

            // Outgoing is added first, so tab 0 matches pager page 0 (outgoing) and tab 1 matches
            // page 1 (incoming).
            tabLayout.AddTab(oucomingDocumentTab);
            tabLayout.AddTab(incomingDocumentTab);

            tabLayout.Visibility = ViewStates.Visible;

            tabLayout.SetOnTabSelectedListener(this);

            initViewPager(view);
        }

        public override async Task OnSelected()
        {
            // A changed organization resets to the outgoing tab. With no forced tab pending,
            // selecting it goes through OnTabSelected, which moves the pager.
            if (Model.OrganizationId.HasValue && currentOrganizationId != Model.OrganizationId.Value)
            {
                currentOrganizationId = Model.OrganizationId.Value;
                tabLayout.GetTabAt(0).Select();
            }

            await base.OnSelected();
            // Visibility is set now and again after the child page is selected, because the page's
            // search state decides it.
            setTabsVisibility();
            try
            {
                if (DocumentsListViewModel.ForceDocumentsListTab != null)
                {
                    // Selecting a different tab calls OnTabSelected, which sees the pending
                    // request, clears it and leaves the pager alone. The pager jump is then done
                    // below without animation, and the request is cleared again in case no tab
                    // change fired.
                    switch (DocumentsListViewModel.ForceDocumentsListTab)
                    {
                        case DocumentTabType.Outcoming:
                            tabLayout.GetTabAt(0).Select();
                            tabPosition = oucomingDocumentTab.Position;
                            break;
                        case DocumentTabType.Incoming:
                            tabLayout.GetTabAt(1).Select();
                            tabPosition = incomingDocumentTab.Position;
                            break;
                    }

                    viewPager.SetCurrentItem(tabPosition, false);
                    DocumentsListViewModel.ForceDocumentsListTab = null;
                }

                // Runs after any forced switch, so the reload and selection apply to the page now
                // on screen.
                await currentBaseListFragment.ReloadDataIfNeed();
                await currentFragment.OnSelected();

                if (IsSelected)
                {
                    setTabsVisibility();
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Write-only: true shows the tabs block and hides the toolbar divider, and false does the
        /// opposite.
        /// </summary>
        bool tabsBlockVisibility
        {
            set
            {
                tabsBlock.Visibility = value.ToVisible();
                toolbarDivider.Visibility = (!value).ToVisible();
            }
        }

        void setTabsVisibility()
        {
            // Tabs show only when a current list page exists and is not searching. For example, an
            // active search gives false and hides the tabs.
            tabsBlockVisibility = !(currentBaseListFragment == null || currentBaseListFragment.InSearchMode);
        }

        /// <inheritdoc />
        public void OnSearchBegin()
        {
            tabsBlockVisibility = false;
            currentBaseListFragment.OnSearchBegin();
            // Swiping is turned off so the search stays on the page it started on. OnSearchEnd
            // turns it back on.
            viewPager.ScrollEnabled = false;
        }

        /// <inheritdoc />
        public void OnSearchEnd()
        {
            tabsBlockVisibility = true;
            currentBaseListFragment.OnSearchEnd();
            viewPager.ScrollEnabled = true;
        }

        /// <inheritdoc />
        public void OnTextChangedAction(string text)
        {
            currentBaseListFragment.OnTextChangedAction(text);
        }

        public void OnFilterClick()
        {
            currentBaseListFragment.OnFilterClick();
        }

        /// <inheritdoc />
        public override void  OnDeselected()
        {
            base.OnDeselected();

            // Search mode is cleared only on the current page. Then every page is deselected, each
            // in its own try, so a throw from one does not skip the other.
            tabsBlockVisibility = false;
            currentBaseListFragment.InSearchMode = false;

            for (int i = 0; i < adapter.Count; i++)
            {
                try
                {
                    adapter.GetBaseElbaFragment(i).OnDeselected();
                }
                catch (Exception)
                {
                    // ignored
                }
            }
        }

        void initViewPager(View view)
        {
            // Each child gets a context built for its own view model type, and only the outgoing
            // list takes the documentUpdatedMarker.
            outcomingDocumentsListFragment = new OutcomingDocumentsListFragment(activityControllerFactory.GetContextForFragment(typeof(OutcomingDocumentsListViewModel)), (AppCompatActivity) Activity, documentUpdatedMarker);
            incomingDocumentsListViewFragment = new IncomingDocumentsListFragment(activityControllerFactory.GetContextForFragment(typeof(IncomingDocumentsListViewModel)), (AppCompatActivity) Activity);

            // Whichever child finishes binding, the page currently shown is re-selected, which is
            // not necessarily the one that finished.
            outcomingDocumentsListFragment.OnListBindCompleted = async () => { await onChildFragmentBindCompleted(); };
            incomingDocumentsListViewFragment.OnListBindCompleted = async () => { await onChildFragmentBindCompleted(); };

            // Scatter events come back with the sending fragment, so ScatterFragment can do that
            // fragment's first-time arrow setup and refresh the tabs.
            outcomingDocumentsListFragment.AfterScatter += () => { ScatterFragment(outcomingDocumentsListFragment); };
            incomingDocumentsListViewFragment.AfterScatter += () => { ScatterFragment(incomingDocumentsListViewFragment); };

            viewPager = view.FindViewById<ElbaViewPager>(Resource.Id.viewPager);
            adapter = new DocumentsListViewPagerAdapter(Activity.SupportFragmentManager,
                new Android.Support.V4.App.Fragment[]
                {
                    outcomingDocumentsListFragment,
                    incomingDocumentsListViewFragment
                });

            viewPager.Adapter = adapter;
            // Selects the new page, deselects the other and re-scatters bindings. If tabPosition
            // differs, the move came from a swipe, so the matching tab is selected. That tab's
            // OnTabSelected then sets tabPosition, so tab state and pager agree again.
            viewPager.PageSelected += (sender, args) =>
            {
                if (args.Position == 0)
                {
                    adapter.GetBaseElbaFragment(0).OnSelected();
                    adapter.GetBaseElbaFragment(1).OnDeselected();
                }

                if (args.Position == 1)
                {
                    adapter.GetBaseElbaFragment(1).OnSelected();
                    adapter.GetBaseElbaFragment(0).OnDeselected();
                }

                viewContext.Binder.ScatterOnUiThread();

                //Выбирается новый TabLayout в любом случае посколько вне зависимости от того на каком фрагменте перелистывать TabLayout, они синхронизированны будут.
                if (tabPosition != args.Position)
                {
                    tabLayout.GetTabAt(args.Position).Select();
                }
            };

            // Starts on page 0, the outgoing list, matching the first tab added.
            viewPager.SetCurrentItem(0, true);
        }

        void ScatterFragment(BaseElbaFragment fragment)
        {
            // arrowView is null when the hosting activity is not a WithFabActivity.
            var arrowView = ((Activity as WithFabActivity))?.appBarDemoRegisterBlock;

            if (fragment == outcomingDocumentsListFragment && !firstInitCompleteOutcomingFragment)
            {
                firstInitCompleteOutcomingFragment = true;
                outcomingDocumentsListFragment?.SetArrowToFab(arrowView, tabLayout);
            }

            if (fragment == incomingDocumentsListViewFragment && !firstInitCompleteIncomingFragment)
            {
                firstInitCompleteIncomingFragment = true;
                incomingDocumentsListViewFragment?.SetArrowToFab(arrowView, tabLayout);
            }

            // Every scatter, first or not, refreshes tab colours and enabled state and then the
            // binder.
            ChangeActivationTabs();

            viewContext.Binder.ScatterOnUiThread();
        }

        void ChangeActivationTabs()
        {
            UIHelpersAndroid.SetTabTextColors(Context, tabLayout, InMultiselectMode);

            // Swiping is allowed only outside multiselect and search. For example, with
            // multiselect on, ScrollEnabled becomes false.
            viewPager.ScrollEnabled = !InMultiselectMode && !(currentBaseListFragment.InSearchMode);

            // Disabled views are left out of Touchables, so the snapshot is refreshed only while
            // that list is non-empty. The last full list is then what re-enables the tabs once
            // multiselect ends.
            if (!tabLayout.Touchables.IsEmpty())
            {
                touchbles = tabLayout.Touchables.ToList();
            }

            if (InMultiselectMode)
            {
                tabLayout.Touchables.ToList().ForEach(tab => { tab.Enabled = false; });
            }
            else
            {
                touchbles.ForEach(tab => { tab.Enabled = true; });
            }
        }

        public override bool OnBackPressed()
        {
            return currentFragment.OnBackPressed();
        }

        async Task onChildFragmentBindCompleted()
        {
            await currentFragment.OnSelected();
        }

        public void OnTabReselected(TabLayout.Tab tab)
        {
        }

        public void OnTabSelected(TabLayout.Tab tab)
        {
            if (DocumentsListViewModel.ForceDocumentsListTab != null)
            {
                // Переход будет выполнен в OnSelected()
                DocumentsListViewModel.ForceDocumentsListTab = null;
            }
            else
            {
                // This is a tab tap. tabPosition is recorded before the pager moves, so the
                // PageSelected that follows finds it equal and does not re-select the tab.
                tabPosition = tab.Position;
                viewPager.SetCurrentItem(tab.Position, true);
            }
        }

        public void OnTabUnselected(TabLayout.Tab tab)
        {
        }

        /// <summary>
        /// Both lookups follow viewPager.CurrentItem, so they change as soon as the pager moves.
        /// currentBaseListFragment casts the same page to IBaseListFragment.
        /// </summary>
        BaseElbaFragment currentFragment => adapter.GetBaseElbaFragment(viewPager.CurrentItem);
        IBaseListFragment currentBaseListFragment => (IBaseListFragment)adapter.GetBaseElbaFragment(viewPager.CurrentItem);
    }

    /// <summary>
    /// Serves a fixed array of pages built by the caller. Positions index the array directly, so
    /// its order must match the tab order.
    /// </summary>
    class DocumentsListViewPagerAdapter : FragmentPagerAdapter
    {
        readonly Fragment[] fragments;

        public DocumentsListViewPagerAdapter(FragmentManager fm, Fragment[] fragments) : base(fm)
        {
            this.fragments = fragments;
        }

        public override int Count => fragments.Length;

        public BaseElbaFragment GetBaseElbaFragment(int position)
        {
            return (BaseElbaFragment) fragments[position];
        }

        public override Android.Support.V4.App.Fragment GetItem(int position)
        {
            return fragments[position];
        }
    }
}
