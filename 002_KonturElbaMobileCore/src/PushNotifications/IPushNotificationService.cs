/*
 * Push notification control: enabling and checking system notifications, whether to show the push
 * screen, registration, and resetting the token.
 */
namespace Kontur.Elba.Mobile.Core.PushNotifications
{
    public interface IPushNotificationService
    {
        void TurnOnSystemPushNotifications();
        bool SystemNotificationsTurnedOn();
        bool NeedToShowPushNotificationsScreen();
        void EnsureRegistrationIfNeeded();
        void ResetTokenWithoutCommand();
        void ResetToken();
    }
}
