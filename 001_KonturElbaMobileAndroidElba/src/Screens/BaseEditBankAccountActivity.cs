/*
 * Base screen for editing a bank account: it finds the shared form views, binds each one to the
 * model, and turns the save menu item into a call to Model.Save. Subclasses supply the model type
 * and may show the integration blocks, which start hidden. Bind reads the views found in
 * OnActivityCreate, so it relies on that having run first. Validation results reach the screen
 * through the model's error-list callback.
 */
using System;
using System.Collections.Generic;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.Core.Business;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens
{
	public abstract class BaseEditBankAccountActivity<TModel> : BaseElbaActivity<TModel> where TModel : EditBankAccountBaseViewModel
	{
		private ErrorView errorView;
		private SpecialTextView cantDeleteBankAccountTextView;
		private Button deleteButton;
		private SwitchCompat closedSwitch;
		private SwitchCompat defaultSwitch;
		/// <summary>
		/// Protected so that subclasses can bind or restyle the bank picker and the account number
		/// themselves.
		/// </summary>
		protected QuasiEditLabeledArrowButton bankQuasiEditLabeledArrowButton;
		private LabeledEditText commentInput;
		protected BankAccountNumberEditText accountNumber;
		private View deleteBlock;
		private QuasiEditLabeledArrowButton taxSchemeQuasiEditLabeledArrowButton;
		/// <summary>
		/// These three are left for subclasses; the base class only finds the blocks and hides
		/// them.
		/// </summary>
		protected SpecialTextView canBeIntegratedLink;
		protected View integratedBlock;
		protected View canBeIntegratedBlock;

		protected override int GetLayoutId() => Resource.Layout.activity_edit_bank_account;

		public override void Bind(ModelBinder binder)
		{
			binder.Bind(() => accountNumber.Number, () => Model.BankAccountNumber);
			binder.Bind(() => commentInput.Text, () => Model.Comment);
			binder.Bind(() => bankQuasiEditLabeledArrowButton.Text, () => Model.BankName);
			binder.Bind(() => defaultSwitch.Checked, () => Model.IsDefault);
			binder.Bind(() => closedSwitch.Checked, () => Model.IsClosed);
			binder.Bind(() => cantDeleteBankAccountTextView.Visibility, () => Model.ShowCantDeleteBlock.ToVisible());
			binder.Bind(() => cantDeleteBankAccountTextView.Text, () => Model.CantDeleteText);
			binder.Bind(() => deleteBlock.Visibility, () => Model.CanDelete.ToVisible());

			// The save menu item has no view event of its own, so OnSaveClick is exposed as the
			// event and Model.Save runs whenever it is raised.
			binder.BindAction(action => OnSaveClick += action, () => Model.Save());
			binder.BindAction(deleteButton.OnClick(), () => Model.Delete());
			binder.BindAction(bankQuasiEditLabeledArrowButton.OnClick(), () => Model.ChangeBank());
			// Runs the model's comment trimming once the field loses focus, not on every
			// keystroke.
			binder.BindAction(commentInput.OnAfterLostFocus(), () => Model.CommentTrimOnLostFocus());

			binder.Bind(() => taxSchemeQuasiEditLabeledArrowButton.IsVisible, () => Model.ShowPaymentsTaxScheme);
			binder.Bind(() => taxSchemeQuasiEditLabeledArrowButton.Text, () => Model.PaymentsTaxSchemeTitle);
			binder.BindAction(taxSchemeQuasiEditLabeledArrowButton.OnClick(), () => Model.ChangePaymentsTaxScheme());

			// Every list the validation raises replaces the errors shown in errorView.
			Model.validation.updateErrorList += (List<string> list) => errorView.Errors = list;
		}

		protected override void OnActivityCreate()
		{
			deleteBlock = FindViewById(Resource.Id.deleteBlock);
			errorView = FindViewById<ErrorView>(Resource.Id.errorView);
			cantDeleteBankAccountTextView = FindViewById<SpecialTextView>(Resource.Id.cantDeleteBankAccountTextView);
			deleteButton = FindViewById<Button>(Resource.Id.deleteButton);
			closedSwitch = FindViewById<SwitchCompat>(Resource.Id.closedSwitch);
			defaultSwitch = FindViewById<SwitchCompat>(Resource.Id.defaultSwitch);
			bankQuasiEditLabeledArrowButton = FindViewById<QuasiEditLabeledArrowButton>(Resource.Id.bankQuasiEditLabeledArrowButton);
			commentInput = FindViewById<LabeledEditText>(Resource.Id.commentInput);
			accountNumber = FindViewById<BankAccountNumberEditText>(Resource.Id.accountNumber);
			taxSchemeQuasiEditLabeledArrowButton = FindViewById<QuasiEditLabeledArrowButton>(Resource.Id.taxSchemeQuasiEditLabeledArrowButton);
			canBeIntegratedLink = FindViewById<SpecialTextView>(Resource.Id.canBeIntegratedLink);
			integratedBlock = FindViewById(Resource.Id.integratedBlock);
			// Both integration blocks start hidden, and subclasses decide whether to show them.
			integratedBlock.SetVisibility(ViewStates.Gone);
			canBeIntegratedBlock = FindViewById(Resource.Id.canBeIntegratedBlock);
			canBeIntegratedBlock.SetVisibility(ViewStates.Gone);
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.bank_account_menu, menu);
			// The label reads as add for a new account and as save for an existing one.
			menu.FindItem(Resource.Id.action_save_bank_account).SetTitle(Model.IsNewAccount ? "Добавить" : "Сохранить");
			return true;
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			if (item.ItemId == Resource.Id.action_save_bank_account)
			{
				// Raises the event that Bind wired to Model.Save.
				OnSaveClick();
				return true;
			}
			return base.OnOptionsItemSelected(item);
		}

		/// <summary>
		/// Starts with an empty handler, so raising it never fails even before Bind has subscribed
		/// anything.
		/// </summary>
		public event Action OnSaveClick = () => { };
	}
}
