/*
 * Shows a task list with two tabs, actual and completed, in one RecyclerView, and above it a
 * requisites form (INN, registration date, tax regimes, USN rate, employees) and a "what's new"
 * banner. OnActivityCreate looks up the views; Bind wires them to the view model through a
 * ModelBinder, and binder.Scatter later pushes model values back into the views. Pull-to-refresh,
 * saving the form and returning to the screen all go through Refresh. Refresh reloads the model,
 * then on the UI thread stops both spinners and re-attaches the adapter for the selected tab. The
 * binder field set in Bind is used by OnResume and SaveRequisites, so both depend on Bind having
 * run first.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Java.Lang;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.List;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.MainScreen;
using Kontur.Elba.Mobile.Core.Business.Tasks;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using SimpleContainer.Infection;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Tasks
{
    /// <summary>
    /// Declaring ScreenSize and Orientation as handled configuration changes keeps Android from
    /// recreating the activity on rotation. AdjustPan pans the window so a focused form field stays
    /// visible instead of resizing the layout.
    /// </summary>
    [InnerPageStyle]
    [Activity(WindowSoftInputMode = SoftInput.AdjustPan, ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]
    public class TasksListActivity : BaseElbaActivity<TasksListViewModel>, TabLayout.IOnTabSelectedListener
    {
        /// <summary>
        /// This layout and the one below both call Refresh on a pull gesture, and Refresh clears
        /// the spinner on both of them.
        /// </summary>
        private SwipeRefreshLayout swipeRefreshLayout;
        private SwipeRefreshLayout noMoneyBlockSwipeRefreshLayout;
        private ProgressBar progressBar;
        private RecyclerView recyclerView;
        private SpecialTextView noItemsTextViewCompleted;
        /// <summary>
        /// There is one adapter per tab. The RecyclerView and the sticky header decorator are
        /// always switched together to the adapter of the selected tab.
        /// </summary>
        private TaskListAdapter adapterActual;
        /// <summary>
        /// Assigned by the binder in Bind and invoked from OnTabSelected with the new tab position.
        /// </summary>
        private Action<int> onTabChanged;
        private TaskListAdapter adapterCompleted;
        private ErrorView errorView;

        [Inject] private readonly IUiThread uiThread;
        [Inject] private readonly ILog log;
        [Inject] private OrganizationRepository organizationRepository;
        [Inject] private GoToActionExecutor goToActionExecutor;
        [Inject] private NewOrganizationBonusHelper newOrganizationBonusHelper;

        private TabLayout tabLayout;

        private StickyHeaderItemDecorator stickyHeaderItemDecorator;
        private View requisitesInputBox;
        private LinearLayout emploeesConfigView;
        private LinearLayout taxesSelectBox;
        private LabeledNumberEditText innEditText;
        private LabeledEditText preRegistrationDateLabeledEditText;
        private SwitchCompat patentSwitch;
        private SwitchCompat envdSwitch;
        private SwitchCompat usnSwitch;
        private SwitchCompat hasEmployeesSwitch;
        private RadioButton usn6RadioButton;
        private RadioButton usn15RadioButton;
        private LabeledDecimalEditText usn15DecimalEditText;
        private LabeledDecimalEditText usn6DecimalEditText;
        private View usnConfigView;
        private SpecialTextView usn6RateComment;
        private SpecialTextView usn15RateComment;
        private SpecialTextView titleMyData;
        private LabeledArrowButton setUsnForULLabeledArrowButton;
        private View envdBottomText;
        /// <summary>
        /// Bound to Model.IsInnFilled and exposed through the IsHeaderScrolling override.
        /// </summary>
        private bool isHeaderScrolling;
        private ModelBinder binder;
        /// <summary>
        /// Guards the one-time work in OnResume, so the notification clearing and the initial
        /// scroll happen only on the first resume.
        /// </summary>
        private bool firstLoadedOccurs;
        private string whatsNewBannerImageSource;
        /// <summary>
        /// Stays null until OnCreateOptionsMenu runs.
        /// </summary>
        private IMenuItem saveMenu;
        private View taxBlockTitle;
        private View whatsNewBannerBlock;
        private SpecialTextView whatsNewBannerTextSpecialTextView;
        private ImageView whatsNewBannerImageView;
        private ImageView whatsNewBannerCloseImageView;
        private View toolbarDivider;

        protected override bool IsHeaderScrolling => isHeaderScrolling;

        /// <summary>
        /// While saveMenu is null, the getter reports false and the setter does nothing, so the
        /// binding can write here before the menu exists.
        /// </summary>
        public bool SaveMenuVisible { get => saveMenu?.IsVisible ?? false; private set => saveMenu?.SetVisible(value); }

        protected override int GetLayoutId()
        {
            return Resource.Layout.activity_tasks_list;
        }

        protected override void OnActivityCreate()
        {
            swipeRefreshLayout = FindViewById<SwipeRefreshLayout>(Resource.Id.SwipeRefreshLayout);
            UIHelpersAndroid.SetLoaderColors(swipeRefreshLayout, this);
            noMoneyBlockSwipeRefreshLayout = FindViewById<SwipeRefreshLayout>(Resource.Id.NoMoneyBlockSwipeRefreshLayout);
            UIHelpersAndroid.SetLoaderColors(noMoneyBlockSwipeRefreshLayout, this);
            recyclerView = FindViewById<RecyclerView>(Resource.Id.RecyclerView);
            progressBar = FindViewById<ProgressBar>(Resource.Id.ProgressBar);
            noItemsTextViewCompleted = FindViewById<SpecialTextView>(Resource.Id.noItemsTextViewCompleted);
            noItemsTextViewCompleted.Text = "Ещё нет завершённых задач";
            // GetDimension already returns a pixel value, so the size is applied in Px units to
            // avoid scaling it a second time.
            noItemsTextViewCompleted.SetTextSize(ComplexUnitType.Px, noItemsTextViewCompleted.Resources.GetDimension(Resource.Dimension.TextSize_Big));
            noItemsTextViewCompleted.Visibility = ViewStates.Gone;

            // The template is inflated with attachToRoot false and then added explicitly with
            // match-parent width and wrap-content height.
            var toolbarInflate = LayoutInflater.Inflate(Resource.Layout.template_toolbar_segment_control, AppBarLayoutBox, false);
            var toolbarLayoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            toolbarInflate.LayoutParameters = toolbarLayoutParams;
            AppBarLayoutBox.AddView(toolbarInflate);

            tabLayout = FindViewById<TabLayout>(Resource.Id.TabLayout);
            tabLayout.SetOnTabSelectedListener(this);

            var arrowToFab = FindViewById<ArrowToFab>(Resource.Id.FloatingActionButton);
            arrowToFab.Visibility = ViewStates.Gone;
            requisitesInputBox = FindViewById(Resource.Id.RequisitesInputBox);
            emploeesConfigView = FindViewById<LinearLayout>(Resource.Id.EmploeesConfigView);
            taxesSelectBox = FindViewById<LinearLayout>(Resource.Id.taxesSelectBox);
            innEditText = FindViewById<LabeledNumberEditText>(Resource.Id.inn);
            preRegistrationDateLabeledEditText = FindViewById<LabeledEditText>(Resource.Id.onExistingInn);
            // The INN field length depends on the organization type: 12 characters when
            // OrganizationHelpers.IsIp is true, otherwise 10.
            innEditText.SetMaxLength(OrganizationHelpers.IsIp(organizationRepository.Get()) ? 12 : 10);

            errorView = FindViewById<ErrorView>(Resource.Id.ErrorView);
            patentSwitch = FindViewById<SwitchCompat>(Resource.Id.PatentSwitch);
            envdSwitch = FindViewById<SwitchCompat>(Resource.Id.EnvdSwitch);
            usnSwitch = FindViewById<SwitchCompat>(Resource.Id.UsnSwitch);
            hasEmployeesSwitch = FindViewById<SwitchCompat>(Resource.Id.HasEmployeesSwitch);

            usnConfigView = FindViewById(Resource.Id.UsnConfigView);

            usn6RadioButton = FindViewById<RadioButton>(Resource.Id.RateUsn6RadioButton);
            usn15RadioButton = FindViewById<RadioButton>(Resource.Id.RateUsn15RadioButton);
            usn6DecimalEditText = FindViewById<LabeledDecimalEditText>(Resource.Id.UsnTaxRate6EditText);
            usn15DecimalEditText = FindViewById<LabeledDecimalEditText>(Resource.Id.UsnTaxRate15EditText);

            usn6RateComment = FindViewById<SpecialTextView>(Resource.Id.RateUsn6CommentTextView);
            usn15RateComment = FindViewById<SpecialTextView>(Resource.Id.RateUsn15CommentTextView);

            // LinkMovementMethod makes the links in the HTML comment text, assigned later through
            // FromHtml, clickable.
            usn6RateComment.MovementMethod = LinkMovementMethod.Instance;
            usn15RateComment.MovementMethod = LinkMovementMethod.Instance;

            titleMyData = FindViewById<SpecialTextView>(Resource.Id.title_my_data);
            toolbarDivider = FindViewById(Resource.Id.ToolbarDivider);

            setUsnForULLabeledArrowButton = FindViewById<LabeledArrowButton>(Resource.Id.SetUsnForULLabeledArrowButton);
            envdBottomText = FindViewById(Resource.Id.EnvdBottomText);
            taxBlockTitle = FindViewById(Resource.Id.taxBlockTitle);
            whatsNewBannerBlock = FindViewById(Resource.Id.WhatsNewBannerBlock);
            // The banner's child views are searched inside the banner block rather than in the
            // whole activity.
            whatsNewBannerTextSpecialTextView = whatsNewBannerBlock.FindViewById<SpecialTextView>(Resource.Id.WhatsNewBannerTextView);
            whatsNewBannerImageView = whatsNewBannerBlock.FindViewById<ImageView>(Resource.Id.WhatsNewBannerImageView);
            whatsNewBannerCloseImageView = whatsNewBannerBlock.FindViewById<ImageView>(Resource.Id.WhatsNewBannerCloseImageView);
        }

        protected override async void OnResume()
        {
            base.OnResume();

            // After a return from the browser, the data is reloaded before Init and Scatter run.
            // ContinueWith runs the continuation even when Refresh faults, so the model is
            // re-initialised either way. Awaiting the continuation does not rethrow the refresh
            // error.
            if (Model.ReturnedFromBrowser)
            {
                await Refresh().ContinueWith(c =>
                {
                    RunOnUiThread(() =>
                    {
                        Model.Init();
                        binder.Scatter();
                    });
                });
            }
            else
            {
                // This path does not call Scatter; view updates are left to whatever Init
                // triggers.
                Model.Init();
            }

            if (!firstLoadedOccurs)
            {
                firstLoadedOccurs = true;
                PushNotitifcationHelpers.CloseAll(this);
                var startScrollTaskIndex = Model.StartScrollTaskIndex;
                // The scroll happens only on the actual tab and only for a non-zero index. For
                // example, with StartScrollTaskIndex 5 the app bar collapses and the list
                // smooth-scrolls to item 5, while with index 0 nothing moves.
                if (tabLayout.SelectedTabPosition == 0 && startScrollTaskIndex != 0)
                {
                    AppBarLayout.SetExpanded(false);
                    recyclerView.SmoothScrollToPosition(startScrollTaskIndex);
                }
            }

            // Runs on every resume, not just the first one.
            Model.UpdateWhatsNewBannerBlock();
        }

        public override void Bind(ModelBinder binder)
        {
            this.binder = binder;
            // Lets the model request a full re-scatter of all bindings, which is marshalled onto
            // the UI thread.
            Model.ReloadView = binder.ScatterOnUiThread;

            usn6DecimalEditText.TrimZeros = true;
            usn15DecimalEditText.TrimZeros = true;

            // A single layout manager serves both adapters, because only the adapter is swapped
            // between tabs.
            var layoutManager = new BaseLinearLayoutManager(this, false, log);
            recyclerView.SetLayoutManager(layoutManager);
            adapterActual = new TaskListAdapter(LayoutInflater, true);
            adapterCompleted = new TaskListAdapter(LayoutInflater, false);

            // The decorator starts on the actual-tasks adapter, matching the adapter set below.
            stickyHeaderItemDecorator = new StickyHeaderItemDecorator(adapterActual);
            recyclerView.AddItemDecoration(new DividerItemDecoration(this, DividerItemDecoration.Vertical));
            recyclerView.AddItemDecoration(stickyHeaderItemDecorator);
            recyclerView.SetAdapter(adapterActual);

            // Whenever the list nears its bottom, this listener calls
            // Model.LoadMoreCompletedTasks, whichever tab's adapter is currently attached.
            var endlessRecyclerOnScrollListener = new UpdatingOnOnAlmostReachedBottomOnScrollListener(layoutManager);
            recyclerView.AddOnScrollListener(endlessRecyclerOnScrollListener);
            binder.BindAction(action => endlessRecyclerOnScrollListener.OnAlmostReachedBottom += action,
                              Model.LoadMoreCompletedTasks);

            // The async lambda runs as a fire-and-forget handler. It is raised by the save menu
            // item in OnOptionsItemSelected.
            OnSaveClick += async () =>
                           {
                               await SaveRequisites();
                           };

            // Clicks in either list lead to the same report navigation with the clicked item.
            foreach (var adapter in new[] { adapterCompleted, adapterActual })
            {
                binder.BindAction<ReportingTaskListView>(action => adapter.OnClick = action, data => Model.GoToCompleteReport(data));
            }

            binder.Bind(() => adapterActual.Items, () => Model.ListSourceOfActualTasks);
            binder.Bind(() => adapterCompleted.Items, () => Model.ListSourceOfCompletedTasks);

            binder.Bind(() => requisitesInputBox.Visibility, () => (!Model.AllRequisitesFilled).ToVisible());

            // When there are no actual tasks, the tabs are hidden, and the toolbar divider and the
            // save menu are shown instead.
            binder.Bind(() => tabLayout.Visibility, () => (!Model.ShowHaveNotActualTasks).ToVisible());
            binder.Bind(() => toolbarDivider.Visibility, () => Model.ShowHaveNotActualTasks.ToVisible());
            binder.Bind(() => SaveMenuVisible, () => Model.ShowHaveNotActualTasks);
            binder.Bind(() => noItemsTextViewCompleted.IsVisible, () => Model.ShowHaveNotCompletedTasks);

            binder.BindAction(action => swipeRefreshLayout.Refresh += (sender, args) => action(), Refresh);

            binder.BindAction(action => noMoneyBlockSwipeRefreshLayout.Refresh += (sender, args) => action(), Refresh);
            // This layout is shown only when the model is not loading and
            // ShowHaveNotCompletedTasks is true.
            binder.Bind(() => noMoneyBlockSwipeRefreshLayout.Visibility,
                        () => (!Model.IsLoading && Model.ShowHaveNotCompletedTasks).ToVisible());

            // The main list layout is visible only while HaveActualTask is true.
            binder.Bind(() => swipeRefreshLayout.Visibility, () => (Model.HaveActualTask == true).ToVisible());
            binder.Bind(() => progressBar.Visibility, () => (Model.IsFirstLoading).ToVisible());

            // Stores the binder's action in onTabChanged, which OnTabSelected calls with the tab
            // position.
            binder.BindAction<int>(action => onTabChanged = action, num => Model.SelectedTabChanged(num));

            //block org
            binder.Bind(() => innEditText.Text, () => Model.Inn);
            binder.Bind(() => innEditText.Visibility, () => (!Model.IsInnFilled).ToVisible());
            // Header scrolling is enabled only once the INN is filled.
            binder.Bind(() => isHeaderScrolling, () => Model.IsInnFilled);
            binder.BindAction(innEditText.OnTextChange(), Model.InnChanged);
            // In C#, | binds tighter than &&, so this reads as ((IsInnFilled &&
            // !IsRegistrationDateFilled) | HasFocusException) && Inn.IsFilled() &&
            // !IsRegistrationDateFilled. The date field therefore needs typed INN text and no
            // saved date, plus either a filled INN or a focus exception.
            binder.Bind(() => preRegistrationDateLabeledEditText.Visibility, () => ((Model.IsInnFilled && !Model.IsRegistrationDateFilled) |
                                                    Model.HasFocusException && Model.Inn.IsFilled() && !Model.IsRegistrationDateFilled).ToVisible());

            binder.Bind(() => preRegistrationDateLabeledEditText.Text, () => Model.RegistrationDate.GetDDMMYYYY());
            binder.BindAction(preRegistrationDateLabeledEditText.OnClick(), Model.ChangeDate);

            // Validation results can arrive off the UI thread, so the error list and the error
            // marking of every bound field are applied through uiThread.
            Model.validation.updateErrorList += list => uiThread.Invoke(
                () =>
                {
                    errorView.Errors = list;
                    binder.SetAllAsError();
                });

            //block taxes
            binder.Bind(() => taxesSelectBox.Visibility, () => (!Model.IsTaxFilled).ToVisible());

            binder.Bind(() => patentSwitch.Checked, () => Model.Patent);
            binder.Bind(() => patentSwitch.Visibility, () => Model.IsIp.ToVisible());

            binder.Bind(() => envdSwitch.Checked, () => Model.Envd);
            binder.Bind(() => envdSwitch.Visibility, () => Model.ShowEnvd.ToVisible());

            binder.Bind(() => envdBottomText.Visibility, () => Model.ShowEnvd.ToVisible());

            binder.Bind(() => usnSwitch.Checked, () => Model.Usn);
            binder.Bind(() => usnSwitch.Visibility, () => Model.ShowUsnCheckbox.ToVisible());

            binder.Bind(() => usnConfigView.Visibility, () => Model.Usn.ToVisible());

            binder.Bind(() => usn6RadioButton.Checked, () => Model.Usn6);
            binder.Bind(() => usn15RadioButton.Checked, () => Model.Usn15);

            binder.Bind(() => usn6DecimalEditText.Visibility, () => Model.ShowUsn6ValueEditor.ToVisible());
            binder.Bind(() => usn15DecimalEditText.Visibility, () => Model.ShowUsn15ValueEditor.ToVisible());

            // Both rate editors are bound to the same UsnTaxRate; the ShowUsn6ValueEditor and
            // ShowUsn15ValueEditor bindings decide which one is visible.
            binder.Bind(() => usn6DecimalEditText.Sum, () => Model.UsnTaxRate);
            binder.Bind(() => usn15DecimalEditText.Sum, () => Model.UsnTaxRate);
            binder.Bind(() => setUsnForULLabeledArrowButton.Visibility, () => Model.ShowNewUserUsnSelector.ToVisible());

            // When the model resets the rate, the value is written straight into both editors,
            // bypassing the binding.
            binder.BindAction<decimal?>(action => Model.OnResetUsnTaxRate += action, v =>
            {
                usn6DecimalEditText.Sum = v;
                usn15DecimalEditText.Sum = v;
            });

            binder.BindAction(usn6RateComment.OnClick(), () => Model.GoToConfigurationOfRequisites());
            binder.BindAction(usn15RateComment.OnClick(), () => Model.GoToConfigurationOfRequisites());
            binder.BindAction(setUsnForULLabeledArrowButton.OnClick(), Model.ChangeUsnType);

            // Both rate editors show the same model comment text; each comment is visible only
            // when its own rate option is selected.
            binder.Bind(
                () => usn6RateComment.TextFormatted,
                () => Model.UsnRateCommentTextAndroid.FromHtml(true));
            binder.Bind(() => usn6RateComment.IsVisible, () => Model.Usn6);

            binder.Bind(
                () => usn15RateComment.TextFormatted,
                () => Model.UsnRateCommentTextAndroid.FromHtml(true));
            binder.Bind(() => usn15RateComment.IsVisible, () => Model.Usn15);

            // The "my data" title stays visible until both the INN and the registration date are
            // filled.
            binder.Bind(() => titleMyData.Visibility, () => (!(Model.IsInnFilled && Model.IsRegistrationDateFilled)).ToVisible());

            // Parses as ((IsIp && IsInnFilled && !IsRegisteredAsEmployer) | HasFocusException) &&
            // Inn.IsFilled() && IsIp && !IsRegisteredAsEmployer. The employees block needs an IP
            // with typed INN text that is not registered as an employer, plus either a filled INN
            // or a focus exception.
            binder.Bind(() => emploeesConfigView.Visibility, () => ((Model.IsIp && Model.IsInnFilled && !Model.IsRegisteredAsEmployer) |
                                                                     Model.HasFocusException && Model.Inn.IsFilled() && Model.IsIp && !Model.IsRegisteredAsEmployer).ToVisible());

            binder.Bind(() => hasEmployeesSwitch.Checked, () => Model.HasEmployees);

            binder.Bind(() => taxBlockTitle.Visibility, () => Model.ShowTaxBlockTitleForAndroid.ToVisible());
            binder.Bind(() => setUsnForULLabeledArrowButton.Text, () => Model.GetUsnTypeTitle());
            binder.Bind(() => whatsNewBannerBlock.Visibility, () => Model.ShowWhatsNewBanner.ToVisible());
            binder.Bind(() => whatsNewBannerTextSpecialTextView.Text, () => Model.WhatsNewBannerText);
            // Binding into this activity's own property makes its setter load the banner image.
            binder.Bind(() => WhatsNewBannerImageSource, () => Model.WhatsNewBannerImage);
            binder.BindAction(whatsNewBannerBlock.OnClick(), () => Model.GoToWhatsNewItem());
            binder.BindAction(whatsNewBannerCloseImageView.OnClick(), () => Model.DismissWhatsNewItemBanner());

            // Validation is re-run only while errors are displayed, so a shown error list is
            // re-evaluated as the user edits and nothing happens when no errors are shown.
            Model.OnClearValidation += () => uiThread.Invoke(() =>
            {
                if (errorView.Errors.Any())
                {
                    Model.validation.ValidateAll();
                }
            });
        }

        public string WhatsNewBannerImageSource
        {
            get => whatsNewBannerImageSource;
            // The value is treated as an asset path. A null or empty value is stored, but the
            // image view keeps whatever drawable it already had.
            set
            {
                whatsNewBannerImageSource = value;
                if (StringHelpers.IsFilled(value))
                {
                    var d = Drawable.CreateFromStream(Assets.Open(value), null);
                    whatsNewBannerImageView.SetImageDrawable(d);
                }
            }
        }

        private async Task SaveRequisites()
        {
            // When Model.Save returns false, nothing is refreshed or saved.
            if (!Model.Save()) return;

            // Read before the refresh so that bonus eligibility is judged on the organization as
            // it was before the INN was saved.
            var oldOrganization = organizationRepository.Get();

            // если внёс инн, подтяни его организацию
            HideKeyboard();
            // After a save, later OnResume calls take the refresh-first path.
            if (!Model.ReturnedFromBrowser)
            {
                Model.ReturnedFromBrowser = true;
            }

            await Refresh();
            Model.Init();
            // The refresh, Init and Scatter order makes the form show data reloaded after the
            // save.
            binder.Scatter();
            var newOrganization = organizationRepository.Get();

            try
            {
                // The bonus is attempted only when the old organization was eligible and the
                // reloaded one has an INN. Only a GoToFullscreenActionResult leads to navigation.
                if (oldOrganization.CanGetNewOrganizationBonus && newOrganization.Inn.IsFilled())
                {
                    var bonusActivateStatus = await newOrganizationBonusHelper.Activate(ScreenHistory.Include);
                    if (bonusActivateStatus is GoToFullscreenActionResult goTo)
                    {
                        goToActionExecutor.Execute(goTo);
                    }
                }
            }
            catch (System.Exception)
            {
                // бонус не получен, но и не беда
            }
        }

        private void HideKeyboard()
        {
            var inputManager = (InputMethodManager)GetSystemService(InputMethodService);
            // With no focused view there is no window token to hide the keyboard from, so nothing
            // is done.
            var view = CurrentFocus;
            if (view != null)
            {
                inputManager.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.NotAlways);
            }
        }

        /// <summary>
        /// The finally block stops both spinners and re-attaches the adapter for the selected tab
        /// even when OnPullToRefresh throws. The exception still propagates to the caller. On
        /// success the method returns a NoActionResult.
        /// </summary>
        private async Task<IActionResult> Refresh()
        {
            try
            {
                await Model.OnPullToRefresh();
            }
            finally
            {
                uiThread.Invoke(() =>
                {
                    noMoneyBlockSwipeRefreshLayout.Refreshing = false;
                    swipeRefreshLayout.Refreshing = false;

                    // Position 0 is the actual-tasks tab; any other position selects the
                    // completed-tasks adapter.
                    var adapter = tabLayout.SelectedTabPosition == 0 ? adapterActual : adapterCompleted;
                    stickyHeaderItemDecorator.SetAdapter(adapter);
                    recyclerView.SetAdapter(adapter);
                });
            }

            return new NoActionResult();
        }

        public void OnTabReselected(TabLayout.Tab tab) { }

        public void OnTabSelected(TabLayout.Tab tab)
        {
            // The adapter is chosen from tabLayout.SelectedTabPosition, while the model receives
            // tab.Position.
            var adapter = tabLayout.SelectedTabPosition == 0 ? adapterActual : adapterCompleted;
            stickyHeaderItemDecorator.SetAdapter(adapter);
            recyclerView.SetAdapter(adapter);
            onTabChanged.Invoke(tab.Position);
        }

        public void OnTabUnselected(TabLayout.Tab tab) { }

        /// <summary>
        /// The save item raises OnSaveClick and returns true to mark the selection as handled;
        /// other items go to the base handler.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.ActionSave)
            {
                OnSaveClick();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.tasks_create_edit, menu);

            // The save item starts hidden. Afterwards its visibility follows the SaveMenuVisible
            // binding.
            saveMenu = menu.FindItem(Resource.Id.ActionSave);
            saveMenu.SetVisible(false);

            return true;
        }

        /// <summary>
        /// Initialising the event with an empty delegate means OnSaveClick() can be raised even
        /// when nobody has subscribed.
        /// </summary>
        public event Action OnSaveClick = () => { };
    }
}
