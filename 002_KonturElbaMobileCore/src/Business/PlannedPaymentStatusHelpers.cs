/*
 * Maps a planned payment status to its display title.
 */
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments;
using System;

namespace Kontur.Elba.Mobile.Core.Business
{
    public static class PlannedPaymentStatusHelpers
    {
        public static string GetTitle(this MobilePlannedPaymentStatus status)
        {
            switch (status)
            {
                case MobilePlannedPaymentStatus.NotPaid:
                    return "Не оплачена";
                case MobilePlannedPaymentStatus.Paid:
                    return "Оплачена";
                default:
                    // Any status without a title throws, so a new enum value needs a case here.
                    throw new ArgumentOutOfRangeException(nameof(status), status, null);
            }
        }
    }
}
