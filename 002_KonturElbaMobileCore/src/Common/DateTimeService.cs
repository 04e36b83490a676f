/*
 * Reports device-local time through DateTime.Now and DateTime.Today. GetNow instead returns
 * DateTimeHelpers.Now rather than the system clock.
 */
using System;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.Core.Common
{
    public class DateTimeService : IDateTimeService
    {
        public DateTime GetLocalNow()
        {
            return DateTime.Now;
        }

        public DateTime GetLocalToday()
        {
            return DateTime.Today;
        }

        public DateTime GetNow()
        {
            return DateTimeHelpers.Now;
        }
    }
}
