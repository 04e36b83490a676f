/*
 * Controls system notifications on Android: it cancels all of the app's notifications and reports
 * whether the user allows them, using NotificationManagerCompat on the application context.
 * Registration and device tokens play no part here. RegisterForPushNotifications does nothing,
 * GetDeviceToken returns None, and TokenChanged is never raised by this class.
 */
using Android.Support.V4.App;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.PushNotifications;

namespace Kontur.Elba.Mobile.AndroidElba.PushNotifications
{
    public class SystemPushNotificationsAndroid : ISystemPushNotifications
    {
        private readonly NotificationManagerCompat notificationManager;

        public event System.Action<DeviceToken> TokenChanged = data => {};

        public SystemPushNotificationsAndroid()
        {
            notificationManager = NotificationManagerCompat.From(Android.App.Application.Context);
        }

        public void CancellAllNotifications()
        {
            notificationManager.CancelAll();
        }

        public bool IsTurnedOn()
        {
            return notificationManager.AreNotificationsEnabled();
        }


        public void RegisterForPushNotifications()
        {
            //noop
        }

        public Option<DeviceToken> GetDeviceToken()
        {
            return Option<DeviceToken>.None();
        }
    }
}
