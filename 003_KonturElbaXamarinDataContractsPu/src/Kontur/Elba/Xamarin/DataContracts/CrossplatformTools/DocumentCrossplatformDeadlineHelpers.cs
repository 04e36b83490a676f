/*
 * Converts between a date and an expiration date one day after it. FromExpirationDate subtracts a
 * day and ToExpirationDate adds one, and both return null for null.
 */
using System;

namespace Kontur.Elba.Xamarin.DataContracts.CrossplatformTools
{
    public static class DocumentCrossplatformDeadlineHelpers
    {
        public static DateTime? FromExpirationDate(DateTime? expirationDate)
        {
            return expirationDate?.AddDays(-1);
        }

        public static DateTime? ToExpirationDate(DateTime? date)
        {
            return date?.AddDays(1);
        }
    }
}
