using System;

namespace Kontur.Elba.Mobile.Core.PushNotifications
{
    /// <summary>
    /// The push notifications of the operating system.
    /// </summary>
    public interface ISystemPushNotifications
    {
        event Action<DeviceToken> TokenChanged;
        bool IsTurnedOn();
        void RegisterForPushNotifications();
        void CancellAllNotifications();
    }
}
