/*
 * Describes a date range where either end may be left null. Equality compares both ends with
 * Nullable equality, so two null starts match each other.
 */
using System;

namespace Kontur.Elba.Mobile.Core.Business.KdrLines
{
    public class MobileNullablePeriod
    {
        public MobileNullablePeriod()
        {
        }

        public MobileNullablePeriod(DateTime? startDate, DateTime? endDate = null)
        {
            StartDate = startDate;
            EndDate = endDate;
        }

        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }

        public override bool Equals(object obj)
        {
            if(obj == null)
                return false;

            if(GetType() != obj.GetType())
                return false;

            var item = ((MobileNullablePeriod)obj);
            if(!StartDate.Equals(item.StartDate))
                return false;

            if(!EndDate.Equals(item.EndDate))
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            // Swapping start and end gives the same hash, which is allowed because Equals still
            // tells the two periods apart.
            return StartDate.GetHashCode() ^ EndDate.GetHashCode();
        }
    }
}
