/*
 * Sends this device's push-notification settings and push-authentication switches to the server.
 * The device hardware id and names are read once in the constructor and reused on every request.
 * The requested notification types are folded into a single flags value before sending.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Common;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Mobile.Core.PushNotifications;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;

#endregion

namespace Kontur.Elba.Mobile.Core.Api {
    public class PushNotificationsApi : IPushNotificationsApi {
        private readonly IElbaEndpoint elba;
        private readonly Logging.ILog log;
        private readonly string deviceHardwareId;
        private readonly string deviceName;
        private readonly string deviceSecondName;
        
        /// <summary>
        /// Device info is queried only here, so later changes to it are not seen by this instance.
        /// </summary>
        public PushNotificationsApi(IElbaEndpoint elba, Logging.ILog log, IDeviceInfo deviceInfo) {
            this.elba = elba;
            this.log = log;
            deviceHardwareId = deviceInfo.GetDeviceHardwareId();
            deviceName = deviceInfo.GetDeviceHumanReadableName();
            deviceSecondName = deviceInfo.GetDeviceHumanReadableSecondName();
        }

        public async Task UpdateSettings(string registrationId, PushNotificationType[] typesToSend) {
            // The begin and end log lines bracket the request. If ExecuteAsync throws, only the
            // begin line is written.
            log.Info("Begin save settings to elba {0} {1}", registrationId, typesToSend.JoinStrings(","));

            var request = elba.PostTo("MobileUpdatePushNotificationSettings/Update20").WithJsonBody(new MobileUpdatePushNotificationSettingsRequest {
                RegistrationId = registrationId,
                TypesToSend = GetFlags(typesToSend),
                DeviceHardwareId = deviceHardwareId,
                DeviceName = deviceName,
                DeviceSecondName = deviceSecondName,
            });

            await request.ExecuteAsync();

            log.Info("End save settings to elba {0} {1}", registrationId, typesToSend.JoinStrings(","));
        }

        public async Task TurnOnPushAuthenticationOnThisDevice() {
            // The device is identified by its hardware id in the query string, and no body is
            // sent.
            await elba.PostTo("MobileUpdatePushNotificationSettings/TurnOnPushAuthenticationOnThisDevice")
                      .WithQuery("deviceHardwareId", deviceHardwareId)
                      .ExecuteAsync();
        }

        public async Task DisableTwoFactorAuthentication() {
            log.Info("Begin disabling second authentication factor to elba");

            await elba.PostTo("MobileUpdatePushNotificationSettings/DisableTwoFactorAuthentication").ExecuteAsync();

            log.Info("End disabling second authentication factor to elba");
        }

        /// <summary>
        /// Starts from Nothing and ORs in each type's mobile value. For example, [A, B] yields
        /// A.ToMobile() | B.ToMobile(), and an empty set yields Nothing. Duplicate types do not
        /// change the result.
        /// </summary>
        private static MobilePushNotificationType GetFlags(IEnumerable<PushNotificationType> toSend) {
            return toSend.EmptyIfNull().Aggregate(MobilePushNotificationType.Nothing, 
                                                  (result, toAdd) => result | toAdd.ToMobile());
        }
    }
}
