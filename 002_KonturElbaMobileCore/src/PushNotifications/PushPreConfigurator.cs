/*
 * Runs one-time migrations on the stored push notification settings and keeps their outcome in
 * key-value storage so they are not repeated. Preconfig first adjusts settings and pushes an
 * UpdatePushSettingsCommand when the certificate flag or the pairing of the task and report-status
 * types calls for it. It then marks the device info as saved and switches on three newer
 * notification types. Every settings change also clears DeviceToken and GcmToken. Per-type flags
 * in storage remember that a type was once on, and TypeTurnedOn reports them.
 */
using System;
using System.Linq;
using Kontur.Elba.Mobile.Core.Storage.ApplicationStorage;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.Synchronization.Commands;

namespace Kontur.Elba.Mobile.Core.PushNotifications
{
    public class PushPreconfigurator
    {
        /// <summary> В SettingsScreen возможно нажать "Вернуть настройки по умолчанию",
        /// поэтому логика пуш-конфигатора иммет эффект один раз. </summary>
        public void Preconfig()
        {
            // The flag lives only in memory, so each new instance runs the steps again; stored
            // keys and the updated settings then make most of them end early.
            if (inited) return;
            UpdatePushSettings();
            var deviceInfoIsSaved = saveToServerDeviceInfo();
            // The && chain short-circuits. Unsaved device info turns on no type in this call, and
            // a false for one type skips the types after it, so Preconfig retries on its next
            // call.
            inited = deviceInfoIsSaved &&
                     TurnOnNewPushSetting(PushNotificationType.SpecialOffers) &&
                     TurnOnNewPushSetting(PushNotificationType.News) &&
                     TurnOnNewPushSetting(PushNotificationType.LetterReceived);
        }

        private void UpdatePushSettings()
        {
            var current = settingsStore.GetOrCreate();
            var types = current.SelectedTypes;
            // After this branch, CertUpdateOn2018 is stored as true, so later calls skip it.
            if (!current.CertUpdateOn2018)
            {
                settingsStore.Modify(notificationSettings =>
                {
                    notificationSettings.GcmToken = null;
                    notificationSettings.CertUpdateOn2018 = true;
                });
                server.Value.Push(new UpdatePushSettingsCommand());
            }
            // Keeps ReportStatusChanged and Task selected together. When exactly one of them is in
            // the list, the other is appended; when both or neither are in it, nothing changes.
            if (types.Contains(PushNotificationType.ReportStatusChanged) && !types.Contains(PushNotificationType.Task))
            {
                settingsStore.Append(PushNotificationType.Task);
                settingsStore.Modify(notificationSettings =>
                {
                    notificationSettings.DeviceToken = null;
                    notificationSettings.GcmToken = null;
                });
                server.Value.Push(new UpdatePushSettingsCommand());
            }
            else if (!types.Contains(PushNotificationType.ReportStatusChanged) && types.Contains(PushNotificationType.Task))
            {
                settingsStore.Append(PushNotificationType.ReportStatusChanged);
                settingsStore.Modify(notificationSettings =>
                {
                    notificationSettings.DeviceToken = null;
                    notificationSettings.GcmToken = null;
                });
                server.Value.Push(new UpdatePushSettingsCommand());
            }
        }

        /// <summary>Если пользователь отбил запрос системы на включения пуш-уведомлений,
        /// после этого приложение перезапускается и перезаписывается запись о том,
        /// что запрос уже был остужестлен.</summary>
        public void SetDeviceInfoSavedToServer()
        {
            applicationKeyValueStorage.Save(deviceInfoSavedKey, true);
        }

        private bool saveToServerDeviceInfo()
        {
            // Once the flag is stored, this returns true on every later launch without checking
            // anything else.
            if (applicationKeyValueStorage.GetBoolOrFalse(deviceInfoSavedKey))
                return true;

            var settings = settingsStore.GetOrCreate();
            // Needs all three: the first turn-on window already shown, system notifications on,
            // and no refusal from the user. A null PushUserDeclined counts as no refusal.
            if (settings.OnceShowedFirstTurnOnWindow && systemPushNotifications.IsTurnedOn() && settings.PushUserDeclined != true)
            {
                settingsStore.Modify(notificationSettings =>
                {
                    notificationSettings.DeviceToken = null;
                    notificationSettings.GcmToken = null;
                });
                applicationKeyValueStorage.Save(deviceInfoSavedKey, true);
                return true;
            }
            return false;
        }
        
        /// <summary>Вернет будет ли отображаться флаг для данного типа в UI</summary>
        public bool TypeTurnedOn(PushNotificationType type)
        {
            var key = GetPushTurnedOnKeyByType(type);
            // A stored true wins, so a type that was once on still reports true after it is
            // deselected. Reading a selected type also writes its flag, so this query can change
            // storage.
            if (applicationKeyValueStorage.GetBoolOrFalse(key))
                return true;
            var settings = settingsStore.GetOrCreate();
            if (settings.SelectedTypes.Contains(type))
            {
                applicationKeyValueStorage.Save(key, true);
                return true;
            }
            return false;
        }

        private string GetPushTurnedOnKeyByType(PushNotificationType type)
        {
            // The enum name is appended, so News gives "NewPushTypeOn_News".
            return "NewPushTypeOn_" + type;
        }

        private bool TurnOnNewPushSetting(PushNotificationType type)
        {
            // TypeTurnedOn records the flag for a type that is already selected, so such a type
            // returns true here and is never appended twice.
            if (TypeTurnedOn(type))
                return true;
            var settings = settingsStore.GetOrCreate();
            var key = GetPushTurnedOnKeyByType(type);

            // Uses the same consent conditions as saveToServerDeviceInfo; when they fail, false
            // keeps Preconfig from marking itself done.
            if (!settings.SelectedTypes.Contains(type) 
                && settings.OnceShowedFirstTurnOnWindow 
                && systemPushNotifications.IsTurnedOn() && settings.PushUserDeclined != true)
            {
                settingsStore.Append(type);
                settingsStore.Modify(notificationSettings =>
                {
                    notificationSettings.DeviceToken = null;
                    notificationSettings.GcmToken = null;
                });
                applicationKeyValueStorage.Save(key, true);
                // Turning on a type also stores the device-info flag, so saveToServerDeviceInfo
                // later returns true at once.
                SetDeviceInfoSavedToServer();
                return true;
            }
            return false;
        }

        private readonly PushNotificationsSettingsStore settingsStore;
        private readonly IApplicationKeyValueStorage applicationKeyValueStorage;
        private readonly ISystemPushNotifications systemPushNotifications;
        /// <summary>
        /// Lazy, so the server is resolved only when a command is actually pushed.
        /// </summary>
        private readonly Lazy<IServer> server;
        public PushPreconfigurator(
            PushNotificationsSettingsStore settingsStore,
            IApplicationKeyValueStorage applicationKeyValueStorage,
            ISystemPushNotifications systemPushNotifications,
            Lazy<IServer> server)
        {
            this.settingsStore = settingsStore;
            this.applicationKeyValueStorage = applicationKeyValueStorage;
            this.systemPushNotifications = systemPushNotifications;
            this.server = server;
        }

        private readonly string deviceInfoSavedKey = "DeviceInfoSavedkey";
        private bool inited;
    }
}
