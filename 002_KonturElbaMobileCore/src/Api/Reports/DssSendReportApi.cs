/*
 * Drives sending a report through the MobileDssSendReport endpoints with four calls: look up a
 * saga already started for a task, begin a new one, cancel one, or poll its status. The first two
 * identify the task by MobileTaskIdentity plus the report type, and the last two identify the saga
 * by its Guid. Every call is awaited with ConfigureAwait(false), so continuations do not return to
 * the caller's synchronization context.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.DSS;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.Core.Api.Reports
{
    public class DssSendReportApi : IDssSendReportApi
    {
        private readonly IElbaEndpoint elba;

        public DssSendReportApi(IElbaEndpoint elba)
        {
            this.elba = elba;
        }

        public async Task<MobileBeginDssOperationResult> GetAlreadyStartedSaga(MobileDCType dcType, MobileTaskIdentity taskIdentity)
        {
            // Takes the same arguments and returns the same type as BeginSend; only the route
            // differs.
            return await elba
                .PostTo("MobileDssSendReport/GetAlreadyStartedSaga")
                .WithMobileTaskIdentity(taskIdentity)
                .WithQuery("dcType", dcType.GetFirstDeclaredName())
                .ExecuteAsync<MobileBeginDssOperationResult>()
                .ConfigureAwait(false);
        }

        public async Task<MobileBeginDssOperationResult> BeginSend(MobileDCType dcType, MobileTaskIdentity taskIdentity)
        {
            return await elba
                .PostTo("MobileDssSendReport/BeginSend")
                .WithMobileTaskIdentity(taskIdentity)
                .WithQuery("dcType", dcType.GetFirstDeclaredName())
                .ExecuteAsync<MobileBeginDssOperationResult>()
                .ConfigureAwait(false);
        }

        public async Task<MobileDssOperationCancellationResult> CancelSaga(Guid dssSagaId)
        {
            // Cancelling is a POST, while GetSendingStatus is a GET. Both send the saga id as a
            // query parameter in Guid's default hyphenated 36-character form.
            return await elba
                .PostTo("MobileDssSendReport/CancelSaga")
                .WithQuery("dssSagaId", dssSagaId.ToString())
                .ExecuteAsync<MobileDssOperationCancellationResult>()
                .ConfigureAwait(false);
        }

        public async Task<MobileDssOperationStatus> GetSendingStatus(Guid dssSagaId)
        {
            return await elba
                .Get("MobileDssSendReport/GetSendingStatus")
                .WithQuery("dssSagaId", dssSagaId.ToString())
                .ExecuteAsync<MobileDssOperationStatus>()
                .ConfigureAwait(false);
        }
    }
}
