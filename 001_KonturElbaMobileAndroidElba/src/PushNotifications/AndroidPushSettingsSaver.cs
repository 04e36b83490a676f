/*
 * Sends a newly obtained Firebase token, together with the selected notification types, to the
 * server. It then records the updated settings locally and marks the token as obtained. The
 * update-settings handler treats a false result as a failed attempt and retries.
 */
using System.Threading.Tasks;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure;
using Kontur.Elba.Mobile.AndroidElba.Keepers;
using Kontur.Elba.Mobile.Core.Api;
using Kontur.Elba.Mobile.Core.Configuration.Infrastructure.Profile;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.PushNotifications;

namespace Kontur.Elba.Mobile.AndroidElba.PushNotifications
{
    public class AndroidPushSettingsSaver
    {
        private readonly PushNotificationsSettingsStore pushNotificationsSettingsStore;
        private readonly IPushNotificationsApi pushNotificationsApi;
        private readonly AndroidPushState androidPushState;
        private readonly CurrentProfile profile;

        public AndroidPushSettingsSaver(
            PushNotificationsSettingsStore pushNotificationsSettingsStore,
            IPushNotificationsApi pushNotificationsApi,
            AndroidPushState androidPushState,
            CurrentProfile profile)
        {
            this.pushNotificationsSettingsStore = pushNotificationsSettingsStore;
            this.pushNotificationsApi = pushNotificationsApi;
            this.androidPushState = androidPushState;
            this.profile = profile;
        }

        /// <summary>
        /// Returns true only when three things hold: the token is filled, the server call finished,
        /// and the store's CompareAndSet accepted the settings. An unfilled token sends nothing and
        /// returns false. Exceptions from UpdateSettings are not caught here and reach the caller.
        /// currentSettings is changed in place, first the token and then the version, before
        /// CompareAndSet sees it.
        /// </summary>
        public async Task<bool> CompareAndSave(PushNotificationSettings currentSettings, string newToken)
        {
            if (newToken.IsFilled())
            {
                currentSettings.GcmToken = newToken;
                await pushNotificationsApi.UpdateSettings(currentSettings.GcmToken, currentSettings.SelectedTypes).ConfigureAwait(false);
                // The version is stamped only after the server call returns, so a throwing call
                // leaves the old version on the object.
                currentSettings.ApplicationVersion = ApplicationVersion.GetVersion();
                if (pushNotificationsSettingsStore.CompareAndSet(currentSettings))
                {
                    androidPushState.AlreadyGetToken();
                    // This confirmation appears only on non-production profiles. It uses the fixed
                    // debug id shared with the progress notification shown while saving, so it
                    // replaces that notification rather than adding a second one.
                    if (!profile.Is<ProductionProfile>())
                        StandardNotificationBuilder.Notification(new StandardNotificationBuilder.Data()
                        {
                            Context = ContextKeeper.Instance.SafetyGet(ContextGet.StartActivity),
                            Title = "Настройки push обновлены [debug]",
                            Sound = false,
                            Id = StandardNotificationBuilder.GuidOfDebugPushNotification,
                        });
                    return true;
                }
            }
            return false;
        }
    }
}
