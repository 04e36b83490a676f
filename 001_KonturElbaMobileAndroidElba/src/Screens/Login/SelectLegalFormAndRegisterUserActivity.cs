using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Login;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Login
{
	[Activity(
		WindowSoftInputMode = SoftInput.AdjustPan,
		ConfigurationChanges = Android.Content.PM.ConfigChanges.Keyboard | Android.Content.PM.ConfigChanges.KeyboardHidden)]
	[NavigationBarWhite]
	public class SelectLegalFormAndRegisterUserActivity : BaseElbaActivity<SelectLegalFormAndRegisterUserViewModel>
	{
		private View ipButton;
		private View ulButton;
		private View progressBar;
		private bool canGoBack = true;


		protected override int GetLayoutId()
		{
			return Resource.Layout.LegalFormSelection_Layout;
		}

		protected override void OnActivityCreate()
		{
			ipButton = FindViewById(Resource.Id.LegalFormSelection_IpButton);
			ulButton = FindViewById(Resource.Id.LegalFormSelection_UlButton);
			progressBar = FindViewById(Resource.Id.LegalFormSelection_ProgressBar);
			progressBar.Visibility = ViewStates.Gone;

			ipButton.FindViewById<TextView>(Resource.Id.LegalFormSelection_Button_Msg).Text = "ИП";
			ulButton.FindViewById<TextView>(Resource.Id.LegalFormSelection_Button_Msg).Text = "ООО";
			Toolbar.SetBackgroundColor(this.GetColorObjectCrossplatform(Resource.Color
#if CASH_ACCOUNTING
																	.custom_cash_accounting
#else
																	.custom_regular
#endif
															));
		}

		public override void Bind(ModelBinder binder)
		{
			binder.Bind(() => loadingInProgress, () => Model.ShowLoader);
			binder.Bind(() => ipButton.Enabled, () => Model.ButtonsEnabled);
			binder.Bind(() => ulButton.Enabled, () => Model.ButtonsEnabled);
			binder.BindAction(ipButton.OnClick(), () => { return Model.RegisterIp(); });
			binder.BindAction(ulButton.OnClick(), () => { return Model.RegisterUl(); });
			Model.DisableBackButton += () =>
			{
				canGoBack = false;
			};
			Model.EnableBackButton += () =>
			{
				canGoBack = true;
			};
		}

		public bool _loadingInProgress { get; set; }
		public bool loadingInProgress
		{
			set
			{
				_loadingInProgress = value;
				progressBar.Visibility = value.ToVisible();
				ShowBackArrow(!loadingInProgress);
			}
			get
			{
				return _loadingInProgress;
			}
		}
		public override void OnBackPressed()
		{
			if (canGoBack)
			{
				base.OnBackPressed();
			}
		}
	}
}
