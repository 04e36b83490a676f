/*
 * Shows loading progress after the first login. The bar is found once in OnActivityCreate, and
 * Bind ties it to the model's AndroidProgress through the progressBarProgress property. Writes to
 * that property are sent to the UI thread through the injected IUiThread.
 */
using Android.App;
using Android.Support.V7.App;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Login;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Mobile.Core.UI;
using SimpleContainer.Infection;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Login
{
	[Activity(WindowSoftInputMode = Android.Views.SoftInput.AdjustResize,
		ConfigurationChanges = Android.Content.PM.ConfigChanges.Keyboard | Android.Content.PM.ConfigChanges.KeyboardHidden, Theme = "@style/ElbaTheme")]
	[NavigationBarHidden]
	public class FirstLoadDataAfterLoginActivity : BaseElbaActivity<FirstLoadDataAfterLoginViewModel>
	{
		private ProgressBar progressBar;

		[Inject]
		private IUiThread uiThread;

		protected override bool ShowTopToolbarDivider => false;

		/// <summary>
		/// Wraps the bar so the binder can read Progress straight from the view but never writes to
		/// it from the calling thread.
		/// </summary>
		private int progressBarProgress
		{
			get
			{
				return progressBar.Progress;
			}
			set
			{
				// The setter queues the assignment on the UI thread, so the value the getter
				// returns may lag until that call has run.
				uiThread.Invoke(() =>
				{
					progressBar.Progress = value;
				});
			}
		}

		protected override void OnActivityCreate()
		{
			// progressBar must be set before the binder touches progressBarProgress.
			progressBar = FindViewById<ProgressBar>(Resource.Id.FirstLoadingAfterLogin_ProgressBar);
		}

		protected override int GetLayoutId()
		{
			return Resource.Layout.FirstLoadDataAfterLogin_Layout;
		}

		public override void Bind(ModelBinder binder)
		{
			binder.Bind(() => progressBarProgress, () => Model.AndroidProgress);
		}
	}
}
