/*
 * Gives the payments editing screen its own activity entry, with the same rotation and keyboard
 * settings as its siblings. All of its views and bindings come from
 * SelfIncuranceTwoSumEditingBaseActivity, typed to SelfInsurancePaymentsViewModel.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.SelfInsurance;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.SelfInsurance
{
	[InnerPageStyle]
	[Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, WindowSoftInputMode = SoftInput.AdjustPan)]
	public class SelfInsurancePaymentsActivity : SelfIncuranceTwoSumEditingBaseActivity<SelfInsurancePaymentsViewModel>
	{
	}
}
