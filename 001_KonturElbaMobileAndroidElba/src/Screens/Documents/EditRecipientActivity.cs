/*
 * Lets the user pick a recipient email from a filtered list or type one, and optionally add a new
 * contact with name, post and phone. Bind ties the text fields, the add-to-contacts switch and the
 * visibility of the contact block and suggestion list to the view model. It also wires a
 * RecyclerView whose row taps select that recipient's email. The Select menu item's title and
 * enabled state go through properties that do nothing while the menu is absent, so
 * OnCreateOptionsMenu copies the current model values once the item exists. After the first
 * scatter the email field is focused with its text selected.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.Infrastructure;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Mobile.AndroidElba.Screens.Documents.Adapters;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Documents
{
    [InnerPageStyle]
    [Activity(WindowSoftInputMode = SoftInput.AdjustResize, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class EditRecipientActivity : BaseElbaActivity<EditRecipientViewModel>
    {
        /// <summary>
        /// Starts as an empty delegate, so OnOptionsItemSelected can invoke it without a null
        /// check.
        /// </summary>
        public event Action OnSelectClick = delegate {  };
        /// <summary>
        /// Until the menu is created the getter reports enabled and the setter does nothing.
        /// SelectButtonText behaves the same way and returns null.
        /// </summary>
        bool SelectButtonIsEnabled { get => selectMenu == null || selectMenu.IsEnabled; set => selectMenu?.SetEnabled(value); }
        string SelectButtonText { get => selectMenu?.TitleFormatted?.ToString(); set => selectMenu?.SetTitle(value); }
        LabeledEditText nameLabeledEditText;
        LabeledEditText representativePostLabeledEditText;
        LabeledEditText phoneLabeledEditText;
        LabeledEditText emailLabeledEditText;
        LinearLayout newContactLayout;
        SwitchCompat addToContractorSwitch;
        RecyclerView recyclerView;
        IMenuItem selectMenu;
        EditRecipientEmailListAdapter adapter;

        protected override void OnActivityCreate()
        {
            nameLabeledEditText = FindViewById<LabeledEditText>(Resource.Id.nameLabeledEdittext);
            representativePostLabeledEditText = FindViewById<LabeledEditText>(Resource.Id.representativePostLabeledEdittext);
            phoneLabeledEditText = FindViewById<LabeledEditText>(Resource.Id.phoneLabeledEdittext);
            emailLabeledEditText = FindViewById<LabeledEditText>(Resource.Id.email_labeled_edittext);
            newContactLayout = FindViewById<LinearLayout>(Resource.Id.newContactLayout);
            addToContractorSwitch = FindViewById<SwitchCompat>(Resource.Id.addToContractorSwitch);
            recyclerView = FindViewById<RecyclerView>(Resource.Id.recipient_list);
            emailLabeledEditText.ErrorText = "Проверьте, что ввели почту правильно";
        }

        protected override int GetLayoutId()
        {
            return Resource.Layout.edit_recipient_activity;
        }

        public override void Bind(ModelBinder binder)
        {
            binder.Bind(() => nameLabeledEditText.Text, () => Model.NewContactName);
            binder.Bind(() => representativePostLabeledEditText.Text, () => Model.NewContactRepresentativePost);
            binder.Bind(() => phoneLabeledEditText.Text, () => Model.NewContactPhone);
            binder.Bind(() => emailLabeledEditText.Text, () => Model.EmailAddress);
            // Besides the value binding above, every text change in the email field also notifies
            // the model.
            binder.BindAction(emailLabeledEditText.OnTextChange(), () => Model.EmailLabeledEditTextChanged());
            binder.BindAction(action => OnSelectClick += action, () => Model.SelectEnteredEmailAddress());
            binder.Bind(() => SelectButtonIsEnabled, () => Model.SelectEnabled);
            binder.Bind(() => SelectButtonText, () => Model.SelectButtonText);

            binder.Bind(() => newContactLayout.Visibility, () => Model.AddToContactsChecked.ToVisible());
            binder.Bind(() => addToContractorSwitch.Visibility, () => Model.AllowAddToContacts.ToVisible());
            binder.Bind(() => addToContractorSwitch.Checked, () => Model.AddToContacts);

            binder.Bind(() => recyclerView.Visibility, () => Model.ShowFilteredRecipients.ToVisible());
            // Built during Bind because it takes Model.FilteredRecipientsListSource.
            adapter = new EditRecipientEmailListAdapter(this, Model.FilteredRecipientsListSource);


            recyclerView.SetLayoutManager(new PreloadLinearLayoutManager(this));
            recyclerView.SetAdapter(adapter);
            var dividerItemDecoration = new DividerItemDecoration(this, DividerItemDecoration.Vertical);
            dividerItemDecoration.SetDrawable(
            this.Resources.GetDrawableCrossplatform(Resource.Drawable.elba_line_divider_black_8dp,
                Theme));
            recyclerView.AddItemDecoration(dividerItemDecoration);
            // Any scroll of the suggestion list clears focus from the current field and hides the
            // soft keyboard.
            recyclerView.AddOnScrollListener(new OnScrollListenerAction(() =>
            {
                CurrentFocus?.ClearFocus();
                UIHelpersAndroid.HideKeyboard();
            }));
            // A tapped row reaches the model only as its email address.
            binder.BindAction<EditRecipientViewModel.Recipient>(action => adapter.OnClick = action, data => Model.SelectRecipient(data.Email));
            // Captured by the handler below, so the focus and select-all happen on the first
            // AfterScatter only. Later scatters leave the cursor where the user put it.
            bool emailLabeledEditTextFocused = false;
            binder.AfterScatter += () =>
            {
                if (!emailLabeledEditTextFocused)
                {
                    emailLabeledEditText.Focus();
                    emailLabeledEditText.SelectAll();
                }
                emailLabeledEditTextFocused = true;
            };

        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.select_only, menu);
            selectMenu = menu.FindItem(Resource.Id.item_select);
            // Bindings that ran before the menu existed had no item to update, so the current
            // model values are pushed here.
            SelectButtonText = Model.SelectButtonText;
            SelectButtonIsEnabled = Model.SelectEnabled;
            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.item_select)
            {
                OnSelectClick();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}
