/*
 * Returns the current moment and today's date by passing the calls through to DateTimeHelpers.Now
 * and DateTimeHelpers.Today.
 */
using System;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.Core.Common
{
    public class CurrentDateService : ICurrentDateService
    {
        public DateTime Now()
        {
            return DateTimeHelpers.Now;
        }

        public DateTime Today() 
        {
            return DateTimeHelpers.Today;
        }
    }
}
