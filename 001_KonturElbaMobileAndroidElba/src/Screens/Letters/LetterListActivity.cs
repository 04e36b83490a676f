/*
 * Shows letters in a list under a row of tabs. OnActivityCreate adds the tab strip to the app bar
 * and registers the activity as its listener before the base setup runs. OnBind stores the binder,
 * attaches a LetterListAdapter over Model.ListSource, binds row clicks and the empty-list text,
 * then selects the second tab. Selecting a tab awaits Model.ChangeTab, pushes model values to the
 * views with ScatterOnUiThread and recomputes which block is visible.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.Support.Design.Widget;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.Core.Business.Letters;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.Screens.Letters.Adapters;
using TabLayout = Android.Support.Design.Widget.TabLayout;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Letters
{
    [Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, WindowSoftInputMode = SoftInput.AdjustPan)]
    public class LetterListActivity : BaseListActivity<LetterListViewModel, LetterViewData>, TabLayout.IOnTabSelectedListener
    {
        [SimpleContainer.Infection.Inject]
        private readonly ILog log;

        private LetterListAdapter adapter;
        private TabLayout tabLayout;

        protected override bool ShowTopToolbarDivider => false;
        protected override bool IsShowFAB => false;
        protected override bool addFilterTextPrefix => false;
        protected override bool ShowSearchMenu => false;

        /// <summary>
        /// Stored in OnBind for use in OnTabSelected, which needs it to be set.
        /// </summary>
        private ModelBinder binder;

        protected override void OnActivityCreate()
        {
            // The view is inflated without attaching and then added explicitly, with full width
            // and wrapped height.
            var childToolbar = LayoutInflater.Inflate(Resource.Layout.letter_tab_list_layout, AppBarLayoutBox, false);
            var layoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            childToolbar.LayoutParameters = layoutParams;
            AppBarLayoutBox.AddView(childToolbar);
            tabLayout = FindViewById<TabLayout>(Resource.Id.letterTabLayout);
            tabLayout.AddOnTabSelectedListener(this);

            base.OnActivityCreate();

            toolbarDivider.Visibility = ViewStates.Gone;
        }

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

                InitBlockVisibleState(haveAnyItems);
            }
        }

        protected override void OnBind(ModelBinder binder)
        {
            this.binder = binder;

            adapter = new LetterListAdapter(this, Model.ListSource, log);
            recyclerView.SetAdapter(adapter);
            // After each adapter reset, the list or empty block is re-chosen based on whether
            // items exist.
            adapter.OnAfterReset = InitBlockVisibleState;

            binder.BindAction<LetterViewData>(action => adapter.OnClick = action, data => Model.GoToDetail(data));
            binder.Bind(() => noItemsTextView.Html, () => Model.EmptyListText);
            binder.BindAction(noItemsTextView.OnClick(), Model.GoToOpenInBrowser);

            // Selects the tab at index 1, if there is one. On a TabLayout, selecting an unselected
            // tab notifies OnTabSelected, which loads that tab.
            tabLayout.GetTabAt(1)?.Select();
        }

        public void OnTabReselected(TabLayout.Tab tab)
        {
            InitBlockVisibleState(haveAnyItems);
        }

        public async void OnTabSelected(TabLayout.Tab tab)
        {
            // The zero-based tab position is passed to the model. The bindings are scattered only
            // after the tab change completes.
            await Model.ChangeTab(tab.Position);
            binder.ScatterOnUiThread();
            InitBlockVisibleState(haveAnyItems);
        }

        public void OnTabUnselected(TabLayout.Tab tab)
        {
        }

        /// <summary>
        /// Left empty, so this list never switches adapters for filtering.
        /// </summary>
        protected override void setAdapterForFilterOrNormal(bool forFilter)
        {
        }
    }
}
