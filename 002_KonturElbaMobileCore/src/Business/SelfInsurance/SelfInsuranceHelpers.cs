/*
 * Finds the overpayment for one tax receiver as the sum of its payments minus the sum of its
 * maximum payments.
 */
using System.Linq;
using Kontur.Elba.Xamarin.DataContracts.CrossplatformEnums;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance;

namespace Kontur.Elba.Mobile.Core.Business.SelfInsurance
{
    public static class SelfInsuranceHelpers
    {
        public static decimal CalculatePaymentOverpayment(this MobileSelfInsuranceTaskInfo information, MobileTaxReceiver type)
        {
            var paymentsSum = information.Payments
                .Where(x => x.Type == type)
                .Sum(x => x.Sum);

            var paymentsMaxSum = information.PaymentsMax
                .Where(x => x.Type == type)
                .Sum(x => x.Sum);

            // For example, payments of 30000 and a maximum of 25000 give 5000. A negative result
            // means less was paid than the maximum. A receiver with no entries gives 0.
            return paymentsSum - paymentsMaxSum;
        }
    }
}
