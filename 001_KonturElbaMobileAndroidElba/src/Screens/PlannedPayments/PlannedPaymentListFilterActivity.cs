/*
 * Sets up the planned-payments filter screen on top of the generic list filter. It hides the type
 * block and gives the date block a fixed title, leaving everything else to the base activity.
 */
using Android.App;
using Android.Content.PM;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.PlannedPayments;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.PlannedPayments
{
    [InnerPageStyle]
    [Activity(WindowSoftInputMode = Android.Views.SoftInput.AdjustPan, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class PlannedPaymentListFilterActivity : BaseListFilterActivity<
        PlannedPaymentListFilterViewModel,
        PlannedPaymentsFilterData>
    {
        protected override void SettingTypeBlock()
        {
            typeBlock.Visibility = Android.Views.ViewStates.Gone;
            dateBlock.SetTitle("Дата оплаты");
        }
    }
}
