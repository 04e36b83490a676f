/*
 * Handles the signature result of bank payments for self-insurance. It passes the bank account,
 * result URL and payments to ISelfInsuranceApi and returns that call's integer result unchanged.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api.Reports;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance;

namespace Kontur.Elba.Mobile.Core.Business.PlannedPayments
{
	public class SelfInsuranceHandlePaymentsSignatureBehavior : IHandlePaymentsSignatureBehavior
	{
		private readonly ISelfInsuranceApi selfInsuranceApi;

		public SelfInsuranceHandlePaymentsSignatureBehavior(ISelfInsuranceApi selfInsuranceApi)
		{
			this.selfInsuranceApi = selfInsuranceApi;
		}

		public async Task<int> HandlePaymentsSignature(Guid bankAccountId, string resultUrl, MobileBankPayResultProcessedPayment[] payments)
		{
			return await this.selfInsuranceApi.HandlePaymentsSignature(bankAccountId, resultUrl, payments);
		}
	}
}
