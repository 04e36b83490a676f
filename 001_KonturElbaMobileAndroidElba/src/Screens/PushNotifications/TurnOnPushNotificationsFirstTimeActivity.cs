/*
 * Full-screen prompt backed by TurnOnPushNotificationsFirstTimeViewModel, with a transparent
 * status bar applied through its root view. The turn-on button calls TurnOn and the skip button
 * calls ClosePushSettingsScreen. Unlike TurnOnPushNotificationsActivity, it sets a title in code
 * and does not finish itself on resume.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Push;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.PushNotifications
{
	[NavigationBarHidden][NavigationBarWhite]
	[Activity(WindowSoftInputMode = SoftInput.AdjustResize, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation )]
	public class TurnOnPushNotificationsFirstTimeActivity : BaseElbaActivity<TurnOnPushNotificationsFirstTimeViewModel>
	{
		private Button turnOnButton;
		private Button skipButton;

		protected override void OnActivityCreate()
		{
			Title = "Пуши включить надобно";
			turnOnButton = FindViewById<Button>(Resource.Id.turnOnPushButton);
			skipButton = FindViewById<Button>(Resource.Id.skipTurnOnPushButton);

			var rootLayout = FindViewById(Resource.Id.rootView);
			UIHelpersAndroid.SetTransparentStatusBar(GetWindow(), rootLayout);
		}

		protected override int GetLayoutId()
		{
			return Resource.Layout.ActivitySettingsPushNotificationFirstTime;
		}

		/// <summary>
		/// The buttons are assigned in OnActivityCreate, so Bind must run after it.
		/// </summary>
		public override void Bind(ModelBinder binder)
		{
			binder.BindAction(turnOnButton.OnClick(), () => Model.TurnOn());
			binder.BindAction(skipButton.OnClick(), () => Model.ClosePushSettingsScreen());
		}
	}
}
