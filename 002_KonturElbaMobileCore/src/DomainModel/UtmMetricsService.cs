/*
 * Reports install-attribution metrics: first the app's first open, then the first login or
 * registration linked to the metric id the server returned. Progress lives in key-value storage
 * under fixed keys, and the properties read and write that storage directly. A shared semaphore
 * keeps both send methods from overlapping. SendUserRegisteredOrLogined needs a non-empty
 * UtmMetricId, which SendAppFirstOpenIfNeed stores after a non-empty server result.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Storage.ApplicationStorage;

namespace Kontur.Elba.Mobile.Core.DomainModel
{
    public class UtmMetricsService
    {
        private const string UTM_KEY = "utm_referrer";
        private const string UTM_ID_KEY = "utm_id";
        private const string UTM_FIRST_OPEN_APP_KEY = "utm_first_start";
        private const string UTM_LOGIN_OR_REGISTER_KEY = "utm_login_or_register";

        private readonly IApplicationKeyValueStorage keyValueStorage;
        private readonly ISendUtmMetricsApi utmMetricsApi;
        private readonly UserSettingsRepository userSettingsRepository;
        /// <summary>
        /// An initial count of 1 makes it a lock that can be held across awaits.
        /// </summary>
        private readonly SemaphoreSlim sync;

        public UtmMetricsService(IApplicationKeyValueStorage keyValueStorage,
                                 ISendUtmMetricsApi utmMetricsApi, UserSettingsRepository userSettingsRepository)
        {
            this.keyValueStorage = keyValueStorage;
            this.utmMetricsApi = utmMetricsApi;
            this.userSettingsRepository = userSettingsRepository;
            sync = new SemaphoreSlim(1);
        }

        public string UtmData
        {
            get { return keyValueStorage.GetStringOrNull(UTM_KEY); }
            set { keyValueStorage.Save(UTM_KEY, value.EmptyIfNull()); }
        }

        public Guid UtmMetricId
        {
            // Guid.Empty when no id is stored, which SendUserRegisteredOrLogined treats as nothing
            // to report.
            get { return keyValueStorage.GetGuid(UTM_ID_KEY) ?? Guid.Empty; }
            private set { keyValueStorage.Save(UTM_ID_KEY, (Guid?)value); }
        }

        public bool AppOpened
        {
            get { return keyValueStorage.GetBoolOrFalse(UTM_FIRST_OPEN_APP_KEY); }
            private set { keyValueStorage.Save(UTM_FIRST_OPEN_APP_KEY, value); }
        }

        public bool AppLoginedOrRegistered
        {
            get { return keyValueStorage.GetBoolOrFalse(UTM_LOGIN_OR_REGISTER_KEY); }
            private set { keyValueStorage.Save(UTM_LOGIN_OR_REGISTER_KEY, value); }
        }
        
        public async Task SendAppFirstOpenIfNeed()
        {
            // Checked before and again after taking the semaphore, so concurrent callers wait and
            // then return without sending a second request.
            if(AppOpened)
                return;
            await sync.WaitAsync();
            try
            {
                if (AppOpened)
                    return;
                var result = await utmMetricsApi.SendAppFirstOpen(UtmData);
                if (!result.IsEmpty)
                {
                    UtmMetricId = result.MetricId;
                    UtmData = result.UtmSource;
                }
                // Set even for an empty result, so the first-open request is not repeated. If the
                // request throws, the flag stays false, finally frees the semaphore, and a later
                // call retries.
                AppOpened = true;
            }
            finally
            {
                sync.Release();
            }   
        }

        public async Task SendUserRegisteredOrLogined(LoginOrRegister loginOrRegister, Guid? userId = null)
        {
            if (AppLoginedOrRegistered)
                return;
            var utmMetricId = UtmMetricId;
            userId = userId ?? GetUserId();
            // Both early exits leave AppLoginedOrRegistered false, so a later call that has a
            // metric id and a user id can still report.
            if (utmMetricId == Guid.Empty || userId == null)
                return;
            await sync.WaitAsync();
            try
            {
                if (AppLoginedOrRegistered)
                    return;
                await SendUserRegisteredOrLoginedInternal(loginOrRegister, utmMetricId, userId.Value);
                // Set after the request completes; a LoginOrRegister value other than Login or
                // Register sends nothing but still sets the flag.
                AppLoginedOrRegistered = true;
            }
            finally
            {
                sync.Release();
            }
        }

        private async Task SendUserRegisteredOrLoginedInternal(LoginOrRegister loginOrRegister, Guid utmMetricId, Guid userId)
        {
            switch (loginOrRegister)
            {
                case LoginOrRegister.Login:
                    await utmMetricsApi.SendUserLoginedAfterInstall(utmMetricId, userId);
                    break;
                case LoginOrRegister.Register:
                    await utmMetricsApi.SendUserRegisteredAfterInstall(utmMetricId, userId);
                    break;
            }
        }

        private Guid? GetUserId()
        {
            var settings = userSettingsRepository.GetSettings();
            // Null when there are no settings or they hold no user id.
            return settings?.UserId;
        }

        public enum LoginOrRegister
        {
            Login,
            Register
        }

    }
}
