/*
 * Server operations on planned payments: marking them paid or unpaid, publishing and deleting
 * them, and a bank flow of checking order numbers, downloading files or starting bank pay,
 * handling signatures and polling status. SelfInsurance contract types are fully qualified because
 * only the PlannedPayment namespace is imported.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.PlannedPayment;
using IO = System.IO;

namespace Kontur.Elba.Mobile.Core.Api
{
    public interface IPlannedPaymentApi
    {
        Task<string> GetUrlForSign(Guid bankAccountId, string[] ids, CancellationToken? cancellationToken = null);
        Task<Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance.MobileBankPayResult> GetBankPayStatus(int ordersCount, string payTaskTicket, CancellationToken? cancellationToken = null);
        Task<int> HandlePaymentsSignature(Guid bankAccountId, string resultUrl, Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance.MobileBankPayResultProcessedPayment[] payments);
        /// <summary>
        /// Checks a range of count orders starting at firstNumber against one bank account.
        /// </summary>
        Task<int[]> IsPaymentOrderAvailable(Guid[] plannedPaymentsIds, Guid bankAccountId, int firstNumber, int count);
        /// <summary>
        /// Unlike IsPaymentOrderAvailable, the numbering range here is given as a first and last
        /// number, not a first number and count.
        /// </summary>
        Task<IO.Stream> Download(Guid[] paymentsIds, int firstNumber, int lastNumber, Guid bankAccountId, MobileDownloadBankPayRequestFileType type);
        Task<string> StartBankPay(Guid[] paymentsIds, int firstNumber, Guid bankAccountId);
		Task<System.Collections.Generic.Dictionary<Guid, Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance.MobileSelfInsuranceBankTaskInfo>> GetBanksInformation(System.Guid[] toArray);
		Task MakePlannedPaymentPaid(MakePlannedPaymentPaidRequest request);
        Task MakePlannedPaymentUnpaid(MakePlannedPaymentUnpaidRequest request);
        Task PublishPlannedPayment(PlannedPayment plannedPayment);
        Task Delete(DeletePlannedPaymentRequest makePlannedPaymentUnpaidRequest);
    }
}
