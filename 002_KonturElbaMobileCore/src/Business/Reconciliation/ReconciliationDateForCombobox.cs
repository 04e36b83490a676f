/*
 * Pairs a display name with an optional MobilePeriod for one combobox entry. Equality compares
 * only the period's start and end dates, so entries with the same dates but different names are
 * equal, while an entry without a period equals nothing except itself.
 */
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting;

namespace Kontur.Elba.Mobile.Core.Business.Reconciliation
{
    public class ReconciliationDateForCombobox
    {
        public string Name { get; }
        
        public MobilePeriod Period { get; }

        public ReconciliationDateForCombobox(string name, MobilePeriod period = null)
        {
            Name = name;
            Period = period;
        }
        
        /// <summary>
        /// For example, an item with dates 1–31 and another with the same dates but a different
        /// name compare equal. If either period is null, the result is false.
        /// </summary>
        private bool Equals(ReconciliationDateForCombobox other)
        {
            if (other.Period == null || Period == null)
            {
                return false;
            }
            
            return other.Period.StartDate == Period.StartDate && other.Period.EndDate == Period.EndDate;
        }

        public override bool Equals(object obj)
        {
            if(obj == null)
            {
                return false;
            }
            
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            
            // Exact type matching keeps subclass instances from ever equalling base instances.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((ReconciliationDateForCombobox) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Combines the name's hash, multiplied by 397, with the period's hash by XOR; a
                // null name or period contributes 0, and unchecked lets the multiplication wrap
                // instead of throwing.
                return ((Name != null ? Name.GetHashCode() : 0) * 397) ^ (Period != null ? Period.GetHashCode() : 0);
            }
        }
    }
}
