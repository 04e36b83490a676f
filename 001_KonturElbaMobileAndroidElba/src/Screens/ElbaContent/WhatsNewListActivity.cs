/*
 * Lists news items with a button that loads the full list, and opens a detail screen when a row is
 * tapped. OnActivityCreate finds the views and sets a layout manager built with the injected log.
 * Bind then creates the adapter from Model.Items, adds row dividers and ties taps, the button and
 * its visibility to the model. OnResume calls Model.Init before the base resume each time the
 * screen resumes.
 */
using Android.App;
using Android.Content.PM;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.List;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.ElbaContent;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.ModelBinding;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using SimpleContainer.Infection;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.ElbaContent
{
	[InnerPageStyle(null)]
	[Activity(WindowSoftInputMode = SoftInput.AdjustResize, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
	public class WhatsNewListActivity : BaseElbaActivity<WhatsNewListViewModel>
	{
		[Inject]
		private readonly ILog log;

		private RecyclerView recyclerView;
		private Button showAllButton;
		private WhatsNewListAdapter adapter;

		public override void Bind(ModelBinder binder)
		{
			adapter = new WhatsNewListAdapter(LayoutInflater, Model.Items);
			recyclerView.SetAdapter(adapter);
			var divider = new DividerItemDecoration(this, DividerItemDecoration.Vertical);
			divider.SetDrawable(Resources.GetDrawableCrossplatform(Resource.Drawable.divider_horizontal_dark, Theme));
			recyclerView.AddItemDecoration(divider);
			// The binder hands over an action that takes the tapped item. Assigning it with =
			// replaces any earlier handler, and the action forwards the item to Model.GoToDetail.
			binder.BindAction<WhatsNewViewData>(
				action => adapter.OnClick = action,
				data => Model.GoToDetail(data));
			binder.Bind(() => showAllButton.Visibility, () => Model.IsShowAllItemsButtonVisible.ToVisible());
			// The adapter already got Model.Items when it was constructed, and this binding keeps
			// it in step when the model's array changes.
			binder.Bind(() => adapter.Items, () => Model.Items);
			binder.BindAction(showAllButton.OnClick(), Model.LoadAllItems);
		}

		protected override int GetLayoutId()
		{
			return Resource.Layout.activity_whats_news_list;
		}

		protected override void OnActivityCreate()
		{
			recyclerView = FindViewById<RecyclerView>(Resource.Id.MainRecyclerView);
			showAllButton = FindViewById<Button>(Resource.Id.ShowAllButton);
			var layoutManager = new BaseLinearLayoutManager(this, false, log);
      		recyclerView.SetLayoutManager(layoutManager);
		}

		protected override void OnResume()
		{
			Model.Init();
			base.OnResume();
		}
	}
}
