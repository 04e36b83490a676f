/*
 * Screen backed by OpenInBrowserSettingsViewModel. It shows the model's
 * PushNotificationFactorDescription and a disable button. The button is visible only while
 * ShowDisableButton is true and calls DisablePushNotifications when tapped.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Push;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.PushNotifications
{
	[InnerPageStyle]
	[Activity(WindowSoftInputMode = SoftInput.AdjustPan, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
	public class OpenInBrowserSettingsActivity : BaseElbaActivity<OpenInBrowserSettingsViewModel>
	{
		private Button disablePushButton;
		private TextView pushNotificationFactorDescription;

		protected override int GetLayoutId()
		{
			return Resource.Layout.ActivityOpenInBrowserNotificationSettings;
		}

		protected override void OnActivityCreate()
		{
			disablePushButton = FindViewById<Button>(Resource.Id.disable_push_button);
			pushNotificationFactorDescription = FindViewById<TextView>(Resource.Id.push_notification_factor_description_open_browser_text);
		}

		/// <summary>
		/// Bind dereferences the views looked up in OnActivityCreate, so that method must have run
		/// first.
		/// </summary>
		public override void Bind(ModelBinder binder)
		{
			binder.Bind(() => disablePushButton.Visibility, () => Model.ShowDisableButton.ToVisible());
			binder.Bind(() => pushNotificationFactorDescription.Text, () => Model.PushNotificationFactorDescription);
			
			binder.BindAction(disablePushButton.OnClick(), () => Model.DisablePushNotifications());
		}
	}
}
