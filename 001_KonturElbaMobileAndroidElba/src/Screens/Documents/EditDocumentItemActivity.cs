/*
 * Drives an Android screen that edits one document line item: the name, quantity, units, price,
 * sum, discount, product type, the registration field and the NDS rate are all two-way bound to an
 * EditDocumentItemViewModel through the ModelBinder in Bind. Tapping the name or units field swaps
 * the form for a shared AutocompleteView overlay, reusing one view with either the name or the
 * units adapter. The overlay state kept in isAutocompleteShow and the two per-field flags decides
 * which menu item is visible, what the back button and the select item do, and how OnAnimationEnd
 * finishes the slide. Menu handles from OnCreateOptionsMenu must exist before any overlay is
 * opened or closed.
 */
using System;
using System.Linq;
using Android.Support.V4.Widget;
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.Screens.Contractors;
using Kontur.Elba.Mobile.AndroidElba.Screens.Contractors.Adapters;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Documents
{
	/// <summary>
	/// The activity also listens to its own slide animation so it can hide the form only after the
	/// units overlay has finished animating. Handling screen size and orientation changes
	/// in-process keeps the overlay flags and field state across rotation.
	/// </summary>
	[InnerPageStyle]
	[Activity(
		WindowSoftInputMode = SoftInput.AdjustPan,
		ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation
	)]
	public class EditDocumentItemActivity
        : BaseElbaActivity<EditDocumentItemViewModel>, Animation.IAnimationListener
	{
        #region Fields

        private LabeledEditText nameLabeledEditText;
        private LabeledDecimalEditText countLabeledDecimalEditText;
        private LabeledEditText unitsLabeledEditText;
        private LabeledDecimalEditText discountLabeledDecimalEditText;
		private MoneyTextView discountSumTextView;
		private LabeledDecimalEditText priceLabeledDecimalEditText;
        private LabeledDecimalEditText sumLabeledDecimalEditText;
        private MoneyTextView ndsValueTextView;
        private View ndsBlock;
        private RadioButton noNDSRadioButton;
        private RadioButton nds0RadioButton;
        private RadioButton nds10RadioButton;
        private RadioButton nds18RadioButton;
        private RadioButton nds20RadioButton;
        private View deleteButtonBlock;
        private Button deleteButton;
        private ErrorView errorView;
        private NestedScrollView scrollView;
        private View recognitionErrorBlock;
        private TextView recognitionErrorText;

        /// <summary>
        /// One AutocompleteView serves both fields; the active adapter, hint and text are swapped
        /// in each time it is shown.
        /// </summary>
        private AutocompleteView autocompleteView;
        private NameAutocompleteListAdapter factureNameAdapter;
        private UnitAutocompleteListAdapter factureUnitsAdapter;

        /// <summary>
        /// Assigned in OnCreateOptionsMenu and toggled against each other, so that exactly one of
        /// the two is visible at a time.
        /// </summary>
        private IMenuItem saveMenu;
        private IMenuItem selectMenu;

        /// <summary>
        /// isAutocompleteShow is shared by both overlays and read by OnFocusAutocomplete and
        /// OnAnimationEnd; the two per-field flags tell which field the overlay is editing and
        /// drive OnOptionsItemSelected, OnBackPressed and ChangeTitleSelectMenu.
        /// </summary>
        private bool isShowAutocompleteName;
        private bool isShowAutocompleteUnits;
        private bool isAutocompleteShow;
        private QuasiEditLabeledArrowButton productTypeQuasiEditText;
        private View rnptBlock;
        private LabeledEditText rnptLabeledEditText;

        #endregion

        protected override int GetLayoutId()
		{
			return Resource.Layout.screen_edit_document_item;
		}

		protected override void OnActivityCreate()
		{
            // Used only as the discount input's upper bound below.
            const int MaxCountValue = 100;

            productTypeQuasiEditText = FindViewById<QuasiEditLabeledArrowButton>(Resource.Id.edit_document_item_product_type_button);
			recognitionErrorBlock = FindViewById(Resource.Id.edit_document_item_model_recognition_block);
			recognitionErrorText = FindViewById<TextView>(Resource.Id.edit_document_item_model_recognition_text);
			nameLabeledEditText = FindViewById<LabeledEditText>(Resource.Id.edit_document_item_name);
            scrollView = FindViewById<NestedScrollView>(Resource.Id.edit_document_item_scroll_view);
			countLabeledDecimalEditText = FindViewById<LabeledDecimalEditText>(Resource.Id.edit_document_item_count_input);
			// Quantity keeps up to four fraction digits, with trailing zeros trimmed on display.
			countLabeledDecimalEditText.FracDigits = 4;
			unitsLabeledEditText = FindViewById<LabeledEditText>(Resource.Id.edit_document_item_units);
            countLabeledDecimalEditText.TrimZeros = true;
            discountLabeledDecimalEditText = FindViewById<LabeledDecimalEditText>(Resource.Id.edit_document_item_discount_input);
            discountLabeledDecimalEditText.TrimZeros = true;
			discountSumTextView = FindViewById<MoneyTextView>(Resource.Id.edit_document_item_discount_sum);
            priceLabeledDecimalEditText = FindViewById<LabeledDecimalEditText>(Resource.Id.edit_document_item_price_input);
            sumLabeledDecimalEditText = FindViewById<LabeledDecimalEditText>(Resource.Id.edit_document_item_sum_input);
            ndsValueTextView = FindViewById<MoneyTextView>(Resource.Id.edit_document_item_nds_value);
			discountLabeledDecimalEditText.MaxSum = MaxCountValue;
            errorView = FindViewById<ErrorView>(Resource.Id.edit_document_item_error);
			deleteButton = FindViewById<Button>(Resource.Id.edit_document_item_delete_button);
            deleteButtonBlock = FindViewById(Resource.Id.edit_document_item_delete_block);
			ndsBlock = FindViewById(Resource.Id.edit_document_item_nds);
            noNDSRadioButton =
                FindViewById<RadioButton>(Resource.Id.edit_document_item_nds_block_nds_free);
            nds0RadioButton = FindViewById<RadioButton>(Resource.Id.edit_document_item_nds_block_nds0);
            nds10RadioButton = FindViewById<RadioButton>(Resource.Id.edit_document_item_nds_block_nds10);
            nds18RadioButton = FindViewById<RadioButton>(Resource.Id.edit_document_item_nds_block_nds18);
            nds20RadioButton = FindViewById<RadioButton>(Resource.Id.edit_document_item_nds_block_nds20);
            autocompleteView = FindViewById<AutocompleteView>(Resource.Id.edit_document_item_autocomplete);
            factureNameAdapter = new NameAutocompleteListAdapter(LayoutInflater);
            factureUnitsAdapter = new UnitAutocompleteListAdapter(LayoutInflater);
			nameLabeledEditText = FindViewById<LabeledEditText>(Resource.Id.edit_document_item_name);
			rnptBlock = FindViewById(Resource.Id.edit_document_item_rnpt_block);
			rnptLabeledEditText = FindViewById<LabeledEditText>(Resource.Id.edit_document_item_rnpt);
        }

        /// <summary>
        /// Opens or closes the overlay for the product name with no animation: the form is hidden
        /// while the overlay is visible and shown again when it closes. The overlay starts with the
        /// model's current name so the user edits rather than retypes it.
        /// </summary>
        private void ShowAutocompleteName(bool isShow)
        {
	        isAutocompleteShow = isShow;

            isShowAutocompleteName = isShow;

            autocompleteView.SetHint("Название");

            autocompleteView.SetAdapter(factureNameAdapter);

            autocompleteView.SetText(Model.ProductName);

            scrollView.Visibility = isAutocompleteShow ? ViewStates.Gone : ViewStates.Visible;

            autocompleteView.SetVisible(isAutocompleteShow);

            OnFocusAutocomplete();
        }

        /// <summary>
        /// Same as ShowAutocompleteName but for units, except that opening slides the form up first
        /// and the visibility swap happens later in OnAnimationEnd.
        /// </summary>
        private void ShowAutocompleteUnits(bool isShow)
        {
	        isAutocompleteShow = isShow;

            isShowAutocompleteUnits = isShow;

            autocompleteView.SetHint("Единицы измерения");

            autocompleteView.SetAdapter(factureUnitsAdapter);

            autocompleteView.SetText(Model.UnitName);

            var locationUnitsView = new int[2];
            unitsLabeledEditText.GetLocationOnScreen(locationUnitsView);
            // Distance that moves the form up so the units field's bottom edge reaches the top of
            // the screen; e.g. field top at y=600, height 120, top padding 10 gives -600+120+10 =
            // -470, a 470-pixel slide upward.
            var pot = - locationUnitsView[1] + unitsLabeledEditText.Height + unitsLabeledEditText.PaddingTop;

            if(isShow)
            { 
            // FillAfter keeps the form at its slid position until OnAnimationEnd hides it and
            // clears the animation.
            var movingAnimation = new TranslateAnimation(0.0f, 0, 0.0f, pot) {
	            Duration = 250,
	            FillAfter = true
            };
            movingAnimation.SetAnimationListener(this);
            scrollView.StartAnimation(movingAnimation);
            }
            else
            {
	            // Closing skips the animation; the form is left visible and the overlay hidden
	            // straight away.
	            scrollView.Visibility = ViewStates.Gone;
	            scrollView.Visibility = ViewStates.Visible;
	            autocompleteView.SetVisible(false);
            }

            OnFocusAutocomplete();
        }

        /// <summary>
        /// Moves focus and the soft keyboard to match the overlay state, then flips the save and
        /// select menu items; it dereferences both menu fields, so it relies on OnCreateOptionsMenu
        /// having run first.
        /// </summary>
        private void OnFocusAutocomplete()
        {
            if (isAutocompleteShow)
            {
                autocompleteView.Focus();
                UIHelpersAndroid.ShowKeyboard();
            }
            else
            {
                autocompleteView.ClearFocus();
                UIHelpersAndroid.HideKeyboard();
            }
            saveMenu.SetVisible(!isAutocompleteShow);
            selectMenu.SetVisible(isAutocompleteShow);
        }

        /// <summary>
        /// Focus on the name or units field opens the overlay rather than editing the field inline;
        /// the typed value only goes back to the model through a select-menu tap or an adapter
        /// click.
        /// </summary>
        public override void Bind(ModelBinder binder)
		{
            nameLabeledEditText.Focused += () => ShowAutocompleteName(true);

            unitsLabeledEditText.Focused += () => ShowAutocompleteUnits(true);

			#region InitAdapters

			// Hiding a suggestion re-runs the filter with the text currently typed, so the list
			// shown stays consistent with the query after the item is removed.
			factureNameAdapter.HideName += async (int position) => {
				await Model.HideItem(EditDocumentItemViewModel.FieldType.FactureName, factureNameAdapter.Items[position].Name);
				await Model.ChangeFilter(EditDocumentItemViewModel.FieldType.FactureName, autocompleteView.Text);
				factureNameAdapter.Items = Model.FactureNameItems;
			};

			factureUnitsAdapter.HideName += async (int position) => {
				await Model.HideItem(EditDocumentItemViewModel.FieldType.FactureUnits, factureUnitsAdapter.Items[position].Name);
                await Model.ChangeFilter(EditDocumentItemViewModel.FieldType.FactureUnits, autocompleteView.Text);
                factureUnitsAdapter.Items = Model.FactureUnits;
			};

			#endregion

			#region Bindings

			binder.Bind(() => factureNameAdapter.Items, () => Model.FactureNameItems);

            binder.Bind(() => factureUnitsAdapter.Items, () => Model.FactureUnits);

			// These two bindings are complementary, so exactly one of the 20% and 18% options is
			// visible for a given model.
			binder.Bind(() => nds20RadioButton.Visibility, () => Model.ShowNds20.ToVisible());
			binder.Bind(() => nds18RadioButton.Visibility, () => (!Model.ShowNds20).ToVisible());

			binder.Bind(() => nameLabeledEditText.Text, () => Model.ProductName);

            // Every keystroke in the overlay refilters whichever list is open; the select item is
            // enabled only while the text is non-empty.
            binder.BindAction(action =>
            {
                autocompleteView.OnTextChanged += action;
            }, async () =>
            {
                selectMenu.SetEnabled(autocompleteView.Text.Length > 0);
                // When the name overlay is not open the units filter is used, including the case
                // where neither overlay is open.
                await Model.ChangeFilter(isShowAutocompleteName ? EditDocumentItemViewModel.FieldType.FactureName : EditDocumentItemViewModel.FieldType.FactureUnits, 
                                         autocompleteView.Text).ContinueWith((x) =>
                {
                    // The continuation is not tied to the UI thread, so the menu title update is
                    // posted back to it.
                    RunOnUiThread(ChangeTitleSelectMenu);
                });
                return new NoActionResult();
            });

            // Picking a name suggestion closes the overlay before handing the item to the model;
            // the null second argument marks that no unit was picked.
            binder.BindAction<FactureNameAutocompleteItem>(action =>
            {
                factureNameAdapter.OnClick = action;
            }, data =>
            {
                ShowAutocompleteName(false);
                return Model.SelectItem(data, null);
            });

            // Mirror of the name case: the unit goes in the second argument and the name slot is
            // null.
            binder.BindAction<UnitsNameAutocompleteItem>(action =>
            {
                factureUnitsAdapter.OnClick = action;
            }, data =>
            {
                ShowAutocompleteUnits(false);
                return Model.SelectItem(null, data);
            });

            binder.Bind(() => recognitionErrorBlock.Visibility, () => Model.ShowRecognitionErrors.ToVisible());
			binder.Bind(() => recognitionErrorText.Text, () => Model.RecognitionErrorsText);

			binder.Bind(() => countLabeledDecimalEditText.Sum, () => Model.Quantity);

			binder.Bind(() => priceLabeledDecimalEditText.Sum, () => Model.Price);

			binder.Bind(() => sumLabeledDecimalEditText.Sum, () => Model.Sum);
			binder.Bind(() => sumLabeledDecimalEditText.Hint,
						() => Model.IsDocumentWithNds ?
						"Всего, с учетом НДС, " + MoneyHelpers.GetRubCurrencySumbol() :
						"Всего, " + MoneyHelpers.GetRubCurrencySumbol());

			binder.Bind(() => discountLabeledDecimalEditText.Sum, () => Model.Discount);
			// Once the discount input loses focus the model gets a chance to clear the discount.
			binder.BindAction(discountLabeledDecimalEditText.OnAfterLostFocus(), () => Model.ClearDiscount());

			binder.Bind(() => discountSumTextView.Sum, () => Model.DiscountSum);

			binder.Bind(() => discountLabeledDecimalEditText.Visibility, () => Model.ShowDiscountInput.ToVisible());
			binder.Bind(() => discountSumTextView.Visibility, () => Model.ShowDiscountLabel.ToVisible());

            binder.Bind(() => unitsLabeledEditText.Text, () => Model.UnitName);

			binder.Bind(() => productTypeQuasiEditText.Text, () =>  Model.ProductTypeText);
			binder.Bind(() => productTypeQuasiEditText.Visibility, () => Model.ShowProductType.ToVisible());
			binder.BindAction(productTypeQuasiEditText.OnClick(), () => Model.ChangeProductType());

            binder.Bind(() => ndsValueTextView.Sum, () => Model.NdsSum);
			binder.Bind(() => ndsValueTextView.Visibility, () => Model.ShowNdsLabel.ToVisible());
			binder.Bind(() => ndsBlock.Visibility, () => Model.IsDocumentWithNds.ToVisible());

			binder.Bind(() => noNDSRadioButton.Checked, () => Model.Nds == MobileNdsRate.FreeNDS);
			binder.Bind(() => nds0RadioButton.Checked, () => Model.Nds == MobileNdsRate.NDS0);
			binder.Bind(() => nds10RadioButton.Checked, () => Model.Nds == MobileNdsRate.NDS10);
			binder.Bind(() => nds18RadioButton.Checked, () => Model.Nds == MobileNdsRate.NDS18);
            binder.Bind(() => nds20RadioButton.Checked, () => Model.Nds == MobileNdsRate.NDS20);

			// Deleting only makes sense for an item that already exists, so the block is hidden
			// for new ones.
			binder.Bind(() => deleteButtonBlock.Visibility, () => (Model.IsNew == false).ToVisible());
            binder.BindAction(noNDSRadioButton.OnClick(), () => Model.ChangeNds(MobileNdsRate.FreeNDS));
            binder.BindAction(nds0RadioButton.OnClick(), () => Model.ChangeNds(MobileNdsRate.NDS0));
            binder.BindAction(nds10RadioButton.OnClick(), () => Model.ChangeNds(MobileNdsRate.NDS10));
            binder.BindAction(nds18RadioButton.OnClick(), () => Model.ChangeNds(MobileNdsRate.NDS18));
            binder.BindAction(nds20RadioButton.OnClick(), () => Model.ChangeNds(MobileNdsRate.NDS20));

			binder.Bind(()=> countLabeledDecimalEditText.WarningText, ()=> Model.QuantityWarningText);
			binder.Bind(()=> priceLabeledDecimalEditText.WarningText, ()=> Model.PriceWarningText);
			binder.Bind(()=> sumLabeledDecimalEditText.WarningText, ()=> Model.SumWarningText);
			binder.Bind(()=> nameLabeledEditText.WarningText, ()=> Model.NameWarningText);
			binder.Bind(() => discountLabeledDecimalEditText.WarningText, () => Model.DiscountWarningText);
			binder.Bind(()=> unitsLabeledEditText.WarningText, ()=> Model.UnitsWarningText);
			binder.Bind(() => productTypeQuasiEditText.WarningText, () => Model.ProductTypeWarning);

			// Save is wired to this activity's own event, raised from the menu handler rather than
			// from a view.
			binder.BindAction(action => OnSaveClick += action, () => Model.Save());
			binder.BindAction(deleteButton.OnClick(), () => Model.Delete());

			binder.Bind(() => rnptBlock.Visibility, () => Model.ShowRnpt.ToVisible());
			binder.Bind(() => rnptLabeledEditText.Text, () => Model.Rnpt);

            // New validation errors are shown and the form jumps to the top so the error view is
            // in sight; an empty list leaves the scroll position alone.
            Model.validation.updateErrorList += (list) =>
                {
                    errorView.Errors = list;
                    if (list.Any())
                        scrollView.ScrollTo(0, 0);
                };

		    #endregion
		}

        /// <summary>
        /// Starts with an empty handler so OnOptionsItemSelected can raise it without a null check.
        /// </summary>
        public event Action OnSaveClick = () => { };

        /// <summary>
        /// The select item commits the overlay text to whichever field it is editing and then
        /// closes the overlay.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
				case Resource.Id.menu_save:
				    OnSaveClick();
				    return true;
                case Resource.Id.menu_select:
                    if (isShowAutocompleteName)
                    {
                        try
                        {
                            // A single suggestion that matches the typed text ignoring case is
                            // treated as a pick, so the model gets the full item; e.g. typing
                            // "apple" with the one suggestion "Apple" selects that item, while two
                            // suggestions or no match store the raw text.
                            if (factureNameAdapter.ItemCount == 1 && factureNameAdapter.Items[0].Name.Equals(autocompleteView.Text, StringComparison.OrdinalIgnoreCase))
                            {
                                Model.SelectItem(factureNameAdapter.Items[0], null);
                            }
                            else
                            {
                                Model.ProductName = autocompleteView.Text;
                            }
                        }
                        catch (Exception)
                        {
                            // Any failure in the lookup or selection falls back to storing the
                            // typed text as the name.
                            Model.ProductName = autocompleteView.Text;
                        }
                        ShowAutocompleteName(false);
                    }
                    // Units have no exact-match shortcut; the typed text is always stored as is.
                    if (isShowAutocompleteUnits)
                    {
                        Model.UnitName = autocompleteView.Text;
                        ShowAutocompleteUnits(false);
                    }
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }
        
        /// <summary>
        /// The save title depends on whether the item is new; select starts hidden because no
        /// overlay is open when the menu is built.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.menu_save, menu);
            saveMenu = menu.FindItem(Resource.Id.menu_save);
            saveMenu.SetTitle(Model.IsNew ? "Добавить" : "Сохранить");

            selectMenu = menu.FindItem(Resource.Id.menu_select);
            selectMenu.SetVisible(false);

            return true;
        }

        /// <summary>
        /// When the filtered list is empty the select item takes the same title the save item uses
        /// for existing items, since tapping it will store the typed text; otherwise it reads as a
        /// choice from the list.
        /// </summary>
        private void ChangeTitleSelectMenu()
        {
            if (isShowAutocompleteName)
            {
                selectMenu.SetTitle(Model.FactureNameItems.IsEmpty() ? "Сохранить" : "Выбрать");
            }
            else
            {
                selectMenu.SetTitle(Model.FactureUnits.IsEmpty() ? "Сохранить" : "Выбрать");
            }
        }

        /// <summary>
        /// While an overlay is open, Back closes it and stays on the screen; only with no overlay
        /// open does it leave the activity.
        /// </summary>
        public override void OnBackPressed()
        {
            if(isShowAutocompleteName)
            {
                ShowAutocompleteName(false);
                return;
            }

            if (isShowAutocompleteUnits)
            {
                ShowAutocompleteUnits(false);
                return;
            }

            base.OnBackPressed();
        }

        /// <summary>
        /// Reached only after the units slide, since that is the only animation given this
        /// listener; it applies the visibility swap that ShowAutocompleteUnits deferred.
        /// </summary>
        public void OnAnimationEnd(Animation animation)
        {
            scrollView.Visibility = isAutocompleteShow ? ViewStates.Gone : ViewStates.Visible;
            // Clearing the animation drops the FillAfter offset, so the form returns to its normal
            // position the next time it is shown.
            scrollView.ClearAnimation();

            autocompleteView.SetVisible(isAutocompleteShow);
        }
        
        public void OnAnimationRepeat(Animation animation)
        {
            
        }

        public void OnAnimationStart(Animation animation)
        {
            
        }
    }
}
