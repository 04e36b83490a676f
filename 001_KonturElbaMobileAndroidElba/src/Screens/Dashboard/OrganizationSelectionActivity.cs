/*
 * Lets the user pick an organization from a list held by OrganizationSelectionViewModel.
 * OnActivityCreate finds the progress bar and RecyclerView and gives the list a linear layout
 * manager; Bind then builds the adapter over Model.Items, switches between spinner and list on
 * LoadingInProgress, and routes row clicks to Model.SelectItem. Back navigation is blocked while
 * loading and allowed only in ForAuthorization mode.
 */
using Android.App;
using Android.Content.PM;
using Android.Support.V7.Widget;
using Android.Views;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.Core.Business.OrganizationSelection;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Mobile.Core.UI;
using SimpleContainer.Infection;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.Business.Modals.Combobox;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.AndroidElba.UI.List;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Dashboard
{
    /// <summary>
    /// Orientation and screen size changes are declared as handled, so rotation does not recreate
    /// the activity; the soft keyboard pans the window instead of resizing it.
    /// </summary>
    [Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize,
        WindowSoftInputMode = SoftInput.AdjustPan)]
    public class OrganizationSelectionActivity : BaseElbaActivity<OrganizationSelectionViewModel>
    {
        View progressBar;
        RecyclerView recyclerView;
        OrganizationsListAdapter adapter;

        [Inject]
        IUiThread uiThread;

        [Inject]
        ILog log;

        protected override int GetLayoutId() => Resource.Layout.OrganisationSelectionLayout;

        protected override void OnActivityCreate()
        {
            progressBar = FindViewById(Resource.Id.OrganizationsProgressBar);
            recyclerView = FindViewById<RecyclerView>(Resource.Id.OrganizationsRecyclerView);

            var listManager = new BaseLinearLayoutManager(this, false, log);
            recyclerView.SetLayoutManager(listManager);
        }

        public override void Bind(ModelBinder binder)
        {
            // The adapter takes the Model.Items array once here and relies on recyclerView having
            // been found in OnActivityCreate.
            adapter = new OrganizationsListAdapter(LayoutInflater, Model.Items);
            recyclerView.SetAdapter(adapter);

            if (Model.Mode == OrganizationSelectionViewModel.InputMode.ForAuthorization)
                ShowBackArrow(true);

            binder.Bind(() => progressBar.Visibility, () => Model.LoadingInProgress.ToVisible());
            // Progress bar and list follow opposite flags, so one of the two shows at a time.
            binder.Bind(() => recyclerView.Visibility, () => (!Model.LoadingInProgress).ToVisible());

            // The binder's handler is stored in the adapter's OnClick, so a tapped row passes its
            // wrapped organization to Model.SelectItem.
            binder.BindAction<ComboboxDataWrap<OrganizationMini>>(x => adapter.OnClick = x, x => Model.SelectItem(x));

            // The back-arrow change goes through uiThread.Invoke so the view is touched on the UI
            // thread; the arrow is hidden while the loader shows and shown again after.
            Model.SetLoaderVisibility += showLoader => uiThread.Invoke(() => ShowBackArrow(!showLoader));
        }

        public override void OnBackPressed()
        {
            // Presses during loading are swallowed, and outside ForAuthorization mode this handler
            // never leaves the screen.
            if (Model.LoadingInProgress)
                return;

            if (Model.Mode == OrganizationSelectionViewModel.InputMode.ForAuthorization)
                base.OnBackPressed();
        }
    }
}
