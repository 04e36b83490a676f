/*
 * Server calls for a self-insurance report task, nearly all keyed by its task identity. They cover
 * reading task info; saving contributions, overpayments, manual totals and income; completing the
 * task with or without promises; and a bank flow of checking order numbers, downloading files,
 * starting bank pay and handling signatures.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.PlannedPayment;
using IO = System.IO;

namespace Kontur.Elba.Mobile.Core.Api.Reports
{
	public interface ISelfInsuranceApi
	{
		Task<MobileSelfInsuranceTaskInfo> GetTaskInfo(MobileTaskIdentity taskIdentity);
		Task SaveSelfContributionPayment(MobileTaskIdentity taskIdentity, PromisedContributionSaveData[] data);
		Task UpdateOverpayments(MobileTaskIdentity taskIdentity, MobileSelfInsuranceUpdate[] commandOverpayments);
		/// <summary>
		/// A null total is allowed. SaveManualYearIncome reuses the parameter name totalSum for the
		/// income value.
		/// </summary>
		Task SaveManualTotalSumToPay(MobileTaskIdentity taskIdentity, decimal? totalSum);
		Task SaveManualYearIncome(MobileTaskIdentity taskIdentity, decimal? totalSum);
		Task<int[]> IsPaymentOrderAvailable(MobileTaskIdentity taskIdentity, Guid bankAccountId, int firstNumber, int count);
		Task CompleteTaskWithoutPromises(MobileTaskIdentity taskIdentity);
		Task CompleteTaskAndCreatePromises(MobileTaskIdentity taskIdentity);
		Task<IO.Stream> DownloadSber(MobileTaskIdentity taskIdentity);
		Task<IO.Stream> DownloadForBank(MobileTaskIdentity taskIdentity, int firstNumber, int lastNumber, Guid bankAccountId, MobileDownloadBankPayRequestFileType type);
		/// <summary>
		/// Like DownloadForBank, takes a first and last number, whereas IsPaymentOrderAvailable
		/// takes a first number and a count. Only this call accepts a cancellation token.
		/// </summary>
		Task<string> StartBankPay(MobileTaskIdentity taskIdentity, Guid bankAccountId, int firstNumber, int lastNumber, CancellationToken? cancellationToken = null);
		Task SavePlannedPayments(MobileTaskIdentity taskIdentity);
        /// <summary>
        /// The only call not keyed by task identity; it takes a bank account and a result URL
        /// instead.
        /// </summary>
        Task<int> HandlePaymentsSignature(Guid bankAccountId, string resultUrl, MobileBankPayResultProcessedPayment[] payments);
        Task SetUsnExcess(MobileTaskIdentity taskIdentity, decimal excess);
    }
}
