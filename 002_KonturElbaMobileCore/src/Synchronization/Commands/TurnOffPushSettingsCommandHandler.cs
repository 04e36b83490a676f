/*
 * Turns push notifications off. When a token is stored, the server receives an empty list of
 * notification types for it. The token is then cleared in the local settings store.
 */
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.PushNotifications;

namespace Kontur.Elba.Mobile.Core.Synchronization.Commands
{
    public class TurnOffPushSettingsCommandHandler : ISynchronizationCommandHandler<TurnOffPushSettingsCommand>
    {
        private readonly PushNotificationsSettingsStore pushNotificationsSettingsStore;
        private readonly IPushNotificationsApi pushNotificationsApi;

        public TurnOffPushSettingsCommandHandler(IPushNotificationsApi pushNotificationsApi, PushNotificationsSettingsStore pushNotificationsSettingsStore)
        {
            this.pushNotificationsApi = pushNotificationsApi;
            this.pushNotificationsSettingsStore = pushNotificationsSettingsStore;
        }

        public async Task Execute(TurnOffPushSettingsCommand command)
        {
            var settings = pushNotificationsSettingsStore.GetOrCreate();
            // Without a filled token there is nothing to update on the server, so only the local
            // clear happens.
            if (settings.GcmToken.IsFilled())
                await pushNotificationsApi.UpdateSettings(settings.GcmToken, new PushNotificationType[0]).ConfigureAwait(false);
            // If the server call throws, the await passes the exception on and the token is not
            // cleared.
            settings.GcmToken = "";
            pushNotificationsSettingsStore.CompareAndSet(settings);
        }
    }
}
