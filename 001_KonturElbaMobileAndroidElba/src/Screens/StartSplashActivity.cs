/*
 * Launcher activity that decides how the app starts and then finishes itself. A launch that
 * carries a push notification bundle builds the container with the endpoint saved by the
 * configuration screen, if there is one. It then restores the session and hands the notification
 * type and data to the push processor. Otherwise a Production profile starts the app straight
 * away, and any other profile opens AppConfigurationActivity to choose an endpoint; analytics and
 * authentication are set up only on this path.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V7.App;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Keepers;
using Kontur.Elba.Mobile.Core;
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Configuration;
using Kontur.Elba.Mobile.Core.Configuration.Infrastructure;
using Kontur.Elba.Mobile.Core.PushNotifications;
using Kontur.Elba.Mobile.Core.Shared;
using Kontur.Elba.Mobile.Core.Storage;
using SimpleContainer;
using Xamarin.Auth;
using Xamarin.Auth.Presenters.XamarinAndroid;
using YandexMetricaAndroid;
using YandexMetricaPCL;

namespace Kontur.Elba.Mobile.AndroidElba.Screens
{
    [Activity(Theme = "@style/Theme.Splash", MainLauncher = true, Label = "Эльба")]
    public class StartSplashActivity : AppCompatActivity
    {
        /// <summary>
        /// Intent extra key under which a notification's bundle arrives; the bundle holds Type as
        /// an integer string and Data as text.
        /// </summary>
        public const string PUSH_NOTIFICATION_DATA = "pushdata";

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            ActivityKeeper.Instance.Activity = this;

            var endpointSettings = ResourceSettingsLoader.Instance.Get<ElbaEndpointSettings>();
            Bundle pushBunlde = Intent.GetBundleExtra(PUSH_NOTIFICATION_DATA);
            
            if (pushBunlde != null)
            {
                // A debug endpoint saved by AppConfigurationActivity takes precedence over the
                // bundled one, so push launches reach the server chosen earlier.
                var endpointSettingsFromDebugKeeper = new DebugConfigKeeper(BaseContext).GetEndpointSettings();
                if (endpointSettingsFromDebugKeeper != null)
                {
                    endpointSettings = endpointSettingsFromDebugKeeper;
                }

                ElbaApplication.Container = ContainerFactory.Create(
                    ApplicationConfiguration.Create(GetType()), endpointSettings);
                ElbaApplication.Container.Get<Session>().TryRestore();
                string data = pushBunlde.GetString("Data");
                // int.Parse throws if Type is missing or not a number.
                Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.MobilePushNotificationType type
                    = ((Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.MobilePushNotificationType)
                        int.Parse(pushBunlde.GetString("Type")));
                
                ElbaApplication.Container.Get<PushNotificationProcessor>().OnClick(type, data, false);
                // Closed after dispatch, so the splash does not stay in the back stack.
                Finish();
            }
            else
            {
                var profile = ResourceSettingsLoader.Instance.Get<string>("Profile");

                if (profile == "Production")
                {
                    // A production start passes no database file for update and does not force the
                    // database as upgraded.
                    string dataBaseFileForUpdate = null;
                    ElbaApplication.StartElbaApp(
                        ApplicationConfiguration.Create(GetType()), endpointSettings, dataBaseFileForUpdate, false);
                    ElbaApplication.OnStart();
                }
                else
                {
                    StartActivity(new Intent(this, typeof(AppConfigurationActivity)));
                }

                YandexMetricaImplementation.Activate(Application.Context,
                                                        new YandexMetricaConfig(AnalyticsWrapper.API_KEY));
                AuthenticationConfiguration.Init(this, bundle);

                Finish();
            }
        }
    }
}
