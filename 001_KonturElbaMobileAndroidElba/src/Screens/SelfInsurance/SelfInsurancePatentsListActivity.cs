/*
 * Shows the self-insurance patents in a RecyclerView, where tapping a row opens that patent and,
 * in fill-missing mode, a Next button continues the flow. OnActivityCreate finds the views and
 * builds the adapter. Bind then attaches the layout manager and adapter, binds the items, warning
 * and button state to SelfInsurancePatentsListViewModel, and routes row taps to Model.GoToDetail.
 */
using Android.Content.PM;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.SelfInsurance;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.SelfInsurance
{
    [InnerPageStyle]
    [Android.App.Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize,
        WindowSoftInputMode = SoftInput.AdjustPan)]
    public class SelfInsurancePatentsListActivity : BaseElbaActivity<SelfInsurancePatentsListViewModel>
    {
        private RecyclerView recyclerView;
        private Button nextButton;
        private LinearLayout taxBaseFillMissingWarningBlock;
        private SelfInsurancePatentListAdapter adapter;

        protected override int GetLayoutId() => Resource.Layout.activity_patents_list;

        protected override void OnActivityCreate()
        {
            recyclerView = FindViewById<RecyclerView>(Resource.Id.includeRecyclerView_rvContainer);
            nextButton = FindViewById<Button>(Resource.Id.activityPatentsList_btn_next);
            taxBaseFillMissingWarningBlock =
                FindViewById<LinearLayout>(Resource.Id.activityPatentsList_taxBaseFillMissingWarningBlock);
            adapter = new SelfInsurancePatentListAdapter(LayoutInflater);
        }

        public override void Bind(ModelBinder binder)
        {
            var linearLayoutManager = new BaseLinearLayoutManager(this, false);
            recyclerView.SetLayoutManager(linearLayoutManager);

            recyclerView.SetAdapter(adapter);

            binder.Bind(() => adapter.Items,
                () => Model.Items);
            // The Next button is shown only in FillMissingMode, and its enabled state is bound
            // separately from NextButtonEnabled.
            binder.Bind(() => nextButton.Visibility,
                () => Model.FillMissingMode.ToVisible());
            binder.Bind(() => taxBaseFillMissingWarningBlock.Visibility,
                () => Model.ShowWarning.ToVisible());
            binder.Bind(() => nextButton.Enabled,
                () => Model.NextButtonEnabled);
            binder.BindAction(nextButton.OnClick(), () => Model.NextButtonClick());

            // The adapter calls the stored action with the tapped PatentView, and the binder
            // passes it on to Model.GoToDetail.
            binder.BindAction<SelfInsurancePatentsListViewModel.PatentView>(action => adapter.OnClick = action,
                data => Model.GoToDetail(data));
            // When the model raises ReloadView, the binder pushes all bound model values, Items
            // included, to the views on the UI thread.
            Model.ReloadView += binder.ScatterOnUiThread;
        }
    }
}
