/*
 * Full-screen prompt with a transparent status bar, backed by TurnOnPushNotificationsViewModel.
 * One button calls OpenSystemSettingsButton and the other calls CloseScreen.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.Keepers;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Push;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.PushNotifications
{
	[NavigationBarHidden][NavigationBarWhite]
	[Activity(Theme = "@style/ElbaTheme", WindowSoftInputMode = SoftInput.AdjustResize, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
	public class TurnOnPushNotificationsActivity : BaseElbaActivity<TurnOnPushNotificationsViewModel>
	{
		private Button openSettingsButton;
		private Button cancelButton;

		protected override int GetLayoutId()
		{
			return Resource.Layout.ActivityPushIsOff;
		}

		protected override void OnActivityCreate()
		{
			openSettingsButton = FindViewById<Button>(Resource.Id.openPushSettingsButton);
			cancelButton = FindViewById<Button>(Resource.Id.pushIsOffCancelButton);

			var rootLayout = FindViewById(Resource.Id.rootView);
			UIHelpersAndroid.SetTransparentStatusBar(GetWindow(), rootLayout);
		}
		
		/// <summary>
		/// Both buttons come from OnActivityCreate, so Bind needs it to have run first.
		/// </summary>
		public override void Bind(ModelBinder binder)
		{
			binder.BindAction(openSettingsButton.OnClick(), () => Model.OpenSystemSettingsButton());
			binder.BindAction(cancelButton.OnClick(), () => Model.CloseScreen());
		}

		protected override void OnResume()
		{
			base.OnResume();
			// Checked on every resume, not only the first, so the screen finishes as soon as
			// IsPushTurnedOn reads true when it comes back to the foreground.
			if (Model.IsPushTurnedOn)
			{
				Finish();
			}
		}
	}
}
