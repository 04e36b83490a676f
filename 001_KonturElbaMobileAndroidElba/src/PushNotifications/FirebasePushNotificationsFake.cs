/*
 * No-op implementation of the Firebase push interface: it never yields a token and ignores confirm
 * and disconnect calls. TokenRefreshed starts with an empty handler, so raising it needs no null
 * check, and this class never raises it.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.PushNotifications;

namespace Kontur.Elba.Mobile.AndroidElba.PushNotifications
{
    public class FirebasePushNotificationsFake : IFirebasePushNotifications
    {
        public event Action TokenRefreshed = () => { };

        public Task<Option<string>> GetGcmToken(DeviceToken deviceToken)
        {
            return Task.FromResult(Option<string>.None());
        }

        public void ConfirmMessage(PushNotification userInfo)
        {
            //noop
        }

        public void Disconnect()
        {
            //noop
        }
    }
}
