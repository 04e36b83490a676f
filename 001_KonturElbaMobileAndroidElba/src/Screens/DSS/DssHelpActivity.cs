/*
 * Shows a menu of three help topics, and each button forwards its click to a view model method.
 * OnActivityCreate finds and styles the buttons, and Bind then attaches the clicks, so Bind
 * depends on the fields that OnActivityCreate sets.
 */
using System.Linq.Expressions;
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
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
    public class DssHelpActivity : BaseElbaActivity<DssHelpViewModel>
    {
        private LabeledArrowButton noApplicationButton;
        private LabeledArrowButton noOperationButton;
        private LabeledArrowButton forgotKeyButton;

        protected override int GetLayoutId() => Resource.Layout.activity_dss_help;

        protected override void OnActivityCreate()
        {
            noApplicationButton = FindViewById<LabeledArrowButton>(Resource.Id.button_no_application);
            noOperationButton = FindViewById<LabeledArrowButton>(Resource.Id.button_no_operation);
            forgotKeyButton = FindViewById<LabeledArrowButton>(Resource.Id.button_forgot_key);

            // One color object is fetched once, using the first button's context, and is assigned
            // as the hint color of all three buttons.
            var fontRedColor = UIHelpersAndroid.GetColorObjectCrossplatform(noApplicationButton.Context, Resource.Color.RedOrange);
            noApplicationButton.HintColor = fontRedColor;
            noOperationButton.HintColor = fontRedColor;
            forgotKeyButton.HintColor = fontRedColor;

            // Only this button's caption is allowed to wrap onto several lines; the other two keep
            // their default.
            noOperationButton.TurnOnMultilineCaption();
        }

        public override void Bind(ModelBinder binder)
        {
            // There are only action bindings here with no value bindings, so the screen shows no
            // model data and just forwards clicks.
            binder.BindAction(noApplicationButton.OnClick(), () => Model.GoToNoApplication());
            binder.BindAction(noOperationButton.OnClick(), () => Model.GoToNoOperation());
            binder.BindAction(forgotKeyButton.OnClick(), () => Model.GoToForgotKey());
        }
    }
}
