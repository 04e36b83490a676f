/*
 * Shows the success screen that ends the Szvm processing flow. A tap on the single report-status
 * view calls Model.ViewStatus.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Szvm;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Szvm
{
    [InnerPageStyle]
    [Activity(WindowSoftInputMode = SoftInput.AdjustResize, ConfigurationChanges = ConfigChanges.ScreenLayout | ConfigChanges.ScreenSize)]
    public class SzvmProcessingViewStep3Activity : BaseElbaActivity<SzvmProcessingViewStep3Model>
    {
        private View viewGoToReportStatus;

        protected override int GetLayoutId()
        {
            return Resource.Layout.activity_szvm_success;
        }

        protected override void OnActivityCreate()
        {
            viewGoToReportStatus = FindViewById(Resource.Id.viewGoToReportStatus);
        }

        public override void Bind(ModelBinder binder)
        {
            // The view is found in OnActivityCreate, which must run before this binding or the
            // OnClick call fails on null.
            binder.BindAction(viewGoToReportStatus.OnClick(), () => Model.ViewStatus());
        }
    }
}
