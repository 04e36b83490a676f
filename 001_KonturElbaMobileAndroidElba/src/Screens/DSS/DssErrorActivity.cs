/*
 * Shows an error page for the failure state held by the view model. The title, the HTML message
 * and the close-button caption come from the model through the binder, and the close button calls
 * Model.Complete. The picture and its size are chosen from Model.State. OnActivityCreate caches
 * the views that Bind and SetErrorImage later use, so it has to run before Bind. The class is
 * abstract and generic, so each concrete screen supplies its own DssErrorViewModel subtype.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using System.Linq.Expressions;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.DSS;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.DSS
{
    [Activity(
        WindowSoftInputMode = SoftInput.AdjustPan,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation
    )]
    [NavigationBarWhite]
    public abstract class DssErrorActivity<T> : BaseElbaActivity<T> where T : DssErrorViewModel
    {
        private ImageView imageViewError;
        private SpecialTextView titleSpecialTextView;
        private SpecialTextView textSpecialTextView;
        private Button completeButton;

        protected override bool ShowTopToolbarDivider => false;

        protected override int GetLayoutId() => Resource.Layout.activity_dss_help_error;

        protected override void OnActivityCreate()
        {
            imageViewError = FindViewById<ImageView>(Resource.Id.imageViewError);
            titleSpecialTextView = FindViewById<SpecialTextView>(Resource.Id.txtTitlePage);
            textSpecialTextView = FindViewById<SpecialTextView>(Resource.Id.textPage);
            completeButton = FindViewById<Button>(Resource.Id.button_close);
        }

        public override void Bind(ModelBinder binder)
        {
            binder.Bind(() => titleSpecialTextView.Text, () => Model.MessageTitle);
            // The message goes through the textSpecialTextViewHtml property rather than straight
            // to the view, so the binder writes it with SetHtmlWithLinks instead of setting plain
            // Text.
            binder.Bind(() => textSpecialTextViewHtml, () => Model.Message);
            binder.Bind(() => completeButton.Text, () => Model.CloseButtonText);

            binder.BindAction(completeButton.OnClick(), () => Model.Complete());

            // State is read once here and is not bound, so the image matches the state as it was
            // when Bind ran.
            SetErrorImage(Model.State);
        }

        /// <summary>
        /// Maps a state to a drawable and its size in dp. CantGetContextTypePass and
        /// CantConnectCryptoProvider share cert_error at 160 by 160, and any unlisted state falls
        /// through to error_page, also at 160 by 160. For example, CantGetContextTypeBackground
        /// gives cert_error_badger at 264 by 148.
        /// </summary>
        private void SetErrorImage(DssErrorState value)
        {
            int imageResourceId;
            int imageWidthDp;
            int imageHeightDp;
            switch (value)
            {
                case DssErrorState.CantGetContextTypePass:
                case DssErrorState.CantConnectCryptoProvider:
                    (imageResourceId, imageWidthDp, imageHeightDp) = (Resource.Drawable.cert_error, 160, 160);
                    break;
                case DssErrorState.CantGetContextTypeBackground:
                    (imageResourceId, imageWidthDp, imageHeightDp) = (Resource.Drawable.cert_error_badger, 264, 148);
                    break;
                case DssErrorState.CantGetContextTypeApp2App:
                    (imageResourceId, imageWidthDp, imageHeightDp) = (Resource.Drawable.cert_error_doc, 264, 165);
                    break;
                default:
                    (imageResourceId, imageWidthDp, imageHeightDp) = (Resource.Drawable.error_page, 160, 160);
                    break;
            }

            imageViewError.SetImageResource(imageResourceId);

            // If the view has no layout params yet, the image is still set but keeps its size from
            // the layout. Assigning the params back is what makes Android apply the new width and
            // height.
            if (imageViewError.LayoutParameters is { } layoutParams)
            {
                layoutParams.Width = imageWidthDp.ConvertDpToPixels();
                layoutParams.Height = imageHeightDp.ConvertDpToPixels();
                imageViewError.LayoutParameters = layoutParams;
            }
        }

        private string textSpecialTextViewHtml
        {
            get => textSpecialTextView.Html;
            set => textSpecialTextView.SetHtmlWithLinks(value);
        }
    }
}
