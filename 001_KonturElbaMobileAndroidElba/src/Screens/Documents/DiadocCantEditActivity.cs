/*
 * Shows a notice for a document that can't be edited here. Two text labels and the captions of
 * both buttons all come from the model, and the buttons call Model.GoToWeb and Model.CloseScreen.
 * Unlike the help screens it uses NavigationBarHidden. The view fields are set in
 * OnActivityCreate, and Bind needs them.
 */
using System.Linq.Expressions;
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;

using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Documents
{
    [Activity(
        WindowSoftInputMode = SoftInput.AdjustPan,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation
    )]
    [NavigationBarHidden]
    public class DiadocCantEditActivity : BaseElbaActivity<DiadocCantEditViewModel>
    {
        private Button gotoWebButton;
        private Button closeButton;
        private SpecialTextView text1SpecialTextView;
        private SpecialTextView text2SpecialTextView;

        /// <summary>
        /// Turns off the divider under the top toolbar, as DssErrorActivity also does.
        /// </summary>
        protected override bool ShowTopToolbarDivider => false;

        protected override int GetLayoutId() => Resource.Layout.activity_diadoc_cant_edit;

        protected override void OnActivityCreate()
        {
            gotoWebButton = FindViewById<Button>(Resource.Id.button_goto_web);
            closeButton = FindViewById<Button>(Resource.Id.button_close_screen);
            text1SpecialTextView = FindViewById<SpecialTextView>(Resource.Id.label_text1);
            text2SpecialTextView = FindViewById<SpecialTextView>(Resource.Id.label_text2);
        }

        public override void Bind(ModelBinder binder)
        {
            binder.Bind(() => text1SpecialTextView.Text, () => Model.Text1);
            binder.Bind(() => text2SpecialTextView.Text, () => Model.Text2);
            binder.Bind(() => gotoWebButton.Text, () => Model.GoToWebButtonTitle);
            binder.Bind(() => closeButton.Text, () => Model.CloseScreenButtonTitle);

            binder.BindAction(gotoWebButton.OnClick(), () => Model.GoToWeb());
            // Closing is left entirely to Model.CloseScreen; the activity itself never calls
            // Finish.
            binder.BindAction(closeButton.OnClick(), () => Model.CloseScreen());
        }
    }
}
