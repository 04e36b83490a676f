/*
 * Drives the dashboard screen. OnFragmentCreate finds the views and builds the
 * floating-action-button sheet. Bind, which relies on those views, then ties each view to a
 * DashboardViewModel property or command through the ModelBinder, and every later
 * binder.ScatterOnUiThread call pushes the current model values into them. OnSelected and OnResume
 * call ReloadDataIfNeed, which re-inits the model when the shared UIUpdatedMarker marks this
 * screen stale and runs a pull-to-refresh when SynchronizationTimestamp says a sync is due. The
 * PullToRefreshDataLoadingInProgress flag is shared with the refresh path, so ReloadDataIfNeed
 * does nothing while it is set.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Chat;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.Screens.ElbaContent;
using Kontur.Elba.Mobile.AndroidElba.Screens.KdrLines;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.Core.Business;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.Business.MainScreen;
using Kontur.Elba.Mobile.Core.Business.Tasks;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Infrastructure;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.MarketingContent;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Mobile.Core.ModelBinding.View;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;
using SimpleContainer.Infection;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Dashboard
{
    public partial class DashboardFragment : BaseElbaFragment<DashboardViewModel>
    {
        /// <summary>
        /// Asked in ReloadDataIfNeed whether a sync is due; when it is, a pull-to-refresh is
        /// started with both spinners shown.
        /// </summary>
        [Inject]
        private readonly SynchronizationTimestamp synchronizationTimestamp;

        /// <summary>
        /// Shared busy flag: Start is called before a model init or refresh and Stop afterwards,
        /// and while IsInProgress reports true ReloadDataIfNeed returns at once.
        /// </summary>
        [Inject]
        private readonly PullToRefreshDataLoadingInProgress pullToRefreshDataLoadingInProgress;

        /// <summary>
        /// Registered in OnFragmentCreate; the id it returns is kept in updateMarkerId and is used
        /// to ask whether this screen must re-init its model and to clear that request afterwards.
        /// </summary>
        [Inject]
        private readonly UIUpdatedMarker uiUpdatedMarker;

        /// <summary>
        /// Handed to the content adapter, which uses it for the content items' images.
        /// </summary>
        [Inject]
        private readonly IInternetImagesCache internetImagesCache;

        /// <summary>
        /// Used in OnResume to show an exception text left in the model.
        /// </summary>
        [Inject]
        private readonly IDialogs dialogs;

        /// <summary>
        /// Used only by OnSelected to record which references were null when it hit a
        /// NullReferenceException.
        /// </summary>
        [Inject]
        private readonly ILog log;

        /// <summary>
        /// Given to the content adapter and used by OnPullToRefreshCallback to run the refresh on
        /// the UI thread.
        /// </summary>
        [Inject]
        private readonly IUiThread uiThread;

        /// <summary>
        /// Created in FabButtonConfiguration; OnResume and the creation callbacks reach it through
        /// ?. so they do nothing while it does not exist.
        /// </summary>
        private FABAndSheetAnimator fabAndSheetAnimator;
        /// <summary>
        /// Delegate filled by BindTasks and invoked through SzvmClick, which the tasks adapter
        /// receives; a handler has to be added by Bind before the adapter raises that click.
        /// </summary>
        private Action<ReportingTaskListView> onSzvmClick;
        private TextView haveNotAnythingTextView;
        private ArrowToFab haveNotAnythingArrowToFab;
        private View setInnBlock;
        private Button setInnButton;
        private DashboardCard tasksDashboardCard;
        private DashboardCard documentsDashboardCard;
        private DashboardCard contractorsDashboardCard;
        private SwipeRefreshLayout dataSwipeRefreshLayout;
        private SwipeRefreshLayout noDataSwipeRefreshLayout;
        private DashboardCard moneyDashboardCard;
        /// <summary>
        /// Id from uiUpdatedMarker.Register, read and cleared in ReloadDataIfNeed.
        /// </summary>
        private Guid updateMarkerId;
        /// <summary>
        /// Root view kept from OnFragmentCreate so DebugButtonsFindAndBind can look up the debug
        /// text when Bind runs.
        /// </summary>
        private View currentView;
        private View billClickableBlock;
        private View actClickableBlock;
        private View deliveryNoteClickableBlock;
        private View simplifiedDocumentClickableBlock;
        private View incomingMoneyClickableBlock;
        private View outcomingMoneyClickableBlock;
        private View contractClickableBlock;
        private View otherDocClickableBlock;
        private View moneyDivider;
        private View goToPollBlock;
        private Button goToPollButton;
        private Button closePollButton;
        private View whatsNewBannerBlock;
        private ElbaDashboardContentAdapter contentAdapter;
        private SpecialTextView whatsNewBannerTextSpecialTextView;
        private ImageView whatsNewBannerImageView;
        private ImageView whatsNewBannerCloseImageView;
        private View setNewOrganizationBonusBlock;
        private Button setInnNewOrganizationBonusButton;
        private SpecialTextView newOrganizationBonusIpDescription;
        private View setNewOrganizationBonusBlock2;
        private Button setInnNewOrganizationBonusButton2;
        private SpecialTextView newOrganizationBonusIpDescription2;
        private SpecialTextView newOrganizationBonusTitle;
        private SpecialTextView newOrganizationBonusTitle2;
        private Button downloadNewIpBonusTermsButton;
        private Button downloadNewIpBonusTermsButton2;
        private SpecialTextView newOrganizationBonusDescription;
        private SpecialTextView newOrganizationBonusDescription2;
        private View registrationFromDemoBlock;
        private Button registrationFromDemoBlockButton;
        private View bonusBlock1;
        private View bonusBlock2;
        private Button bonusTermsButton1;
        private Button bonusPayButton1;
        private Button bonusTermsButton2;
        private Button bonusPayButton2;
        private SpecialTextView bonusTitleSpecialTextView1;
        private SpecialTextView bonusTitleSpecialTextView2;
        private SpecialTextView bonusDescriptionSpecialTextView1;
        private SpecialTextView bonusDescriptionSpecialTextView2;
        private View bonusClose1;
        private View bonusClose2;
        private ImageView bonusImage1;
        private ImageView bonusImage2;
        /// <summary>
        /// Saved in Bind and used later by OnPullToRefreshCallback and BindPlannedPayment.
        /// </summary>
        private ModelBinder binder;
        private View contractorClickableBlock;
        private View plannedPaymentClickableBlock;
        private View plannedPaymentDivider;
        private SpecialTextView pollSpecialTextView1;
        private SpecialTextView pollSpecialTextView2;
        /// <summary>
        /// Backing field of WhatsNewBannerImageSource.
        /// </summary>
        private string whatsNewBannerImageSource;
        private RecyclerView contentRecyclerView;
        /// <summary>
        /// Backing field of BonusImageImageSource.
        /// </summary>
        private MobileSpecialOfferAppearanceType bonusImageSource;

        public DashboardFragment()
        {
        }

        public DashboardFragment(ViewContext viewContext, AppCompatActivity supportActivity)
            : base(viewContext, supportActivity)
        {
        }

        /// <summary>
        /// Fixed answers for the base fragment: the model counts as initialised from the start,
        /// there is no filter mode, and the base FAB is not requested, since this screen shows and
        /// hides FloatActionButton2 itself.
        /// </summary>
        public override bool ModelInited => true;

        public override bool InFilterMode => false;

        public override bool ShowFAB => false;

        /// <summary>
        /// Binding target for the banner image: the setter stores the value and, when it is filled,
        /// loads it as an asset path into the banner ImageView; when it is not filled, the
        /// ImageView keeps whatever image it already showed.
        /// </summary>
        public string WhatsNewBannerImageSource
        {
            get => whatsNewBannerImageSource;
            set
            {
                whatsNewBannerImageSource = value;
                if (value.IsFilled())
                {
                    // The stream comes from the app's Assets and is decoded with no source name.
                    Drawable drawable = Drawable.CreateFromStream(Context.Assets.Open(value), null);
                    whatsNewBannerImageView.SetImageDrawable(drawable);
                }
            }
        }

        /// <summary>
        /// Boolean face of the empty-dashboard text's visibility so the binder can drive it from
        /// ShowHaveNotAnythingText. True gives Visible. False gives Invisible, which keeps its
        /// place in the layout, when the dashboard is empty, and Gone otherwise; for example,
        /// ShowHaveNotAnythingText false with EmptyDashboard true leaves the text Invisible.
        /// </summary>
        private bool haveNotAnythingTextViewVisibility
        {
            get => haveNotAnythingTextView.Visibility == ViewStates.Visible;
            set => haveNotAnythingTextView.Visibility = value ? ViewStates.Visible : Model.EmptyDashboard ? ViewStates.Invisible : ViewStates.Gone;
        }

        /// <summary>
        /// Reverses OnSelected: the action bar shows the standard title again instead of the custom
        /// view, the organization name view is shown, and the second FAB is hidden when both the
        /// activity and the button exist.
        /// </summary>
        public override void OnDeselected()
        {
            supportActivity.SupportActionBar.SetDisplayShowTitleEnabled(true);
            supportActivity.SupportActionBar.SetDisplayShowCustomEnabled(false);
            dashboardOrganizationNameTextView.Visibility = ViewStates.Visible;
            base.OnDeselected();
            if (WithFabActivity?.FloatActionButton2 != null)
                WithFabActivity.FloatActionButton2.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Shows the FAB and reloads data before the base selection logic runs, then swaps the
        /// action bar to the custom dashboard title and refreshes the banner in the model. A
        /// NullReferenceException from any of these steps is logged instead of being passed on, so
        /// selection ends quietly.
        /// </summary>
        public override async Task OnSelected()
        {
            try
            {
                // No null check here; a missing activity or button lands in the catch below.
                this.WithFabActivity.FloatActionButton2.Visibility = ViewStates.Visible;
                // Awaited before base.OnSelected so the model has been re-inited or refreshed
                // first.
                await ReloadDataIfNeed();
                await base.OnSelected();
                dashboardOrganizationNameTextView.Visibility = ViewStates.Gone;
                supportActivity.SupportActionBar.SetDisplayShowTitleEnabled(false);
                supportActivity.SupportActionBar.SetDisplayShowCustomEnabled(true);
                dashboardTitleTextView.Text = Model.Title;
                // Asks the model to recompute the what's-new banner each time the tab is selected.
                Model.UpdateWhatsNewBannerBlock();
            }
            catch (NullReferenceException exception)
            {
                // CheckForNulls receives an anonymous object naming each reference used above, so
                // the log shows which of them was null.
                log.Error($"DashboardFragment.OnSelected() NullReferenceException:\n{ReflectionHelpers.CheckForNulls(new { WithFabActivity = this.WithFabActivity, FloatActionButton2 = this.WithFabActivity?.FloatActionButton2, supportActivity = supportActivity, dashboardOrganizationNameTextView = dashboardOrganizationNameTextView, SupportActionBar = supportActivity?.SupportActionBar, dashboardTitleTextView = dashboardTitleTextView })}", exception);
            }
        }

        /// <summary>
        /// Opens the creation sheet; FabButtonConfiguration also hooks this to the second FAB's
        /// Click.
        /// </summary>
        public override void ClickOnFAB()
        {
            fabAndSheetAnimator.ShowMenu();
        }

        public override void ClickOnFABBackground()
        {
            fabAndSheetAnimator.HideMenu(animated: true);
        }

        /// <summary>
        /// Consumes the back press only while the sheet menu is open, closing it with animation;
        /// returning false leaves back handling to the caller.
        /// </summary>
        public override bool OnBackPressed()
        {
            if (!fabAndSheetAnimator.IsMenuOpened)
                return false;
            fabAndSheetAnimator.HideMenu(animated: true);
            return true;
        }

        /// <summary>
        /// Closes the sheet without animation and shows a pending model exception text once,
        /// clearing it so the next resume does not show it again. Then it reloads data; because the
        /// method is async void no caller can observe a failure, so any exception from the reload
        /// goes to exceptionsHandler.
        /// </summary>
        public override async void OnResume()
        {
            base.OnResume();
            fabAndSheetAnimator?.HideMenu(animated: false);
            // Nothing more can run without a model.
            if (Model == null)
                return;
            if (Model.ExceptionText != null)
            {
                dialogs.NewAlert().SetMessage(Model.ExceptionText).Show();
                Model.ExceptionText = null;
            }
            try
            {
                await ReloadDataIfNeed();
            }
            catch (Exception exception)
            {
                exceptionsHandler.Handle(exception);
            }
        }

        /// <summary>
        /// Gives the model binder.ScatterOnUiThread as ReloadView so the model can push its own
        /// changes to the views, then registers every binding. Each BindAction pairs a subscriber,
        /// which hooks a view event to the action the binder supplies, with the model command to
        /// run. The BindX helpers below follow the same pattern per dashboard block.
        /// </summary>
        public override void Bind(ModelBinder binder)
        {
            Model.ReloadView = binder.ScatterOnUiThread;
            base.Bind(binder);
            this.binder = binder;
            binder.Bind(() => this.Title, () => Model.Title);
            // A pull gesture on either the empty or the filled layout runs the same refresh.
            foreach (SwipeRefreshLayout swipeRefresh in new[] { noDataSwipeRefreshLayout, dataSwipeRefreshLayout })
                binder.BindAction(delegate (Action action)
                {
                    swipeRefresh.Refresh += delegate
                    {
                        action();
                    };
                }, () => this.OnPullToRefreshCallback());
            // The filled layout follows a non-empty dashboard; the empty-dashboard layout is bound
            // to EmptyDashboard itself in HaveNotAnythingBlocksFindAndBind.
            binder.Bind(() => dataSwipeRefreshLayout.Visibility, () => (Model.EmptyDashboard == false).ToVisible());
            BindContent(binder);
            BindTasks(binder);
            BindDocuments(binder);
            BindContractors(binder);
            BindMoney(binder);
            BindDemoBlock(binder);
            DebugButtonsFindAndBind(binder);
            HaveNotAnythingBlocksFindAndBind(binder);
            BindBannerBlocks(binder);
            BindBonus(binder);
            BindPlannedPayment(binder);
            BindPollBlock(binder);
            // Each creation shortcut in the sheet passes the model a callback that hides the menu
            // without animation.
            binder.BindAction(delegate (Action action)
            {
                billClickableBlock.Click += delegate
                {
                    action();
                };
            }, () => Model.GoToCreateDocument(MobileDocumentType.Bill, delegate
            {
                fabAndSheetAnimator?.HideMenu(animated: false);
            }));
            binder.BindAction(delegate (Action action)
            {
                actClickableBlock.Click += delegate
                {
                    action();
                };
            }, () => Model.GoToCreateDocument(MobileDocumentType.Act, delegate
            {
                fabAndSheetAnimator?.HideMenu(animated: false);
            }));
            binder.BindAction(delegate (Action action)
            {
                contractClickableBlock.Click += delegate
                {
                    action();
                };
            }, () => Model.GoToCreateDocument(MobileDocumentType.Contract, delegate
            {
                fabAndSheetAnimator?.HideMenu(animated: false);
            }));
            binder.BindAction(delegate (Action action)
            {
                otherDocClickableBlock.Click += delegate
                {
                    action();
                };
            }, () => Model.GoToCreateDocument(MobileDocumentType.OtherDocuments, delegate
            {
                fabAndSheetAnimator?.HideMenu(animated: false);
            }));
            binder.BindAction(delegate (Action action)
            {
                deliveryNoteClickableBlock.Click += delegate
                {
                    action();
                };
            }, () => Model.GoToCreateDocument(MobileDocumentType.DeliveryNote, delegate
            {
                fabAndSheetAnimator?.HideMenu(animated: false);
            }));
            binder.BindAction(delegate (Action action)
            {
                simplifiedDocumentClickableBlock.Click += delegate
                {
                    action();
                };
            }, () => Model.GoToCreateDocument(MobileDocumentType.SimplifiedDocument, delegate
            {
                fabAndSheetAnimator?.HideMenu(animated: false);
            }));
            // OnClick() yields the same subscriber shape as the explicit Click delegates above.
            binder.BindAction(incomingMoneyClickableBlock.OnClick(), () => Model.CreateIncomingMoney(delegate
            {
                fabAndSheetAnimator?.HideMenu(animated: false);
            }));
            binder.BindAction(outcomingMoneyClickableBlock.OnClick(), () => Model.CreateOutcomingMoney(delegate
            {
                fabAndSheetAnimator?.HideMenu(animated: false);
            }));
            binder.BindAction(delegate (Action action)
            {
                contractorClickableBlock.Click += delegate
                {
                    action();
                };
            }, () => Model.GoToCreateContractor(delegate
            {
                fabAndSheetAnimator?.HideMenu(animated: false);
            }));
            binder.BindAction(delegate (Action action)
            {
                plannedPaymentClickableBlock.Click += delegate
                {
                    action();
                };
            }, () => Model.GoToCreatePlannedPayment(delegate
            {
                fabAndSheetAnimator?.HideMenu(animated: false);
            }));
        }

        /// <summary>
        /// Runs the one-time setup of the view. The marker id is registered first so
        /// ReloadDataIfNeed can use it. The sheet is built before the blocks, then each block's
        /// views are found and configured, and the chat background job is scheduled right away.
        /// </summary>
        protected override void OnFragmentCreate(View view)
        {
            currentView = view;
            // Each call registers a fresh id, so every created view tracks its own update request.
            updateMarkerId = uiUpdatedMarker.Register();
            FabButtonConfiguration();
            InitContent(view);
            InitTasksBlock(view);
            InitContractorsBlock(view);
            InitDocumentsBlock(view);
            InitHaveNotAnythingBlocks(view);
            InitBannerBlocks(view);
            InitPullToRefresh(view);
            InitMoneyBlock(view);
            InitDemoBlock(view);
            InitBonusBlock(view);
            InitReconcilationPollBlock(view);
            ChatBackgroundScheduler.Schedule(Context, ChatBackgroundScheduler.Delay.Immediate);
        }

        protected override int GetLayoutId()
        {
            return Resource.Layout.fragment_dashboard;
        }

        /// <summary>
        /// The adapter's OnClick is replaced with the binder action, so tapping an item runs
        /// GoToContent with that item; the items and the list's visibility follow the model.
        /// </summary>
        private void BindContent(ModelBinder binder)
        {
            binder.BindAction(delegate (Action<IContentItem> action)
            {
                contentAdapter.OnClick = action;
            }, (IContentItem item) => Model.GoToContent(item));
            binder.Bind(() => contentAdapter.Items, () => Model.Content);
            binder.Bind(() => contentRecyclerView.Visibility, () => Model.ShowContent.ToVisible());
        }

        /// <summary>
        /// Sets up the horizontal content strip. Nested scrolling is turned off on the RecyclerView
        /// so it does not take part in the enclosing container's nested scroll handling.
        /// </summary>
        private void InitContent(View view)
        {
            contentRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.elba_content);
            contentAdapter = new ElbaDashboardContentAdapter(LayoutInflater, internetImagesCache, uiThread);
            BaseLinearLayoutManager layoutManager = new BaseLinearLayoutManager(supportActivity);
            contentRecyclerView.SetLayoutManager(layoutManager);
            contentRecyclerView.SetAdapter(contentAdapter);
            contentRecyclerView.AddItemDecoration(new HorizontalSpaceItemDecoration(8));
            ViewCompat.SetNestedScrollingEnabled(contentRecyclerView, nestedScrolling: false);
        }

        /// <summary>
        /// The poll block's children are looked up inside the block rather than in the whole view.
        /// </summary>
        private void InitReconcilationPollBlock(View view)
        {
            goToPollBlock = view.FindViewById(Resource.Id.go_to_poll_block);
            goToPollButton = goToPollBlock.FindViewById<Button>(Resource.Id.go_to_poll_button);
            closePollButton = goToPollBlock.FindViewById<Button>(Resource.Id.close_button);
            pollSpecialTextView1 = goToPollBlock.FindViewById<SpecialTextView>(Resource.Id.go_to_poll_text);
            pollSpecialTextView2 = goToPollBlock.FindViewById<SpecialTextView>(Resource.Id.go_to_poll_text2);
        }

        /// <summary>
        /// Finds the registration card shown from the demo mode and its button.
        /// </summary>
        private void InitDemoBlock(View view)
        {
            registrationFromDemoBlock = view.FindViewById(Resource.Id.rashodomer_registration_onboarding_card);
            registrationFromDemoBlockButton = view.FindViewById<Button>(Resource.Id.onboarding_card_button);
        }

        /// <summary>
        /// Both bonus blocks contain views with the same ids, such as buttonOk and bonusTitle, so
        /// each lookup goes through its own block to get separate views for the two copies.
        /// </summary>
        private void InitBonusBlock(View view)
        {
            bonusBlock1 = view.FindViewById(Resource.Id.bonus_block);
            bonusBlock2 = view.FindViewById(Resource.Id.bonus_block2);
            bonusPayButton1 = bonusBlock1.FindViewById<Button>(Resource.Id.buttonOk);
            bonusTermsButton1 = bonusBlock1.FindViewById<Button>(Resource.Id.bonus_terms_button);
            bonusTitleSpecialTextView1 = bonusBlock1.FindViewById<SpecialTextView>(Resource.Id.bonusTitle);
            bonusDescriptionSpecialTextView1= bonusBlock1.FindViewById<SpecialTextView>(Resource.Id.bonus_text);
            bonusPayButton2 = bonusBlock2.FindViewById<Button>(Resource.Id.buttonOk);
            bonusTermsButton2 = bonusBlock2.FindViewById<Button>(Resource.Id.bonus_terms_button);
            bonusTitleSpecialTextView2 = bonusBlock2.FindViewById<SpecialTextView>(Resource.Id.bonusTitle);
            bonusDescriptionSpecialTextView2 = bonusBlock2.FindViewById<SpecialTextView>(Resource.Id.bonus_text);
            bonusClose1 = bonusBlock1.FindViewById<View>(Resource.Id.whats_new_close);
            bonusClose2 = bonusBlock2.FindViewById<View>(Resource.Id.whats_new_close);
            bonusImage1 = bonusBlock1.FindViewById<ImageView>(Resource.Id.bonusImage);
            bonusImage2 = bonusBlock2.FindViewById<ImageView>(Resource.Id.bonusImage);
        }

        /// <summary>
        /// Configures the money card with a fixed title, its adapter and a bottom padding read from
        /// a dimension resource. Single items are not clickable; instead the whole list gets a
        /// ripple.
        /// </summary>
        private void InitMoneyBlock(View view)
        {
            moneyDashboardCard = view.FindViewById<DashboardCard>(Resource.Id.money);
            moneyDashboardCard.SetTitle("Деньги");
            moneyDashboardCard.SetAdapter(new MoneyDashboardQuasiListAdapter(base.Activity.LayoutInflater));
            moneyDashboardCard.QuasiList.SetPadding(0, 0, 0, Resources.GetDimensionPixelSize(Resource.Dimension.dashboard_card_bottom_padding));
            moneyDashboardCard.QuasiList.ItemsClickable = false;
            UIHelpersAndroid.AddClickRippleAnimation(moneyDashboardCard.QuasiList, base.Activity);
        }

        /// <summary>
        /// Configures the unpaid-bills card with a fixed title and its adapter.
        /// </summary>
        private void InitContractorsBlock(View view)
        {
            contractorsDashboardCard = view.FindViewById<DashboardCard>(Resource.Id.contractors);
            contractorsDashboardCard.SetTitle("Неоплаченные счета");
            contractorsDashboardCard.SetAdapter(new ContractorTasksQuasiListAdapter(base.Activity.LayoutInflater));
        }

        /// <summary>
        /// Both refresh layouts exist so a pull works whether the dashboard is empty or not; each
        /// gets the activity's loader colours.
        /// </summary>
        private void InitPullToRefresh(View view)
        {
            dataSwipeRefreshLayout = view.FindViewById<SwipeRefreshLayout>(Resource.Id.main_data_swipe_refresh);
            noDataSwipeRefreshLayout = view.FindViewById<SwipeRefreshLayout>(Resource.Id.main_no_data_swipe_refresh);
            foreach (SwipeRefreshLayout swipeRefresh in new[] { noDataSwipeRefreshLayout, dataSwipeRefreshLayout })
                swipeRefresh.SetLoaderColors(base.Activity);
        }

        /// <summary>
        /// Configures the documents card with a fixed title and an adapter that also receives the
        /// activity.
        /// </summary>
        private void InitDocumentsBlock(View view)
        {
            documentsDashboardCard = view.FindViewById<DashboardCard>(Resource.Id.documents);
            documentsDashboardCard.SetTitle("Документы");
            documentsDashboardCard.SetAdapter(new DashboardDocumentsQuasiListAdapter(base.Activity, base.Activity.LayoutInflater));
        }

        /// <summary>
        /// The arrow is attached to the second FAB so it can point at it when the dashboard is
        /// empty.
        /// </summary>
        private void InitHaveNotAnythingBlocks(View view)
        {
            setInnButton = view.FindViewById<Button>(Resource.Id.have_not_anything_setinn_button);
            setInnBlock = view.FindViewById(Resource.Id.have_not_anything_setinn_block);
            haveNotAnythingTextView = view.FindViewById<TextView>(Resource.Id.have_not_anything_text);
            haveNotAnythingArrowToFab = view.FindViewById<ArrowToFab>(Resource.Id.have_not_anything_arrow);
            haveNotAnythingArrowToFab.SetFab(this.WithFabActivity.FloatActionButton2);
        }

        /// <summary>
        /// Finds the what's-new banner and the two copies of the new-organization bonus card. The
        /// copies share inner ids, so each lookup goes through its own block, and each title gets
        /// the Roboto Medium font.
        /// </summary>
        private void InitBannerBlocks(View view)
        {
            whatsNewBannerBlock = view.FindViewById(Resource.Id.dashboard_bottom_banner);
            whatsNewBannerTextSpecialTextView = this.whatsNewBannerBlock.FindViewById<SpecialTextView>(Resource.Id.whats_new_text);
            this.whatsNewBannerImageView = this.whatsNewBannerBlock.FindViewById<ImageView>(Resource.Id.whats_new_image);
            this.whatsNewBannerCloseImageView = this.whatsNewBannerBlock.FindViewById<ImageView>(Resource.Id.whats_new_close);

            setNewOrganizationBonusBlock = view.FindViewById(Resource.Id.new_organizations_set_inn_block);
            setInnNewOrganizationBonusButton = this.setNewOrganizationBonusBlock.FindViewById<Button>(Resource.Id.onboarding_card_button);
            this.newOrganizationBonusIpDescription = this.setNewOrganizationBonusBlock.FindViewById<SpecialTextView>(Resource.Id.onboarding_card_description);
            this.newOrganizationBonusTitle = this.setNewOrganizationBonusBlock.FindViewById<SpecialTextView>(Resource.Id.onboarding_card_title);
            FontHelpers.SetRobotoMedium(newOrganizationBonusTitle);
            downloadNewIpBonusTermsButton = this.setNewOrganizationBonusBlock.FindViewById<Button>(Resource.Id.onboarding_card_terms_button);
            this.newOrganizationBonusDescription = this.setNewOrganizationBonusBlock.FindViewById<SpecialTextView>(Resource.Id.onboarding_card_label);
            this.newOrganizationBonusTitle = this.setNewOrganizationBonusBlock.FindViewById<SpecialTextView>(Resource.Id.onboarding_card_title);

            setNewOrganizationBonusBlock2 = view.FindViewById(Resource.Id.new_organizations_set_inn_block_2);
            setInnNewOrganizationBonusButton2 = this.setNewOrganizationBonusBlock2.FindViewById<Button>(Resource.Id.onboarding_card_button);
            this.newOrganizationBonusIpDescription2 = this.setNewOrganizationBonusBlock2.FindViewById<SpecialTextView>(Resource.Id.onboarding_card_description);
            this.newOrganizationBonusTitle2 = this.setNewOrganizationBonusBlock2.FindViewById<SpecialTextView>(Resource.Id.onboarding_card_title);
            FontHelpers.SetRobotoMedium(newOrganizationBonusTitle2);
            downloadNewIpBonusTermsButton2 = this.setNewOrganizationBonusBlock2.FindViewById<Button>(Resource.Id.onboarding_card_terms_button);
            this.newOrganizationBonusDescription2 = this.setNewOrganizationBonusBlock2.FindViewById<SpecialTextView>(Resource.Id.onboarding_card_label);
            this.newOrganizationBonusTitle2 = this.setNewOrganizationBonusBlock2.FindViewById<SpecialTextView>(Resource.Id.onboarding_card_title);
        }

        /// <summary>
        /// The adapter receives the SzvmClick method rather than the onSzvmClick field, so handlers
        /// that BindTasks adds later are still reached, because the field is read only when a click
        /// happens.
        /// </summary>
        private void InitTasksBlock(View view)
        {
            tasksDashboardCard = view.FindViewById<DashboardCard>(Resource.Id.tasks);
            tasksDashboardCard.SetTitle("Отчётность");
            tasksDashboardCard.SetAdapter(new DashboardTasksQuasiListAdapter(base.Activity, base.Activity.LayoutInflater, SzvmClick));
        }

        /// <summary>
        /// Forwards the adapter's click to whatever handlers BindTasks has added to onSzvmClick.
        /// </summary>
        private void SzvmClick(ReportingTaskListView reportingTaskListView)
        {
            onSzvmClick(reportingTaskListView);
        }

        /// <summary>
        /// Hooks the second FAB to open the menu. It then inflates the sheet layout with
        /// attachToRoot false and adds it to the activity's SheetsLayout explicitly, so the
        /// parent's layout params apply. The animator gets the FAB, the sheet and callbacks to hide
        /// and show the FAB background, and the creation shortcuts are found inside the sheet.
        /// </summary>
        private void FabButtonConfiguration()
        {
            this.WithFabActivity.FloatActionButton2.Click += delegate
            {
                ClickOnFAB();
            };
            RelativeLayout sheetsLayout = LayoutBaseElbaActivity.SheetsLayout;
            View sheetsLayoutView = base.Activity.LayoutInflater.Inflate(Resource.Layout.cab_fab_and_sheets, sheetsLayout, attachToRoot: false);
            sheetsLayout.AddView(sheetsLayoutView);
            fabAndSheetAnimator = new FABAndSheetAnimator(this.WithFabActivity.FloatActionButton2, sheetsLayoutView, HideFabBackground, ShowFabBackground);
            billClickableBlock = sheetsLayoutView.FindViewById(Resource.Id.bill_clickable_fab);
            actClickableBlock = sheetsLayoutView.FindViewById(Resource.Id.act_clickable_fab);
            deliveryNoteClickableBlock = sheetsLayoutView.FindViewById(Resource.Id.delivery_note_clickable_fab);
            simplifiedDocumentClickableBlock = sheetsLayoutView.FindViewById(Resource.Id.simplified_document_clickable_fab);
            incomingMoneyClickableBlock = sheetsLayoutView.FindViewById(Resource.Id.incoming_money_clickable_fab);
            outcomingMoneyClickableBlock = sheetsLayoutView.FindViewById(Resource.Id.outcoming_money_clickable_fab);
            moneyDivider = sheetsLayoutView.FindViewById(Resource.Id.outcoming_money_clickable_fab);
            contractClickableBlock = sheetsLayoutView.FindViewById(Resource.Id.contract_clickable_fab);
            otherDocClickableBlock = sheetsLayoutView.FindViewById(Resource.Id.other_doc_clickable_fab);
            contractorClickableBlock = sheetsLayoutView.FindViewById(Resource.Id.contractor_clickable_fab);
            plannedPaymentClickableBlock = sheetsLayoutView.FindViewById(Resource.Id.planned_payment_clickable_fab);
            plannedPaymentDivider = sheetsLayoutView.FindViewById(Resource.Id.planned_payment_divider);
        }

        /// <summary>
        /// Skips everything while a load is already running. If the marker says this screen is
        /// stale, the model is re-inited synchronously and the request is cleared. If a sync is
        /// due, both spinners are shown and a refresh is awaited. For example, with the screen
        /// stale and no sync due, the method only runs Model.Init and then Stop. The busy flag is
        /// cleared at the end in every path that gets past the first check.
        /// </summary>
        private async Task ReloadDataIfNeed()
        {
            if (pullToRefreshDataLoadingInProgress.IsInProgress())
                return;
            if (uiUpdatedMarker.IsNeedToUpdate(updateMarkerId))
            {
                pullToRefreshDataLoadingInProgress.Start();
                Model.Init();
                uiUpdatedMarker.SetNotNeedToUpdate(updateMarkerId);
            }
            if (synchronizationTimestamp.NeedToSynchronize())
            {
                pullToRefreshDataLoadingInProgress.Start();
                // Both spinners are set because either layout may be the one on screen.
                noDataSwipeRefreshLayout.Refreshing = true;
                dataSwipeRefreshLayout.Refreshing = true;
                await OnPullToRefreshCallback();
            }
            pullToRefreshDataLoadingInProgress.Stop();
        }

        /// <summary>
        /// The planned-payment shortcut and its divider show and hide together.
        /// </summary>
        private void BindPlannedPayment(ModelBinder modelBinder)
        {
            binder.Bind(() => plannedPaymentClickableBlock.Visibility, () => Model.ShowPlannedPaymentMenu.ToVisible());
            binder.Bind(() => plannedPaymentDivider.Visibility, () => Model.ShowPlannedPaymentMenu.ToVisible());
        }

        /// <summary>
        /// Binds the poll block's visibility and its two buttons. The first text and the hidden
        /// second text are set directly, not bound, so they are fixed once each time Bind runs.
        /// </summary>
        private void BindPollBlock(ModelBinder binder)
        {
            binder.Bind(() => goToPollBlock.Visibility, () => Model.ShowPollBlock.ToVisible());
            binder.BindAction(goToPollButton.OnClick(), () => Model.GoToPoll());
            binder.BindAction(closePollButton.OnClick(), () => Model.ClosePoll());
            pollSpecialTextView1.Text = ReconciliationPollManager.Text1;
            pollSpecialTextView2.IsVisible = false;
        }

        /// <summary>
        /// The demo registration card follows ShowDemoRegistrationBlock, and its button leads to
        /// registration.
        /// </summary>
        private void BindDemoBlock(ModelBinder binder)
        {
            binder.BindAction(registrationFromDemoBlockButton.OnClick(), () => Model.GoToRegistration());
            binder.Bind(() => registrationFromDemoBlock.Visibility, () => Model.ShowDemoRegistrationBlock.ToVisible());
        }

        /// <summary>
        /// Tapping the money card title opens the money list; both money shortcuts in the sheet and
        /// the divider follow ShowMoneyMenu.
        /// </summary>
        private void BindMoney(ModelBinder binder)
        {
            binder.Bind(() => moneyDashboardCard.Visibility, () => Model.ShowMoney.ToVisible());
            binder.Bind(() => moneyDashboardCard.Items, () => Model.MoneyCardItems);
            binder.BindAction(delegate (Action action)
            {
                moneyDashboardCard.OnTitleClick += action;
            }, () => Model.GoToMoneyList());
            binder.Bind(() => outcomingMoneyClickableBlock.Visibility, () => Model.ShowMoneyMenu.ToVisible());
            binder.Bind(() => incomingMoneyClickableBlock.Visibility, () => Model.ShowMoneyMenu.ToVisible());
            binder.Bind(() => moneyDivider.Visibility, () => Model.ShowMoneyMenu.ToVisible());
        }

        /// <summary>
        /// Runs the model's refresh inside uiThread.Invoke and uses a TaskCompletionSource so
        /// callers can await its real end. Exceptions are handed to exceptionsHandler inside, and
        /// the spinners are always stopped. The busy flag is then cleared and the task completes
        /// with NoActionResult, after which the binder scatters the refreshed model into the views.
        /// </summary>
        private async Task<IActionResult> OnPullToRefreshCallback()
        {
            TaskCompletionSource<IActionResult> taskCompletionSource = new TaskCompletionSource<IActionResult>();
            // The delegate is async, so Invoke can return at its first await; the completion
            // source is what marks the end of the work.
            uiThread.Invoke(async delegate
            {
                pullToRefreshDataLoadingInProgress.Start();
                try
                {
                    await Model.OnPullToRefresh();
                }
                catch (Exception exception)
                {
                    exceptionsHandler.Handle(exception);
                }
                finally
                {
                    dataSwipeRefreshLayout.Refreshing = false;
                    noDataSwipeRefreshLayout.Refreshing = false;
                }
                pullToRefreshDataLoadingInProgress.Stop();
                // TrySetResult is used so setting the result never throws, even if the task has
                // already completed.
                taskCompletionSource.TrySetResult(new NoActionResult());
            });
            IActionResult actionResult = await taskCompletionSource.Task;
            // Pushes the refreshed model values into all bound views.
            binder.ScatterOnUiThread();
            return actionResult;
        }

        /// <summary>
        /// The two bonus blocks show the same text, title and button label and run the same
        /// commands; only their visibility flags differ. The image is chosen through
        /// BonusImageImageSource.
        /// </summary>
        private void BindBonus(ModelBinder binder)
        {
            binder.Bind(() => bonusBlock1.Visibility, () => Model.ShowBonusBlock.ToVisible());
            binder.Bind(() => bonusBlock2.Visibility, () => Model.ShowBonusBlock2.ToVisible());
            binder.Bind(() => bonusDescriptionSpecialTextView1.Text, () => Model.BonusText);
            binder.Bind(() => bonusDescriptionSpecialTextView2.Text, () => Model.BonusText);
            binder.Bind(() => bonusTitleSpecialTextView1.Text, () => Model.BonusTitle);
            binder.Bind(() => bonusTitleSpecialTextView2.Text, () => Model.BonusTitle);
            binder.Bind(() => bonusPayButton1.Text, () => Model.BonusButtonText);
            binder.Bind(() => bonusPayButton2.Text, () => Model.BonusButtonText);
            binder.BindAction(bonusPayButton1.OnClick(), () => Model.GoToBonus());
            binder.BindAction(bonusPayButton2.OnClick(), () => Model.GoToBonus());
            binder.BindAction(bonusTermsButton1.OnClick(), () => Model.GoToBonusTerms());
            binder.BindAction(bonusTermsButton2.OnClick(), () => Model.GoToBonusTerms());
            binder.BindAction(bonusClose1.OnClick(), () => Model.CloseBonus());
            binder.BindAction(bonusClose2.OnClick(), () => Model.CloseBonus());
            binder.Bind(() => bonusClose1.Visibility, () => Model.BonusCanClose.ToVisible());
            binder.Bind(() => bonusClose2.Visibility, () => Model.BonusCanClose.ToVisible());
            binder.Bind(() => BonusImageImageSource, () => Model.BonusOfferType);
        }

        /// <summary>
        /// Binding target for the bonus picture: NewDesign selects one drawable and any other value
        /// the other, and both block images always get the same one.
        /// </summary>
        public MobileSpecialOfferAppearanceType BonusImageImageSource
        {
            get { return bonusImageSource; }

            set
            {
                bonusImageSource = value;
                int newImageResource = value == MobileSpecialOfferAppearanceType.NewDesign
                    ? Resource.Drawable.priblizhonnaya_oplata_card
                    : Resource.Drawable.reconciliation;
                bonusImage1.SetImageResource(newImageResource);
                bonusImage2.SetImageResource(newImageResource);
            }
        }

        /// <summary>
        /// Binds the what's-new banner, whose tap opens the item and whose close icon dismisses it,
        /// and the two new-organization bonus cards. The cards' title and description texts come
        /// from NewOrganizationBonusHelper and are set once, while visibility and commands are
        /// bound. Both copies share the same flags and commands.
        /// </summary>
        private void BindBannerBlocks(ModelBinder binder)
        {
            binder.Bind(() => whatsNewBannerBlock.Visibility, () => Model.ShowWhatsNewBanner.ToVisible());
            binder.Bind(() => whatsNewBannerTextSpecialTextView.Text, () => Model.WhatsNewBannerText);
            binder.Bind(() => WhatsNewBannerImageSource, () => Model.WhatsNewBannerImage);
            binder.BindAction(whatsNewBannerBlock.OnClick(), () => Model.GoToWhatsNewItem());
            binder.BindAction(whatsNewBannerCloseImageView.OnClick(), () => Model.DismissWhatsNewItemBanner());

            binder.Bind(() => setNewOrganizationBonusBlock.Visibility, () => Model.ShowNewOrganizationSetInnBlock.ToVisible());
            binder.Bind(() => setNewOrganizationBonusBlock2.Visibility, () => Model.ShowNewOrganizationSetInnBlock2.ToVisible());
            newOrganizationBonusTitle.Text = NewOrganizationBonusHelper.Title;
            newOrganizationBonusTitle2.Text = NewOrganizationBonusHelper.Title;
            newOrganizationBonusIpDescription.Text = NewOrganizationBonusHelper.IpDescriptionText;
            newOrganizationBonusIpDescription2.Text = NewOrganizationBonusHelper.IpDescriptionText;
            newOrganizationBonusDescription.Text = NewOrganizationBonusHelper.DescriptionText;
            newOrganizationBonusDescription2.Text = NewOrganizationBonusHelper.DescriptionText;
            binder.Bind(() => newOrganizationBonusIpDescription.Visibility, () => Model.ShowNewOrganizationBonusIpDescription.ToVisible());
            binder.Bind(() => newOrganizationBonusIpDescription2.Visibility, () => Model.ShowNewOrganizationBonusIpDescription.ToVisible());
            binder.BindAction(setInnNewOrganizationBonusButton.OnClick(), () => Model.GoToRequisites());
            binder.BindAction(setInnNewOrganizationBonusButton2.OnClick(), () => Model.GoToRequisites());
            binder.BindAction(downloadNewIpBonusTermsButton.OnClick(), () => Model.GoToNewOrganizationBonusTermsWeb());
            binder.BindAction(downloadNewIpBonusTermsButton2.OnClick(), () => Model.GoToNewOrganizationBonusTermsWeb());
            binder.Bind(() => downloadNewIpBonusTermsButton.Visibility, () => Model.ShowNewOrganizationTermsButton.ToVisibleInvisibleMode());
            binder.Bind(() => downloadNewIpBonusTermsButton2.Visibility, () => Model.ShowNewOrganizationTermsButton.ToVisibleInvisibleMode());
        }

        /// <summary>
        /// Binds the empty-dashboard layout, text, arrow and set-INN block. The arrow reports
        /// through NeedShowArrow whether it can be drawn; the handler stores that in
        /// Model.CanDrawArrow and scatters at once so bindings that depend on it update.
        /// </summary>
        private void HaveNotAnythingBlocksFindAndBind(ModelBinder binder)
        {
            binder.Bind(() => noDataSwipeRefreshLayout.Visibility, () => Model.EmptyDashboard.ToVisible());
            binder.Bind(() => haveNotAnythingTextViewVisibility, () => Model.ShowHaveNotAnythingText);
            binder.Bind(() => haveNotAnythingArrowToFab.Visibility, () => Model.EmptyDashboard.ToVisible());
            binder.Bind(() => setInnBlock.Visibility, () => Model.ShowSetInnBlock.ToVisible());
            binder.Bind(() => haveNotAnythingTextView.Text, () => Model.HaveNotAnythingText);
            binder.BindAction(setInnButton.OnClick(), () => Model.GoToRequisites());
            haveNotAnythingArrowToFab.NeedShowArrow += delegate (bool show)
            {
                Model.CanDrawArrow = show;
                binder.ScatterOnUiThread();
            };
        }

        /// <summary>
        /// The documents card hides when the model has no documents. Item clicks arrive as object
        /// and are cast to DocumentViewData before GoToDocument.
        /// </summary>
        private void BindDocuments(ModelBinder binder)
        {
            binder.Bind(() => documentsDashboardCard.Visibility, () => (Model.Documents.Length > 0).ToVisible());
            binder.BindAction(delegate (Action action)
            {
                documentsDashboardCard.OnTitleClick += action;
            }, () => Model.GoToDocumentsList());
            binder.Bind(() => documentsDashboardCard.Items, () => Model.Documents);
            binder.BindAction(delegate (Action<DocumentViewData> action)
            {
                documentsDashboardCard.OnItemClick += delegate (object d)
                {
                    action((DocumentViewData)d);
                };
            }, (DocumentViewData document) => Model.GoToDocument(document));
        }

        /// <summary>
        /// The card lists the contractors that owe by unpaid bills.
        /// </summary>
        private void BindContractors(ModelBinder binder)
        {
            // The card hides when there are no debts. Items are ContractorsDebt values, cast from
            // object on click and passed to GoToContractor.
            binder.Bind(() => contractorsDashboardCard.Visibility, () => (Model.ContractorDebts.Length > 0).ToVisible());
            binder.BindAction(delegate (Action action)
            {
                contractorsDashboardCard.OnTitleClick += action;
            }, () => Model.GoToContractorList());
            binder.Bind(() => contractorsDashboardCard.Items, () => Model.ContractorDebts);
            binder.BindAction(delegate (Action<ContractorsDebt> action)
            {
                contractorsDashboardCard.OnItemClick += delegate (object c)
                {
                    action((ContractorsDebt)c);
                };
            }, (ContractorsDebt contractor) => Model.GoToContractor(contractor));
        }

        /// <summary>
        /// Both the tasks adapter's own callback through onSzvmClick and a plain item click run
        /// GoToTask with the tapped ReportingTaskListView.
        /// </summary>
        private void BindTasks(ModelBinder binder)
        {
            binder.Bind(() => tasksDashboardCard.Visibility, () => Model.ShowTasks.ToVisible());
            binder.BindAction(delegate (Action action)
            {
                tasksDashboardCard.OnTitleClick += action;
            }, () => Model.GoToTasksList());
            binder.Bind(() => tasksDashboardCard.Items, () => Model.Tasks);
            binder.BindAction(delegate (Action<ReportingTaskListView> action)
            {
                onSzvmClick += action;
            }, (ReportingTaskListView task) => Model.GoToTask(task));
            binder.BindAction(delegate (Action<ReportingTaskListView> action)
            {
                tasksDashboardCard.OnItemClick += delegate (object t)
                {
                    action((ReportingTaskListView)t);
                };
            }, (ReportingTaskListView task) => Model.GoToTask(task));
        }

        /// <summary>
        /// The debug text content is bound, but its visibility is read from ShowDebugText only
        /// once, when Bind runs.
        /// </summary>
        private void DebugButtonsFindAndBind(ModelBinder binder)
        {
            TextView debugTextView = currentView.FindViewById<TextView>(Resource.Id.debug_text_container);
            binder.Bind(() => debugTextView.Text, () => Model.DebugText);
            debugTextView.Visibility = Model.ShowDebugText.ToVisible();
        }
    }
}
