/*
 * Push token source exposing a parameterless TokenRefreshed event.
 */
using System;

namespace Kontur.Elba.Mobile.Core.PushNotifications
{
    public interface IFirebasePushNotifications
    {
        event Action TokenRefreshed;
    }
}
