/*
 * Passes planned-payment signature results straight to the planned-payment API and returns its
 * integer result unchanged.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance;

namespace Kontur.Elba.Mobile.Core.Business.PlannedPayments
{
	public class PlannedPaymentHandlePaymentsSignatureBehavior : IHandlePaymentsSignatureBehavior
	{
		private readonly IPlannedPaymentApi plannedPaymentApi;

		public PlannedPaymentHandlePaymentsSignatureBehavior(IPlannedPaymentApi plannedPaymentApi)
		{
			this.plannedPaymentApi = plannedPaymentApi;
		}

		/// <summary>
		/// Forwards the bank account, the result URL and the processed payments as given, with no
		/// checks or changes.
		/// </summary>
		public async Task<int> HandlePaymentsSignature(Guid bankAccountId, string resultUrl, MobileBankPayResultProcessedPayment[] payments)
		{
			return await plannedPaymentApi.HandlePaymentsSignature(bankAccountId, resultUrl, payments);
		}
	}
}
