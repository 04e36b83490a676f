/*
 * Shows the Szvm employee list in a RecyclerView, whose footer row holds a send button and a link
 * for changing the list in the browser. OnActivityCreate builds the adapter with lambdas that read
 * onSendClick and onWebClick only when clicked. Bind later fills those fields with Model.Send and
 * Model.GoToBrowser, so the footer runs whatever Bind stored. Bind also keeps the binder, so
 * OnResume can reload the model and refresh the views after the user returns from the browser.
 */
using System;
using Android.Content;
using Android.Content.PM;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.SzvmDSS
{
    [InnerPageStyle]
    [Android.App.Activity(
       ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize,
       WindowSoftInputMode = SoftInput.AdjustPan)]
    public class SzvmListActivity : BaseElbaActivity<SzvmListViewModel>
    {
        private RecyclerView recyclerView;

        private SzvmListAdapter adapter;
        private Action onSendClick;
        private Action onWebClick;
        private ModelBinder binder;

        protected override int GetLayoutId() => Resource.Layout.activity_szvm_list;

        protected override void OnActivityCreate()
        {
            recyclerView = FindViewById<RecyclerView>(Resource.Id.includeRecyclerView_rvContainer);

            adapter = new SzvmListAdapter(LayoutInflater, () => onSendClick(), () => onWebClick());
        }

        protected override async void OnResume()
        {
            base.OnResume();

            // binder stays null until Bind has run; in that case the model is reloaded but the
            // views are not refreshed here.
            if (Model.ReturnFromWeb)
            {
                await Model.Reload();
                binder?.ScatterOnUiThread();
            }
        }

        public override void Bind(ModelBinder binder)
        {
            this.binder = binder;

            var linearLayoutManager = new BaseLinearLayoutManager(this, false);
            recyclerView.SetLayoutManager(linearLayoutManager);

            recyclerView.SetAdapter(adapter);

            binder.Bind(() => adapter.Items,    
                () => Model.AndroidEmployees);

            binder.BindAction(
                action =>
                {
                    onSendClick = action;
                },
                () => Model.Send());
            binder.BindAction(
                action =>
                {
                    onWebClick = action;
                },
                () => Model.GoToBrowser());
        }
    }
}
