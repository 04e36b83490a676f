/*
 * Shows one help page whose only interactive view is the save-link button, which calls
 * Model.SaveLink when tapped. The button is found in OnActivityCreate, and it must be set before
 * Bind runs.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using System.Linq.Expressions;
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
    public class DssHelpForgotKeyActivity : BaseElbaActivity<DssHelpForgotKeyViewModel>
    {
        private Button saveLinkButton;

        protected override int GetLayoutId() => Resource.Layout.activity_dss_help_forgot_key;

        protected override void OnActivityCreate()
        {
            // The same id, with its double underscore, is used for the save-link buttons of the
            // other help screens.
            saveLinkButton = FindViewById<Button>(Resource.Id.button__save_link);
        }

        public override void Bind(ModelBinder binder)
        {
            binder.BindAction(saveLinkButton.OnClick(), () => Model.SaveLink());
        }
    }
}
