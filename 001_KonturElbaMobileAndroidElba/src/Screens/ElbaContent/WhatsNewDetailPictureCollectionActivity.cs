/*
 * Shows the picture pages of a news item in a RecyclerView driven by a paging layout manager, with
 * a page indicator drawn as an item decoration. OnActivityCreate builds the list and the adapter.
 * Bind then copies the model's items, title, button flags and click actions into that adapter,
 * which hands them to each page as it is bound.
 */
using Android.App;
using Android.Views;
using Android.Content.PM;
using Android.Support.V7.Widget;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.ElbaContent;
using Kontur.Elba.Mobile.Core.ModelBinding;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.ElbaContent
{
    [NavigationBarWhite]
    [Activity(WindowSoftInputMode = SoftInput.AdjustPan, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class WhatsNewDetailPictureCollectionActivity : BaseElbaActivity<WhatsNewDetailPictureCollectionViewModel>
    {
        private RecyclerView recyclerView;
        private HorizontalPagingLayoutManager layoutManager;
        private WhatsNewDetailPictureAdapter adapter;

        protected override bool ShowTopToolbarDivider => false;

        protected override void OnActivityCreate()
        {
            // The layout returned by GetLayoutId must contain MainRecyclerView, and Bind relies on
            // the adapter created here.
            recyclerView = FindViewById<RecyclerView>(Resource.Id.MainRecyclerView);
			layoutManager = new HorizontalPagingLayoutManager(this, recyclerView, true);
            recyclerView.SetLayoutManager(layoutManager);
            adapter = new WhatsNewDetailPictureAdapter(LayoutInflater);
            recyclerView.SetAdapter(adapter);
            recyclerView.AddItemDecoration(new RecyclerViewPageIndicator());
        }

        public override void Bind(ModelBinder binder)
        {
            // Only the Items assignment makes the adapter refresh, so the flags and actions set
            // after it reach rows when those rows are next bound.
            binder.Bind(() => adapter.Items, () => Model.Items);
			binder.Bind(() => adapter.Title, () => Model.Title);
			binder.Bind(() => adapter.TryButtonVisible, () => Model.IsTryButtonVisible);
			// The binder supplies the action, and the lambda combines it into the adapter's
			// delegate with +=; the adapter passes that delegate to every page on bind.
			binder
				.BindAction(action => adapter.TryClick += action, Model.TryButtonClick);

			binder.Bind(() => adapter.AllItemsButtonVisible, () => Model.IsAllWhatsNewButtonVisible);
			binder
				//Binding с параметром: лямбда-функция с одним аргументом action, выполняющая назначение обработчика
				.BindAction(action => adapter.AllItemsClick += action, Model.AllWhatsNewButtonClick);
        }

        protected override int GetLayoutId()
        {
            return Resource.Layout.activity_whats_new_detail_picture;
        }
    }
}
