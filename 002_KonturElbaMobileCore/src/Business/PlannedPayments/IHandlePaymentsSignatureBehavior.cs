using System;
using System.Threading.Tasks;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance;

namespace Kontur.Elba.Mobile.Core.Business.PlannedPayments
{
	/// <summary>
	/// Reports to the server the payments a bank signed, and returns how many went through.
	/// </summary>
	public interface IHandlePaymentsSignatureBehavior
	{
		Task<int> HandlePaymentsSignature(Guid bankAccountId, string resultUrl, MobileBankPayResultProcessedPayment[] payments);
	}
}
