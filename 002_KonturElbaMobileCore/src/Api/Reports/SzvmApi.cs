/*
 * Wraps the MobileSzvm endpoints: two task-info reads, a plain one and a DSS variant, plus a send
 * flow of BeginSend, EndSend (which takes a saga string and a code) and ResendCode. Calls scoped
 * to a task use WithMobileTaskIdentityForMonth instead of the WithMobileTaskIdentity used by the
 * other report APIs.
 */
using System.Threading.Tasks;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Szvm;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Network;

namespace Kontur.Elba.Mobile.Core.Api.Reports
{
    public class SzvmApi : ISzvmApi
    {
        private readonly IElbaEndpoint elba;

        public SzvmApi(IElbaEndpoint elba)
        {
            this.elba = elba;
        }

        public async Task<MobileSzvmTaskInfo> GetTaskInfo(MobileTaskIdentity taskIdentity)
        {
            return await elba.Get("MobileSzvm/GetTaskInfo")
                             .WithMobileTaskIdentityForMonth(taskIdentity)
                             .ExecuteAsync<MobileSzvmTaskInfo>()
                             .ConfigureAwait(false);
        }

        public async Task<MobileSzvmTaskInfoDss> GetTaskInfoDSS(MobileTaskIdentity taskIdentity)
        {
            // Handles the identity the same way as GetTaskInfo; only the route and the result type
            // differ.
            return await elba.Get("MobileSzvm/GetTaskInfoDSS")
                             .WithMobileTaskIdentityForMonth(taskIdentity)
                             .ExecuteAsync<MobileSzvmTaskInfoDss>()
                             .ConfigureAwait(false);
        }

        public async Task<MobileBeginSendReportResult> BeginSend(MobileTaskIdentity taskIdentity)
        {
            // Starts a send from the task identity alone, with no body.
            return await elba.PostTo("MobileSzvm/BeginSend")
                             .WithMobileTaskIdentityForMonth(taskIdentity)
                             .ExecuteAsync<MobileBeginSendReportResult>()
                             .ConfigureAwait(false);
        }

        public async Task<MobileEndSendReportResult> EndSend(string saga, MobileTaskIdentity taskIdentity, string code)
        {
            // After EmptyIfNull, the saga string goes out as the raw request body through
            // WithBody, not as JSON, and the code goes in the query string.
            return await elba.PostTo("MobileSzvm/EndSend")
                             .WithMobileTaskIdentityForMonth(taskIdentity)
                             .WithBody(saga.EmptyIfNull())
                             .WithQuery("code", code)
                             .ExecuteAsync<MobileEndSendReportResult>()
                             .ConfigureAwait(false);
        }

        public async Task<MobileBeginSendReportResult> ResendCode(string saga)
        {
            // Resending needs only the saga, sent the same way as in EndSend, and yields the same
            // result type as BeginSend.
            return await elba.PostTo("MobileSzvm/ResendCode")
                             .WithBody(saga.EmptyIfNull())
                             .ExecuteAsync<MobileBeginSendReportResult>()
                             .ConfigureAwait(false);
        }
    }
}
