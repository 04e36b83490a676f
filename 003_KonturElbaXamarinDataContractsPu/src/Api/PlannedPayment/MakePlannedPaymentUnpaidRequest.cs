/*
 * Lists planned payment items to mark unpaid, with a flag for deleting the Kdr line.
 */
using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.PlannedPayment
{
    public class MakePlannedPaymentUnpaidRequest
    {
        public bool DeleteKdrLine { get; set; }
        public Guid[] ItemIds { get; set; }
    }
}
