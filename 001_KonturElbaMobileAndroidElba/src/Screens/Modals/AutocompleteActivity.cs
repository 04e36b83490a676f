/*
 * Generic base for search-and-pick screens whose model is an AutocompleteViewModel<TItem>.
 * OnActivityCreate builds the list with the subclass's adapter and puts a plain EditText into the
 * action bar as the search field. Bind ties the field text, items, progress bar and empty-state
 * text to the model. Every text change calls ChangeFilter, tapping a row calls SelectItem, and the
 * Save menu item calls Save through the OnSave delegate.
 */
using System;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.List;
using Kontur.Elba.Mobile.Core.Business.Modals.Autocomplete;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views.InputMethods;
using Kontur.Elba.Mobile.AndroidElba.Keepers;
using SimpleContainer.Infection;
using SearchView = Android.Support.V7.Widget.SearchView;


namespace Kontur.Elba.Mobile.AndroidElba.Screens.Modals
{
	public abstract class AutocompleteActivity<TModel, TItem> : BaseElbaActivity<TModel>, SearchView.IOnQueryTextListener
		where TModel : AutocompleteViewModel<TItem>
		where TItem : IAutocompleteSourceItem<TItem>
	{
		private RecyclerView recyclerView;
		private BaseAutocompleteListAdapter<TItem> selectAutocompleteActivityAdapter;
		private EditText searchEditText;
		private SpecialTextView noItemsTextView;
		/// <summary>
		/// Starts as a no-op, so a Save tap before Bind adds the model's Save does nothing.
		/// </summary>
		private Action OnSave = () => { };
		private IMenuItem saveMenuButton;
		private ProgressBar progressBar;

		[Inject] private ILog log;

		/// <summary>
		/// Called once from OnActivityCreate; Bind reads and writes the returned adapter, so it
		/// must be a real instance.
		/// </summary>
		protected abstract BaseAutocompleteListAdapter<TItem> GetAdapter();

		protected override int GetLayoutId()
		{
			return Resource.Layout.ActivitySelectComboboxItem;
		}

		protected override void OnActivityCreate()
		{
			ShowBackArrow(true);
			recyclerView = FindViewById<RecyclerView>(Resource.Id.selectComboboxItemRecyclerView);
			var linearLayoutManager = new BaseLinearLayoutManager(this, false, log);
			recyclerView.SetLayoutManager(linearLayoutManager);
			selectAutocompleteActivityAdapter = GetAdapter();
			recyclerView.SetAdapter(selectAutocompleteActivityAdapter);

			// With the custom view on and the title off, the search field takes the title's place.
			SupportActionBar.SetDisplayShowCustomEnabled(true);
			SupportActionBar.SetDisplayShowTitleEnabled(false);

			searchEditText = new EditText(new ContextThemeWrapper(this, Resource.Style.NoKeyboardSearchView))
			{
				Focusable = true,
				FocusableInTouchMode = true,
				ShowSoftInputOnFocus = true,
				Hint = string.Empty
			};
			// The field grows up to six lines, and the padding leaves 50 px empty on its right
			// edge.
			searchEditText.SetMaxLines(6);
			searchEditText.SetBackgroundColor(Color.Transparent);
			searchEditText.SetPadding(0, 0, 50, 0);
			progressBar = FindViewById<ProgressBar>(Resource.Id.horizontal_progress_bar);

			SupportActionBar.SetCustomView(searchEditText,
				new ActionBar.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
			noItemsTextView = FindViewById<SpecialTextView>(Resource.Id.noItemsTextView);
		}

		protected override void OnResume()
		{
			base.OnResume();

			// Skips focusing while the search field has not been created.
			if (searchEditText == null)
			{
				return;
			}

			// Focus comes first so the implicit keyboard request has a focused target.
			searchEditText.RequestFocus();
			((InputMethodManager) GetSystemService(InputMethodService)).ShowSoftInput(searchEditText, ShowFlags.Implicit);
		}

		public override void Bind(ModelBinder binder)
		{
			binder.Bind(() => progressBar.Visibility, () => Model.ProgressIsVisible.ToVisible());
			binder.Bind(() => recyclerView.Visibility, () => Model.IsReadyShowItems.ToVisible());
			binder.Bind(() => searchEditText.Text, () => Model.ItemName);
			binder.Bind(() => selectAutocompleteActivityAdapter.Items, () => Model.Items);
			binder.Bind(() => noItemsTextView.Visibility, () => (!Model.HaveItems).ToVisible());
			binder.Bind(() => searchEditText.Hint, () => Model.Placeholder);
			binder.BindAction<TItem>(action => selectAutocompleteActivityAdapter.OnClick = action,
				data => Model.SelectItem(data));
			// The handler ignores its arguments, so any change fires ChangeFilter, including
			// programmatic ones such as the clear button setting the text to empty.
			binder.BindAction(action => searchEditText.TextChanged += (_, __) => action.Invoke(), () => Model.ChangeFilter());
			binder.BindAction(searchEditText.OnBlueClearButtonClick(), () =>
			{
				searchEditText.Text = "";
				searchEditText.RequestFocus();
				return new NoActionResult();
			});
			binder.BindAction(action => OnSave += action, () => Model.Save());

			// A length filter is added only for a positive MaxTextLength; zero or less leaves
			// input unlimited. SetFilters replaces any existing filters.
			if (Model.MaxTextLength > 0)
			{
				searchEditText.SetFilters(new[] { new InputFilterLengthFilter(Model.MaxTextLength) });
			}
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.MenuSaveButton, menu);
			saveMenuButton = menu.FindItem(Resource.Id.menu_save);
			// CanSave is checked only when the menu is created, and the Save item is hidden if it
			// is false.
			if (!Model.CanSave)
			{
				saveMenuButton.SetVisible(false);
			}

			return true;
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			if (item.ItemId == Resource.Id.menu_save)
			{
				OnSave();
				return true;
			}

			return base.OnOptionsItemSelected(item);
		}

		protected string GetSearchText()
		{
			return searchEditText.Text;
		}
	}
}
