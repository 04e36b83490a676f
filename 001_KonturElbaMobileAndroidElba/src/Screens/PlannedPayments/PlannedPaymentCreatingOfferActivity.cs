/*
 * Offers two ways to start a planned payment: picking an existing document or creating one by
 * hand. OnActivityCreate finds the two buttons in the layout. Bind, which needs them already
 * found, routes each button's tap to the matching view-model method, SelectDocument or
 * CreateManually. What each choice then opens is decided by the view model, not by this screen.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.PlannedPayments;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.PlannedPayments
{
    [InnerPageStyle]
    [Activity(ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation,
        WindowSoftInputMode = SoftInput.AdjustPan)]
    public class PlannedPaymentCreatingOfferActivity : BaseElbaActivity<PlannedPaymentCreatingOfferViewModel>
    {
        private Button selectDocumentButton;
        private Button manualCreatingButton;

        protected override int GetLayoutId()
        {
            return Resource.Layout.PlannedPaymentCreatingOfferLayout;
        }

        protected override void OnActivityCreate()
        {
            selectDocumentButton = FindViewById<Button>(Resource.Id.PlannedPaymentCreatingOfferButtonSelect); 
            manualCreatingButton = FindViewById<Button>(Resource.Id.PlannedPaymentCreatingOfferButtonManual);
        }

        public override void Bind(ModelBinder binder)
        {
            binder.BindAction(selectDocumentButton.OnClick(), () => Model.SelectDocument());
            binder.BindAction(manualCreatingButton.OnClick(), () => Model.CreateManually());
        }
    }
}
