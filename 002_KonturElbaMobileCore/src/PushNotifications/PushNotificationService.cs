/*
 * Controls whether the device is registered for push notifications. User choices and tokens are
 * kept in PushNotificationsSettingsStore. Turning push on writes the selected types there and asks
 * the system push layer to register; EnsureRegistrationIfNeeded does the same automatically, once
 * per instance, when the user has not declined. Initialize subscribes to token events from the
 * system and Firebase layers; these clear the stored GcmToken and push an
 * UpdatePushSettingsCommand to the server. The reset methods clear the once-per-instance flag so
 * that registration can run again.
 */
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.BadgeNotifications;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.Synchronization.Commands;
using SimpleContainer.Interface;

namespace Kontur.Elba.Mobile.Core.PushNotifications
{
    public class PushNotificationService : IPushNotificationService, IInitializable
    {
        private readonly ISystemPushNotifications systemPushNotifications;
        private readonly IFirebasePushNotifications firebasePushNotifications;
        private readonly IAbonentContext abonentContext;
        private readonly PushNotificationsSettingsStore settingsStore;
        private readonly IServer server;
        private readonly IInstallationHistory installationHistory;
        private readonly ILog log;
        private readonly PushPreconfigurator pushPreconfigurator;
        private readonly IOrganizationContext organizationContext;

        /// <summary>
        /// Set only after EnsureRegistrationIfNeeded finishes registering; ResetToken,
        /// ResetTokenWithoutCommand and the Firebase refresh handler clear it.
        /// </summary>
        private bool alreadyEnsuredRegistration;

        public PushNotificationService(IFirebasePushNotifications firebasePushNotifications, PushNotificationsSettingsStore settingsStore, IAbonentContext abonentContext, ISystemPushNotifications systemPushNotifications
          , IServer server, IInstallationHistory installationHistory, ILog log, PushPreconfigurator pushPreconfigurator, IOrganizationContext organizationContext)
        {
            this.firebasePushNotifications = firebasePushNotifications;
            this.abonentContext = abonentContext;
            this.systemPushNotifications = systemPushNotifications;
            this.server = server;
            this.installationHistory = installationHistory;
            this.log = log;
            this.pushPreconfigurator = pushPreconfigurator;
            this.organizationContext = organizationContext;
            this.settingsStore = settingsStore;
        }

        public void TurnOnSystemPushNotifications()
        {
            // An explicit opt-in selects every PushNotificationType, replacing any earlier
            // selection, and records that the first turn-on window was shown.
            var allTypes = CoreHelpers.GetEnumValues<PushNotificationType>();
            settingsStore.Modify(c =>
            {
                c.PushUserDeclined = false;
                c.SelectedTypes = allTypes;
                c.OnceShowedFirstTurnOnWindow = true;
            });
            pushPreconfigurator.Preconfig();
            systemPushNotifications.RegisterForPushNotifications();
        }

        public bool SystemNotificationsTurnedOn()
        {
            return systemPushNotifications.IsTurnedOn();
        }

        public bool NeedToShowPushNotificationsScreen()
        {
            var settings = settingsStore.GetOrCreate();
            // True when push is off or the first window was never shown, the user has not declined
            // (null counts as not declined), and no types are selected. For example, a fresh
            // install with default settings gives true, while any selected type gives false.
            return (!systemPushNotifications.IsTurnedOn() || !settings.OnceShowedFirstTurnOnWindow) &&
                   settings.PushUserDeclined != true && settings.SelectedTypes.IsEmpty();
        }

        public void EnsureRegistrationIfNeeded()
        {
            if (alreadyEnsuredRegistration)
                return;
            if (!abonentContext.Exists())
                return;

            // Preconfig runs before the declined check, so it happens even when registration is
            // skipped afterwards.
            pushPreconfigurator.Preconfig();
            var settings = settingsStore.GetOrCreate();
            // Only an explicit false continues; null, like true, returns here.
            if (settings.PushUserDeclined != false)
                return;

            if (!installationHistory.LoggedInAtLeastOnce)
                return;

            // The guard is set only after this call, so if registration throws, the next call
            // tries again.
            TurnOnSystemPushNotificationsInner();
            alreadyEnsuredRegistration = true;
        }

        public void ResetTokenWithoutCommand()
        {
            alreadyEnsuredRegistration = false;
            var oldSettigs = settingsStore.GetOrCreate();
            oldSettigs.GcmToken = "";
            // The cleared token is stored only if no other save changed Version between the read
            // above and this call.
            settingsStore.CompareAndSet(oldSettigs);
        }

        public void ResetToken()
        {
            alreadyEnsuredRegistration = false;
            // Unlike ResetTokenWithoutCommand, this leaves the stored GcmToken as it is and sends
            // the server a turn-off command.
            server.Push(new TurnOffPushSettingsCommand());
        }

        public void Initialize()
        {
            // Optimistic update: read, change, then CompareAndSet, retrying up to 10 times when
            // another save has changed Version in between.
            systemPushNotifications.TokenChanged += newDeviceToken =>
            {
                for (var attempt = 0; attempt < 10; attempt++)
                {
                    var oldSettings = settingsStore.GetOrCreate();
                    // Nothing to do when the device token is unchanged, a GcmToken is already
                    // stored and both CertUpdate flags are set.
                    if (newDeviceToken.StoredValue == oldSettings.DeviceToken &&
                        oldSettings.GcmToken.IsFilled() && oldSettings.CertUpdateOn2017 &&
                        oldSettings.CertUpdateOn2018)
                        return;

                    // A new device token clears the stored GcmToken, and setting both CertUpdate
                    // flags lets a repeat of the same token return at the check above.
                    oldSettings.GcmToken = "";
                    oldSettings.DeviceToken = newDeviceToken.StoredValue;
                    oldSettings.CertUpdateOn2017 = true;
                    oldSettings.CertUpdateOn2018 = true;
                    if (settingsStore.CompareAndSet(oldSettings))
                    {
                        // The server command is sent only after the new settings have been stored.
                        server.Push(new UpdatePushSettingsCommand());
                        return;
                    }
                }
                log.Warning(nameof(PushNotificationService) + "->" + nameof(Initialize) + "()",
                    new AssertionFailureException("Could not compare and set PushNotificationSettings after 10 attempts"));
            };
            firebasePushNotifications.TokenRefreshed += () =>
            {
                // Modify holds the store's lock for both the read and the write, so this clear is
                // always stored.
                settingsStore.Modify(x => x.GcmToken = "");

                alreadyEnsuredRegistration = false;

                // Without an organization no server update is sent, but the cleared token and
                // guard still let EnsureRegistrationIfNeeded register again.
                if (organizationContext.Exists())
                    server.Push(new UpdatePushSettingsCommand());

            };
        }

        private void TurnOnSystemPushNotificationsInner()
        {
            // Keeps the user's existing selection and falls back to all types only when it is
            // empty. Unlike the public method, it leaves OnceShowedFirstTurnOnWindow unchanged and
            // does not call Preconfig.
            var selectedPushNotificationTypes = settingsStore.GetOrCreate().SelectedTypes;
            var allTypes = CoreHelpers.GetEnumValues<PushNotificationType>();
            settingsStore.Modify(c =>
            {
                c.PushUserDeclined = false;
                c.SelectedTypes = selectedPushNotificationTypes.IsEmpty() ? allTypes : selectedPushNotificationTypes;
            });
            systemPushNotifications.RegisterForPushNotifications();
        }
    }
}
