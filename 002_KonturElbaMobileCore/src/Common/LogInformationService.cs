/*
 * Gathers screen size and diagonal, OS and app version, phone model and hardware id from the
 * device and application info services. It sends them with an event type to the information
 * logging API. SendInfo does not await the request; the returned task is handed to FireAndForget
 * instead.
 */
using System;

using Kontur.Elba.Mobile.Core.Api.InformationLogging;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.InformationLogging;

namespace Kontur.Elba.Mobile.Core.Common
{
    public class LogInformationService : ILogInformationService
    {
        private readonly ILogInformationApi logInformationApi;
        private readonly IDeviceInfo deviceInfo;
        private readonly IApplicationInfo applicationInfo;

        public LogInformationService(ILogInformationApi logInformationApi, IDeviceInfo deviceInfo, IApplicationInfo applicationInfo)
        {
            this.logInformationApi = logInformationApi;
            this.deviceInfo = deviceInfo;
            this.applicationInfo = applicationInfo;
        }

        public void SendInfo(MobileInformationEventType eventType)
        {
            // Device values are read on every call rather than cached, so each event carries the
            // current readings.
            logInformationApi.SendInfo(new MobileLogInformationRequest
            {
                EventType = eventType,
                ScreenWidth = deviceInfo.GetScreenWidth(),
                ScreenHeight = deviceInfo.GetScreenHeight(),
                OSVersion = deviceInfo.GetOSVersion(),
                Version = applicationInfo.GetVersion(),
                PhoneModel = deviceInfo.GetDeviceVersion(),
                Diagonal = deviceInfo.GetRealScreenDiagonal(),
                DeviceHardwareId = deviceInfo.GetDeviceHardwareId(),
            }).FireAndForget();
        }
    }
}
