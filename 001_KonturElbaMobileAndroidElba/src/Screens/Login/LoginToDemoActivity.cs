/*
 * Screen backed by LoginToDemoViewModel, with two buttons that call RegisterIp or RegisterUl. The
 * buttons follow ButtonsEnabled. While ShowLoader is true, the progress bar shows and the back
 * arrow hides. The model can also block the back button through its DisableBackButton and
 * EnableBackButton events.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Login;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Login
{
	[NavigationBarWhite]
	[Activity(WindowSoftInputMode = SoftInput.AdjustResize, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
	public class LoginToDemoActivity : BaseElbaActivity<LoginToDemoViewModel>
	{
		private View ipButton;
		private View ulButton;
		private View progressBar;

		protected override int GetLayoutId()
		{
			return Resource.Layout.ActivityLoginToDemo;
		}

		protected override void OnActivityCreate()
		{
			ipButton = FindViewById(Resource.Id.ip_button);
			ulButton = FindViewById(Resource.Id.ul_button);
			progressBar = FindViewById(Resource.Id.horizontal_progress_bar);
			
			// The bar is hidden at start; the loadingInProgress setter shows it once the binding
			// pushes ShowLoader.
			progressBar.Visibility = ViewStates.Gone;
			// Both buttons reuse a combobox-line layout, so their labels go on its inner text
			// view.
			ipButton.FindViewById<TextView>(Resource.Id.simpleTextLineComboboxText).Text = "ИП";
			ulButton.FindViewById<TextView>(Resource.Id.simpleTextLineComboboxText).Text = "ООО";
		}

		public override void Bind(ModelBinder binder)
		{
			binder.Bind(() => loadingInProgress, () => Model.ShowLoader);
			binder.Bind(() => ipButton.Enabled, () => Model.ButtonsEnabled);
			binder.Bind(() => ulButton.Enabled, () => Model.ButtonsEnabled);

			binder.BindAction(ipButton.OnClick(), async () => await Model.RegisterIp());
			binder.BindAction(ulButton.OnClick(), async () => await Model.RegisterUl());
			
			Model.DisableBackButton += () => { canGoBack = false; };
			Model.EnableBackButton += () => { canGoBack = true; };
		}

		public bool _loadingInProgress { get; set; }
		/// <summary>
		/// This is the binding target for ShowLoader. Each assignment stores the value, toggles the
		/// progress bar and shows the back arrow only when not loading.
		/// </summary>
		public bool loadingInProgress
		{
			get => _loadingInProgress;

			set
			{
				_loadingInProgress = value;
				progressBar.Visibility = value.ToVisible();
				ShowBackArrow(!loadingInProgress);
			}
		}

		/// <summary>
		/// Starts true so back works until the model raises DisableBackButton; OnBackPressed
		/// ignores the press while it is false.
		/// </summary>
		private bool canGoBack = true;

		public override void OnBackPressed()
		{
			if (canGoBack)
			{
				base.OnBackPressed();
			}
		}
	}
}
