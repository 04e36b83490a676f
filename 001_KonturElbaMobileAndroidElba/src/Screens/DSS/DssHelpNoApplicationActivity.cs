/*
 * Shows help for a missing application with two buttons. One takes its caption from
 * Model.DownloadApplicationText and calls Model.DownloadApplication; the other is a save-link
 * button that calls Model.SaveLink. The views are found in OnActivityCreate, which has to run
 * before Bind dereferences them.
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
    public class DssHelpNoApplicationActivity : BaseElbaActivity<DssHelpNoApplicationViewModel>
    {
        private Button downloadApplicationButton;
        private Button saveLinkButton;

        protected override int GetLayoutId() => Resource.Layout.activity_dss_help_no_application;


        protected override void OnActivityCreate()
        {
            downloadApplicationButton = FindViewById<Button>(Resource.Id.buttonDownloadApplication);
            saveLinkButton = FindViewById<Button>(Resource.Id.button__save_link);
        }

        public override void Bind(ModelBinder binder)
        {
            // Only the download caption is bound; the save-link button keeps whatever text it
            // already has.
            binder.Bind(() => downloadApplicationButton.Text, () => Model.DownloadApplicationText);

            binder.BindAction(downloadApplicationButton.OnClick(), () => Model.DownloadApplication());
            binder.BindAction(saveLinkButton.OnClick(), () => Model.SaveLink());
        }
    }
}
