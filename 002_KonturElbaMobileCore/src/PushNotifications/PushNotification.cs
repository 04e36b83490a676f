/*
 * Carries a push notification payload as a single untyped value.
 */
namespace Kontur.Elba.Mobile.Core.PushNotifications
{
    public class PushNotification
    {
        public object Value { get; set; }
    }
}
