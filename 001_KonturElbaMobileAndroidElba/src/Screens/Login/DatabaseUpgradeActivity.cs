/*
 * Shows a progress bar for the database upgrade screen, bound to the model's Progress.
 */
using Android.App;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Login
{
	[Activity(WindowSoftInputMode = Android.Views.SoftInput.AdjustResize,
		ConfigurationChanges = Android.Content.PM.ConfigChanges.Keyboard | Android.Content.PM.ConfigChanges.KeyboardHidden)]
	[NavigationBarHidden]
	public class DatabaseUpgradeActivity : BaseElbaActivity<DatabaseUpgradeViewModel>
	{
		protected override int GetLayoutId()
		{
			return Resource.Layout.FirstLoadDataAfterLogin_Layout;
		}

		protected override bool ShowTopToolbarDivider => false;

		protected override void OnActivityCreate()
		{
		}

		public override void Bind(ModelBinder binder)
		{
			var progress = FindViewById<ProgressBar>(Resource.Id.FirstLoadingAfterLogin_ProgressBar);
			// Progress is scaled by 100 and truncated to an int, so a model value of 0.42 shows as
			// 42 and 0.999 shows as 99.
			binder.Bind(() => progress.Progress, () => (int)(Model.Progress * 100));
		}
	}
}
