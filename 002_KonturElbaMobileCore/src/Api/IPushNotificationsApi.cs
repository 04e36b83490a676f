/*
 * Sets which push notification types a device registration should receive, and switches push
 * sign-in on or two-factor authentication off.
 */
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.PushNotifications;

namespace Kontur.Elba.Mobile.Core.Api
{
	public interface IPushNotificationsApi
	{
		Task UpdateSettings(string registrationId, PushNotificationType[] typesToSend);

		Task TurnOnPushAuthenticationOnThisDevice();

		Task DisableTwoFactorAuthentication();
	}
}
