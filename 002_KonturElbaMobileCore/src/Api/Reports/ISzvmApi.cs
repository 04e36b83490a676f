/*
 * Server calls for sending a report that needs confirmation. BeginSend starts a send for a task,
 * EndSend finishes it with a saga string and a code, and ResendCode asks again for the same saga.
 * GetTaskInfo and GetTaskInfoDSS read the task's details.
 */
using System.Threading.Tasks;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Szvm;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting;

namespace Kontur.Elba.Mobile.Core.Api.Reports
{
    /// <summary>
    /// Sends the SZV-M report: BeginSend, then EndSend with the confirmation code.
    /// </summary>
    public interface ISzvmApi
    {
        Task<MobileSzvmTaskInfo> GetTaskInfo(MobileTaskIdentity taskIdentity);
        Task<MobileSzvmTaskInfoDss> GetTaskInfoDSS(MobileTaskIdentity taskIdentity);
        Task<MobileBeginSendReportResult> BeginSend(MobileTaskIdentity taskIdentity);
        Task<MobileEndSendReportResult> EndSend(string saga, MobileTaskIdentity taskIdentity, string code);
        Task<MobileBeginSendReportResult> ResendCode(string saga);
    }
}
