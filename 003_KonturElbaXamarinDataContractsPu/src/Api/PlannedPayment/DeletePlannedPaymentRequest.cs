/*
 * Names planned payment items to delete, with a flag for deleting the Kdr line.
 */
using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.PlannedPayment
{
    public class DeletePlannedPaymentRequest
    {
        public bool DeleteKdrLine { get; set; }
        public Guid[] ItemIds { get; set; }
    }
}
