/*
 * Base screen for e-mailing documents. OnActivityCreate finds the views, attaches the recipients
 * adapter and sets the field hints, and Bind ties each view to a BaseSendViaEmailViewModel
 * property or action. The recipients list, its edit and delete taps and the two add buttons all
 * pass the recipient's e-mail string to the model. Sending itself is left entirely to the model's
 * Send.
 */
using Android.App;
using Android.Content.PM;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.Screens.Documents.Adapters;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Documents
{
    /// <summary>
    /// Shared screen for sending documents by e-mail: recipients, subject, message and signature,
    /// the stamp and QR code switches, and the send button; TModel says what is sent.
    /// </summary>
    [InnerPageStyle]
    [Activity(WindowSoftInputMode = SoftInput.AdjustResize, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public abstract class BaseSendViaEmailActivity<TModel> : BaseElbaActivity<TModel> where TModel : BaseSendViaEmailViewModel
    {
        private SpecialTextView documentsCountTextView;
        private SpecialTextView fromTextView;
        private QuasiList recipientsQuasiList;
        /// <summary>
        /// Created in OnActivityCreate and kept, because Bind subscribes to its Clicked and
        /// DeleteClick events.
        /// </summary>
        private RecipientsQuasiListAdapter recipientsAdapter;
        private QuasiEditLabeledArrowButton addRecipientFakeButton;
        private Button addRecipientButton;
        private LabeledEditText subjectLabeledEditText;
        private LabeledEditText messageBodyLabeledEditText;
        private LabeledEditText messageSignatureLabeledEditText;
        private SwitchCompat withStampsAndSignsSwitch;
        private SwitchCompat withQrCodeSwitch;
        private Button sendButton;

        protected override int GetLayoutId() => Resource.Layout.activity_send_via_email;

        protected override void OnActivityCreate()
        {
            documentsCountTextView = FindViewById<SpecialTextView>(Resource.Id.sendViaEmailDocumentsCountTextView);
            fromTextView = FindViewById<SpecialTextView>(Resource.Id.sendViaEmailFromTextView);
            recipientsQuasiList = FindViewById<QuasiList>(Resource.Id.sendViaEmailRecipientsQuasiList);
            // The adapter builds its rows with the activity's LayoutInflater.
            recipientsAdapter = new RecipientsQuasiListAdapter(LayoutInflater);
            // Attached here, so the items bound to the list are drawn by this adapter.
            recipientsQuasiList.Adapter = recipientsAdapter;
            addRecipientFakeButton = FindViewById<QuasiEditLabeledArrowButton>(Resource.Id.sendViaEmailAddRecipientFakeButton);
            addRecipientButton = FindViewById<Button>(Resource.Id.sendViaEmailAddRecipientButton);
            subjectLabeledEditText = FindViewById<LabeledEditText>(Resource.Id.sendViaEmailSubjectLabeledEditText);
            messageBodyLabeledEditText = FindViewById<LabeledEditText>(Resource.Id.sendViaEmailMessageBodyLabeledEditText);
            messageSignatureLabeledEditText = FindViewById<LabeledEditText>(Resource.Id.sendViaEmailMessageSignatureLabeledEditText);
            withStampsAndSignsSwitch = FindViewById<SwitchCompat>(Resource.Id.sendViaEmailWithStampsAndSignsSwitch);
            withQrCodeSwitch = FindViewById<SwitchCompat>(Resource.Id.sendViaEmailWithQrCodeSwitch);
            sendButton = FindViewById<Button>(Resource.Id.sendViaEmailSendButton);

            // The four hints are fixed here for every screen built on this base.
            addRecipientFakeButton.Hint = "Кому";
            subjectLabeledEditText.Hint = "Тема письма";
            messageBodyLabeledEditText.Hint = "Текст письма";
            messageSignatureLabeledEditText.Hint = "Подпись";
        }

        public override void Bind(ModelBinder binder)
        {
            binder.Bind(() => documentsCountTextView.Text, () => Model.DocumentsCountText);
            // The count line is hidden when the model gives no text for it.
            binder.Bind(() => documentsCountTextView.Visibility, () => (Model.DocumentsCountText != null).ToVisible());
            binder.Bind(() => fromTextView.Text, () => Model.FromEmail);

            // A tap on a recipient opens it for editing; its delete button takes it off the list.
            binder.Bind(() => recipientsQuasiList.Items, () => Model.RecipientEmails);
            // Both adapter events pass the e-mail of the tapped recipient, which goes to the model
            // unchanged.
            binder.BindAction<string>(action => recipientsAdapter.Clicked += action, email => Model.EditRecipient(email));
            binder.BindAction<string>(action => recipientsAdapter.DeleteClick += action, email => Model.DeleteRecipient(email));

            // With no recipients yet the empty field stands in their place and carries the error
            // of the missing address.
            binder.Bind(() => addRecipientFakeButton.Text, () => Model.AddRecipientFakeButtonValidationDummy);
            // Both add buttons call AddRecipient; the model's flags decide which of them is
            // visible.
            binder.Bind(() => addRecipientFakeButton.Visibility, () => Model.AddRecipientFakeButtonVisible.ToVisible());
            binder.BindAction(addRecipientFakeButton.OnClick(), () => Model.AddRecipient());
            binder.Bind(() => addRecipientButton.Visibility, () => Model.AddRecipientButtonVisible.ToVisible());
            binder.BindAction(addRecipientButton.OnClick(), () => Model.AddRecipient());

            binder.Bind(() => subjectLabeledEditText.Text, () => Model.Subject);
            binder.Bind(() => messageBodyLabeledEditText.Text, () => Model.MessageBody);
            binder.Bind(() => messageSignatureLabeledEditText.Text, () => Model.MessageSignature);
            binder.Bind(() => withStampsAndSignsSwitch.Checked, () => Model.WithStampsAndSigns);
            binder.Bind(() => withQrCodeSwitch.Checked, () => Model.WithQrCode);

            binder.BindAction(sendButton.OnClick(), () => Model.Send());
        }
    }
}
