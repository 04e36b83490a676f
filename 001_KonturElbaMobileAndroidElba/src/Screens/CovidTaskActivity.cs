/*
 * Shows a screen asking whether the user's business is in an industry hit by the coronavirus. It
 * fills the explanatory text with a link, ties each of two radio buttons to its own model flag and
 * enables the completion button from the model. Taps on the text and the button are passed to the
 * model.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.SelfInsurance;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens
{
    [InnerPageStyle]
    [Activity(WindowSoftInputMode = SoftInput.AdjustPan, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class CovidTaskActivity : BaseElbaActivity<CovidTaskViewModel>
    {
        private SpecialTextView textSpecialTextView;
        private RadioButton isSufferedRadioButton;
        private RadioButton isNotSufferedRadioButton;
        private Button completeButton;

        protected override int GetLayoutId() => Resource.Layout.activity_covid_task;

        protected override void OnActivityCreate()
        {
            textSpecialTextView = FindViewById<SpecialTextView>(Resource.Id.text_SpecialTextView);
            isSufferedRadioButton = FindViewById<RadioButton>(Resource.Id.sufferRadioButton);
            isNotSufferedRadioButton = FindViewById<RadioButton>(Resource.Id.noSuffreRadioButton);
            completeButton = FindViewById<Button>(Resource.Id.completeButton);
            FindViewById<SpecialTextView>(Resource.Id.covidTaskTitle_TextView).SetRobotoMedium();
        }

        public override void Bind(ModelBinder binder)
        {
            // The non-breaking spaces keep short words on the same line as the word that follows
            // them.
            textSpecialTextView.SetHtmlWithLinks(
                "Если ваш бизнес относится к\u00A0пострадавшим от\u00A0коронавируса отраслям, Эльба применит к\u00A0налогами и\u00A0взносам антикризисные меры. Если не\u00A0относится — рассчитает всё как\u00A0обычно. Проверьте себя в\u00A0<a href='#'>нашей статье.</a>");

            // A tap anywhere on the text view, not only on the linked words, opens the model's
            // help link.
            binder.BindAction(textSpecialTextView.OnClick(), () => Model.GoToHelpLink());
            // Each radio button has its own model flag, so which one is checked comes from the
            // model's two values.
            binder.Bind(() => isSufferedRadioButton.Checked, () => Model.IsSuffered);
            binder.Bind(() => isNotSufferedRadioButton.Checked, () => Model.IsNotSuffered);
            // The completion button stays disabled until the model allows saving.
            binder.Bind(() => completeButton.Enabled, () => Model.SaveButtonEnabled);
            binder.BindAction(completeButton.OnClick(), () => Model.Save());
        }
    }
}
