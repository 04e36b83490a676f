/*
 * Lets the user pick share options with two switches, then send the document by email, link, PDF
 * or document file, each through a view model method. The visibility of the switches, the QR
 * subtitle, and the link button with its divider is driven by model flags. The view model also
 * gets a ReloadView callback that calls the binder's ScatterOnUiThread. OnActivityCreate must find
 * the views before Bind uses them, and OnStart asks the model to refresh the QR block on every
 * start after the first.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using System.Linq.Expressions;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Java.Lang;
using Android.Support.V7.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Documents
{
    [Activity(
        WindowSoftInputMode = SoftInput.AdjustPan,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation
    )]
    [InnerPageStyle]
    public class DocumentShareActivity : BaseElbaActivity<DocumentShareViewModel>
    {
        private SwitchCompat withStampsAndSignsSwitch;
        private SwitchCompat withQrCodeSwitch;
        private SpecialTextView withQrCodeSubtitle;
        private LabeledArrowButton sendViaEmailButton;
        private LabeledArrowButton sendDocButton;
        private View sendLinkButtonDivider;
        private LabeledArrowButton sendPdfButton;
        private LabeledArrowButton sendLinkButton;
        /// <summary>
        /// Stays false until the first OnStart and then reads as "has already started once".
        /// Because ConfigurationChanges covers screen size and orientation, rotating the device
        /// does not recreate the activity, so the flag survives the rotation.
        /// </summary>
        bool isFirstAppeared = false;
        
        public override void Bind(ModelBinder binder)
        {
            // The lambda captures this binder, so a ReloadView call from the model after Bind
            // reaches the same binder instance.
            Model.ReloadView = () => binder.ScatterOnUiThread();

            binder.Bind(() => withStampsAndSignsSwitch.Visibility, () => Model.ShowWithStampsAndSigns.ToVisible());
            binder.Bind(() => withStampsAndSignsSwitch.Checked, () => Model.WithStampsAndSigns);
            binder.Bind(() => withStampsAndSignsSwitch.Text, () => Model.WithStampsAndSignsName);

            // The subtitle and the QR switch both follow ShowWithQrCode, so they show and hide
            // together.
            binder.Bind(() => withQrCodeSubtitle.Visibility, () => Model.ShowWithQrCode.ToVisible());
            binder.Bind(() => withQrCodeSubtitle.Html, () => Model.WithQrCodeSubtitleText);
            binder.BindAction(withQrCodeSubtitle.OnClick(), () => Model.WithQrCodeSubtitleClick());

            binder.Bind(() => withQrCodeSwitch.Visibility, () => Model.ShowWithQrCode.ToVisible());
            binder.Bind(() => withQrCodeSwitch.Enabled, () => Model.WithQrCodeEnabled);
            binder.Bind(() => withQrCodeSwitch.Checked, () => Model.WithQrCode);
            binder.Bind(() => withQrCodeSwitch.Text, () => Model.WithQrCodeName);

            // The link button and its divider share IsSingleItem, so the divider never remains on
            // its own when the button is hidden.
            binder.Bind(() => sendLinkButton.Visibility, () => Model.IsSingleItem.ToVisible());
            binder.Bind(() => sendLinkButtonDivider.Visibility, () => Model.IsSingleItem.ToVisible());

            binder.BindAction(sendViaEmailButton.OnClick(), Model.SendViaEmail);
            binder.BindAction(sendLinkButton.OnClick(), Model.SendLinkAsync);
            binder.BindAction(sendPdfButton.OnClick(), Model.SendPdfAsync);
            binder.BindAction(sendDocButton.OnClick(), Model.SendDocAsync);
        }

        protected override int GetLayoutId() => Resource.Layout.activity_document_share;

        protected override void OnActivityCreate()
        {
            withStampsAndSignsSwitch = FindViewById<SwitchCompat>(Resource.Id.with_stamps_and_signs_switch);
            withQrCodeSwitch = FindViewById<SwitchCompat>(Resource.Id.with_qr_code_switch);
            withQrCodeSubtitle = FindViewById<SpecialTextView>(Resource.Id.with_qr_code_subtitle);
            sendViaEmailButton = FindViewById<LabeledArrowButton>(Resource.Id.button_send_via_email);
            sendPdfButton = FindViewById<LabeledArrowButton>(Resource.Id.button_send_via_pdf);
            sendLinkButton = FindViewById<LabeledArrowButton>(Resource.Id.button_send_via_link);
            sendDocButton = FindViewById<LabeledArrowButton>(Resource.Id.button_send_via_doc);
            sendLinkButtonDivider = FindViewById(Resource.Id.divider_send_via_link);
        }

        protected override void OnStart()
        {
            base.OnStart();
            // The first start only sets the flag. Each later start, such as coming back after the
            // activity was stopped, calls UpdateWithQrCodeBlock with null.
            if (isFirstAppeared)
            {
                Model.UpdateWithQrCodeBlock(null);
            }
            else
            {
                isFirstAppeared = true;
            }
        }
    }
}
