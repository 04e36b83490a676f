/*
 * Shows an error page for the Szvm processing flow. The heading and body text are bound as HTML
 * with clickable links. The repeat button's label and the visibility of the bottom text block and
 * button come from model flags. A tap on the repeat block calls Model.BottomButtonClick.
 */
using System.Linq.Expressions;
using Android.App;
using Android.Content.PM;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Szvm;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Szvm
{
    [InnerPageStyle]
    [Activity(WindowSoftInputMode = SoftInput.AdjustResize, ConfigurationChanges = ConfigChanges.ScreenLayout | ConfigChanges.ScreenSize)]
    public class SzvmProcessingErrorModelActivity : BaseElbaActivity<SzvmProcessingErrorModel>
    {
        private SpecialTextView textViewBigErrorText;
        private SpecialTextView textViewBigErrorBottomText;
        private View viewBigErrorLinkRepeat;
        private TextView repeatButtonTextView;
        private View viewBigErrorBottomTextBlock;

        protected override int GetLayoutId()
        {
            return Resource.Layout.activity_szvm_error_model;
        }

        protected override void OnActivityCreate()
        {
            textViewBigErrorText = FindViewById<SpecialTextView>(Resource.Id.textViewBigErrorText);
            textViewBigErrorBottomText = FindViewById<SpecialTextView>(Resource.Id.textViewBigErrorBottomText);
            viewBigErrorLinkRepeat = FindViewById(Resource.Id.viewBigErrorLinkRepeat);
            viewBigErrorBottomTextBlock = FindViewById(Resource.Id.viewBigErrorBottomTextBlock);
            // The label sits inside the repeat block and is found by its own id in this activity's
            // layout.
            repeatButtonTextView = FindViewById<TextView>(Resource.Id.buttonWithTextTextView);
        }

        public override void Bind(ModelBinder binder)
        {
            // Without LinkMovementMethod, links inside the bound HTML would show as text but not
            // respond to taps.
            textViewBigErrorBottomText.MovementMethod = LinkMovementMethod.Instance;
            textViewBigErrorText.MovementMethod = LinkMovementMethod.Instance;

            binder.Bind(() => textViewBigErrorText.Html, () => Model.Heading);
            binder.Bind(() => textViewBigErrorBottomText.Html, () => Model.Text);
            binder.Bind(() => repeatButtonTextView.Text, () => Model.ButtonText);
            // Both visibilities follow independent model flags, so the bottom text and the button
            // can be shown or hidden separately.
            binder.Bind(() => viewBigErrorBottomTextBlock.Visibility, () => Model.ShowBottomText.ToVisible());
            binder.Bind(() => viewBigErrorLinkRepeat.Visibility, () => Model.ShowBottomButton.ToVisible());

            // The click is bound on the whole repeat block, not on its inner text view.
            binder.BindAction(viewBigErrorLinkRepeat.OnClick(), () => Model.BottomButtonClick());
        }
    }
}
