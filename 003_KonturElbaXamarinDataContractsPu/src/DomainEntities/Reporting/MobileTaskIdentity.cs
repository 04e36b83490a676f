/*
 * Identifies a reporting task by Name, Year, Month and TaskKey, with value equality and hashing
 * over just those four. LongDescription and the URL parts travel with it but never affect
 * equality.
 */
using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting
{
    public class MobileTaskIdentity
    {
        public string Name { get; set; }

        public int Year { get; set; }

        public int Month { get; set; }

        public string TaskKey { get; set; }

        public string LongDescription { get; set; }

        public MobileTaskIdentityUrlPart[] MobileTaskIdentityUrlParts { get; set; }

        /// <summary>
        /// Filters in order: null gives false, the same reference gives true, a different runtime
        /// type gives false, and only then are fields compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Exact GetType comparison rather than an is check, so an instance of a subclass never
            // equals a base instance.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((MobileTaskIdentity) obj);
        }

        /// <summary>
        /// Hashes the same four fields Equals compares, so equal identities always hash alike; the
        /// hash depends on settable properties, so changing them while an instance is a dictionary
        /// key moves it.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                // A null Name contributes 0 instead of throwing.
                var hashCode = (Name != null ? Name.GetHashCode() : 0);
                // Multiply by 397 then XOR in the next field; unchecked lets the multiplication
                // wrap instead of throwing on overflow.
                hashCode = (hashCode * 397) ^ Year;
                hashCode = (hashCode * 397) ^ Month;
                hashCode = (hashCode * 397) ^ (TaskKey != null ? TaskKey.GetHashCode() : 0);
                return hashCode;
            }
        }

        private bool Equals(MobileTaskIdentity other)
        {
            // string.Equals here is ordinal and treats two nulls as equal, so identities with null
            // Name and null TaskKey can still match.
            return string.Equals(Name, other.Name) && Year == other.Year && Month == other.Month && string.Equals(TaskKey, other.TaskKey);
        }
    }
}
