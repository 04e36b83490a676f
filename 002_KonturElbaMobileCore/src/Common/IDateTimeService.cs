/*
 * Contract for the current local time, today's local date and a separate current time.
 */
using System;

namespace Kontur.Elba.Mobile.Core.Common
{
    public interface IDateTimeService
    {
        DateTime GetLocalNow();
        DateTime GetLocalToday();
        DateTime GetNow();
    }
}
