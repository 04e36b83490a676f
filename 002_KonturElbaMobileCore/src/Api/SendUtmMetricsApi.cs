/*
 * Reports install attribution events to the server: the first app open with its UTM source, and a
 * later login or registration after install.
 */
#region

using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Common;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;

#endregion

namespace Kontur.Elba.Mobile.Core.Api {
    public class SendUtmMetricsApi : ISendUtmMetricsApi {
        private readonly IElbaEndpoint endpoint;

        public SendUtmMetricsApi(IElbaEndpoint endpoint) {
            this.endpoint = endpoint;
        }

        /// <summary>
        /// utmSource travels as a query parameter, and the server's MobileUtmSourceInfoResponse is
        /// returned to the caller as is.
        /// </summary>
        public Task<MobileUtmSourceInfoResponse> SendAppFirstOpen(string utmSource) {
            return endpoint.PostTo("MobileSendUtmMetrics/AppFirstOpen")
                           .WithQuery("utmSource", utmSource)
                           .ExecuteAsync<MobileUtmSourceInfoResponse>();
        }

        /// <summary>
        /// Both ids are sent as query strings in Guid's default hyphenated form. The registration
        /// variant below differs only in its route.
        /// </summary>
        public Task SendUserLoginedAfterInstall(Guid metricId, Guid userId) {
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
