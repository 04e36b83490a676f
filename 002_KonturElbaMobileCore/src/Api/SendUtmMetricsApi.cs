#region

using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Common;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;

#endregion

namespace Kontur.Elba.Mobile.Core.Api {
    public interface ISendUtmMetricsApi {
        /// <summary>
        /// Запись первого запуска мобильного приложения
        /// </summary>
        Task<MobileUtmSourceInfoResponse> SendAppFirstOpen(string utmSource);

        /// <summary>
        /// Запись факта логина в мобильном приложении после установки мобильного приложения
        /// </summary>
        Task SendUserLoginedAfterInstall(Guid metricId, Guid userId);

        /// <summary>
        /// Запись факта регистрации в мобильном приложении после установки мобильного приложения
        /// </summary>
        Task SendUserRegisteredAfterInstall(Guid metricId, Guid userId);
    }

    /// <summary>
    /// Each call posts its arguments as query strings with no body.
    /// </summary>
    public class SendUtmMetricsApi : ISendUtmMetricsApi {
        private readonly IElbaEndpoint endpoint;

        public SendUtmMetricsApi(IElbaEndpoint endpoint) {
            this.endpoint = endpoint;
        }

        public Task<MobileUtmSourceInfoResponse> SendAppFirstOpen(string utmSource) {
            // The response carries the metric information that later login and registration calls
            // refer to by metricId.
            return endpoint.PostTo("MobileSendUtmMetrics/AppFirstOpen")
                           .WithQuery("utmSource", utmSource)
                           .ExecuteAsync<MobileUtmSourceInfoResponse>();
        }

        public Task SendUserLoginedAfterInstall(Guid metricId, Guid userId) {
            // Guids are sent in their default string form.
            return endpoint.PostTo("MobileSendUtmMetrics/UserLoginedAfterInstall")
                           .WithQuery("metricId", metricId.ToString())
                           .WithQuery("userId", userId.ToString())
                           .ExecuteAsync();
        }

        public Task SendUserRegisteredAfterInstall(Guid metricId, Guid userId) {
            return endpoint.PostTo("MobileSendUtmMetrics/UserRegisteredAfterInstall")
                           .WithQuery("metricId", metricId.ToString())
                           .WithQuery("userId", userId.ToString())
                           .ExecuteAsync();
        }
    }
}
