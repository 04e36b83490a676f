/*
 * Sends a report through a DSS saga. It finds an already started saga or begins one for a dc type
 * and task, then polls the sending status or cancels by saga id.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.DSS;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting;

namespace Kontur.Elba.Mobile.Core.Api.Reports
{
	public interface IDssSendReportApi
	{
		Task<MobileBeginDssOperationResult> GetAlreadyStartedSaga(MobileDCType dcType, MobileTaskIdentity taskIdentity);
		Task<MobileBeginDssOperationResult> BeginSend(MobileDCType dcType, MobileTaskIdentity taskIdentity);
		Task<MobileDssOperationCancellationResult> CancelSaga(Guid dssSagaId);
		Task<MobileDssOperationStatus> GetSendingStatus(Guid dssSagaId);
	}
}
