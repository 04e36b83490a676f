/*
 * Holds a device token as a stored string plus an untyped value.
 */
namespace Kontur.Elba.Mobile.Core.PushNotifications
{
    public class DeviceToken
    {
        public string StoredValue { get; set; }
        public object Value { get; set; }
    }
}
