/*
 * Push settings that PushNotificationsSettingsStore saves property by property, plus a holder for
 * the server's sender id.
 */
using System;

namespace Kontur.Elba.Mobile.Core.PushNotifications
{
    public class PushNotificationSettings
    {
        public PushNotificationSettings()
        {
            // Starts as an empty array rather than null; the store keeps this default when no
            // value is saved.
            SelectedTypes = new PushNotificationType[0];
        }

        public PushNotificationType[] SelectedTypes { get; set; }
        public string GcmToken { get; set; }
        public string ApplicationVersion { get; set; }
        public bool? PushUserDeclined { get; set; }
        public bool OnceShowedFirstTurnOnWindow { get; set; }
        public bool OnStartTurnOnPushLoginForThisDevice { get; set; }
        public string DeviceToken { get; set; }
        /// <summary>
        /// The store raises it on every save, and CompareAndSet compares it to detect concurrent
        /// writes.
        /// </summary>
        public int Version { get; set; }

        public bool CertUpdateOn2017 { get; set; }
        public bool CertUpdateOn2018 { get; set; }
    }

    public class PushNotificationsServerSettings
    {
        public string GsmSenderId { get; set; }
    }
}
