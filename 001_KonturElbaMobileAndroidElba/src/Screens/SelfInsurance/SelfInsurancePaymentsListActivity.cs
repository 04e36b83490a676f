/*
 * Shows self-insurance payment lines in the shared list screen, using KdrLinesListAdapter over the
 * model's ListSource. OnActivityCreate hides filters and inflates an overpayment warning above the
 * list. OnBind, which needs the model, creates the adapter and binds the warning, item taps, the
 * floating action button and a date card that follows the first visible item. Pull-to-refresh
 * clears the adapter cache, awaits the model and then redraws the list on the UI thread.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.Screens.KdrLines.Adapters;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.Business.SelfInsurance;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using SimpleContainer.Infection;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.SelfInsurance
{
    [Activity(WindowSoftInputMode = SoftInput.AdjustPan, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class SelfInsurancePaymentsListActivity : BaseListActivity<SelfInsurancePaymentsListViewModel, KdrLineListViewData>
    {
        /// <summary>
        /// Starts with an empty handler, so ClickOnFAB can invoke it even before OnBind adds the
        /// model's action.
        /// </summary>
        public event System.Action ClickOnFABAction = () => { };
        [Inject] private ILog log;
        private KdrLinesListAdapter adapter;

        private TextView warningTitle;
        private Button warningButton;
        private View warningBlockView;

        protected override void OnActivityCreate()
        {
            base.OnActivityCreate();
            filtersBlock.Visibility = ViewStates.Gone;
            // With attachToRoot true, Inflate returns the parent, so warningBlockView is
            // aboveListBlockView itself and the visibility binding toggles that whole container.
            warningBlockView = LayoutInflater.Inflate(Resource.Layout.kdr_autoimport_warning, aboveListBlockView, true);
            warningTitle = warningBlockView.FindViewById<TextView>(Resource.Id.title);
            warningButton = warningBlockView.FindViewById<Button>(Resource.Id.change_inn);
            SetNoItemsHtmlText("Поступления и списания<br/>будут появляться автоматически,<br/>если включена <a href=https://accounting.example/features#bank>интеграция с банком</a><br/><br/>Ещё их можно добавить<br/>вручную");
        }

        /// <summary>
        /// The adapter is set once in OnBind, so this override leaves it unchanged in both filter
        /// and normal modes.
        /// </summary>
        protected override void setAdapterForFilterOrNormal(bool forFilter)
        {
        }

        protected override async Task OnPullToRefresh()
        {
            // The cache is reset before the request. The finally block then redraws from it and
            // stops both refresh spinners even if the model's refresh throws.
            adapter.RefreshCache();
            try
            {
                await Model.OnPullToRefresh();
            }
            finally
            {
                // Posted to the UI thread because code after the await is not guaranteed to resume
                // there.
                RunOnUiThread(() =>
                {
                    adapter.OnCacheRefresh();
                    adapter.NotifyDataSetChanged();
                    swipeRefreshLayout.Refreshing = false;
                    noMoneyBlockSwipeRefreshLayout.Refreshing = false;
                });
            }
        }

        protected override void OnBind(ModelBinder binder)
        {
            // Built here rather than in OnActivityCreate because it needs Model.ListSource.
            adapter = new KdrLinesListAdapter(this, Model.ListSource, log);
            recyclerView.SetAdapter(adapter);
            adapter.OnAfterReset = InitBlockVisibleState;

            binder.BindAction<KdrLineListViewData>(action => adapter.OnClick = action, data => Model.GoToDetail(data));
            binder.BindAction(action => ClickOnFABAction += action, () => Model.AddNew());
            binder.BindAction(warningButton.OnClick(), () => Model.ShowOverpayment());
            binder.Bind(() => warningBlockView.Visibility, () => Model.ShowOverpayments.ToVisible());
            binder.Bind(() => warningTitle.Text, () => Model.OverpaymentsTitle);

            endlessRecyclerOnScrollListener.FirstCellChangedCallback += (int itemNumber) =>
            {
                // At item 0 the card fades out; for any other first item, say 5, it fades in and
                // shows item 5's date. The visibility checks keep repeated scroll callbacks from
                // restarting the fade.
                if (itemNumber == 0)
                {
                    if (floatingDateCard.Visibility != ViewStates.Gone)
                    {
                        floatingDateCard.FadeOutFast();
                    }
                }
                else
                {
                    if (floatingDateCard.Visibility != ViewStates.Visible)
                    {
                        floatingDateCard.FadeInFast();
                    }
                    var item = Model.ListSource.GetByNumber(itemNumber);
                    // GetByNumber can return null, and then the card keeps its previous date.
                    if (item != null)
                    {
                        floatingDateTextView.Text = item.Date;
                    }
                }
            };
        }

        protected override void ClickOnFAB()
        {
            ClickOnFABAction();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            base.OnCreateOptionsMenu(menu);
            // Search is hidden; returning true still displays the rest of the menu.
            searchMenuItem.SetVisible(false);
            return true;
        }

    }
}
