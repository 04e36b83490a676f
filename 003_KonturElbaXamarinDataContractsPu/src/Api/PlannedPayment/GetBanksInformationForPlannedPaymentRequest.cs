/*
 * Request listing the planned payment ids whose bank information is wanted.
 */
using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.PlannedPayment
{
    public class GetBanksInformationForPlannedPaymentRequest
    {
        public Guid[] PlannedPaymentsIds { get; set; }
    }
}
