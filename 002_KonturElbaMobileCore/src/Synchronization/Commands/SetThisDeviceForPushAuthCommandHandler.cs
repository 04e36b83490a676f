/*
 * Asks the push notifications API to turn on push authentication for this device; the command
 * supplies no data to the call.
 */
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api;

namespace Kontur.Elba.Mobile.Core.Synchronization.Commands
{
    public class SetThisDeviceForPushAuthCommandHandler : ISynchronizationCommandHandler<SetThisDeviceForPushAuth>
    {
        private readonly IPushNotificationsApi pushNotificationsApi;

        public SetThisDeviceForPushAuthCommandHandler(IPushNotificationsApi pushNotificationsApi)
        {
            this.pushNotificationsApi = pushNotificationsApi;
        }

        public Task Execute(SetThisDeviceForPushAuth command)
        {
            return pushNotificationsApi.TurnOnPushAuthenticationOnThisDevice();
        }
    }
}
