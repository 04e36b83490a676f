/*
 * Holds, per organization and year, the regional simplified-tax rates for the two UsnType
 * variants, with their allowed minimum and maximum and a tax-holiday flag. Default builds a
 * fallback record for the current year, and the three getters pick the value that matches a
 * UsnType. Equality and hashing compare all eight of the class's own values, so two records with
 * the same figures count as equal.
 */
using System;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Storage;

namespace Kontur.Elba.Mobile.Core.DomainModel
{
    // модель данных упрощенки по региону для организации
    public class RegionUsnData : OrganizationEntity
    {
        public decimal Usn6 { get; set; }
        public decimal Usn6Min { get; set; }
        public decimal Usn6Max { get; set; }
        public decimal Usn15 { get; set; }
        public decimal Usn15Min { get; set; }
        public decimal Usn15Max { get; set; }
        public bool IsTaxHolidaysAreAllowed { get; set; }

        public int Year { get; set; }


        /// <summary>
        /// The fallback values are rate 6 within 1..6 and rate 15 within 5..15. Year comes from
        /// DateTimeHelpers.Now, and IsTaxHolidaysAreAllowed stays false.
        /// </summary>
        public static RegionUsnData Default()
        {
            var currentYear = DateTimeHelpers.Now.Year; 
            var data = new RegionUsnData {Year = currentYear};
            data.Usn6 = 6;
            data.Usn6Min = 1;
            data.Usn6Max = 6;

            data.Usn15 = 15;
            data.Usn15Min = 5;
            data.Usn15Max = 15;
            return data;
        }

        /// <summary>
        /// Any UsnType other than Usn6 or Usn15 throws ArgumentOutOfRangeException. GetMinRate and
        /// GetMaxRate follow the same rule.
        /// </summary>
        public decimal GetRate(UsnType usnType)
        {
            switch (usnType)
            {
                case UsnType.Usn6:
                    return Usn6;
                case UsnType.Usn15:
                    return Usn15;
                default:
                    throw new ArgumentOutOfRangeException("usnType", usnType, null);
            }
        }

        public decimal GetMinRate(UsnType usnType)
        {
            switch (usnType)
            {
                case UsnType.Usn6:
                    return Usn6Min;
                case UsnType.Usn15:
                    return Usn15Min;
                default:
                    throw new ArgumentOutOfRangeException("usnType", usnType, null);
            }
        }

        public decimal GetMaxRate(UsnType usnType)
        {
            switch (usnType)
            {
                case UsnType.Usn6:
                    return Usn6Max;
                case UsnType.Usn15:
                    return Usn15Max;
                default:
                    throw new ArgumentOutOfRangeException("usnType", usnType, null);
            }
        }

        /// <summary>
        /// Compares only the rates, the holiday flag and Year; members inherited from
        /// OrganizationEntity are not part of equality.
        /// </summary>
        private bool Equals(RegionUsnData other)
        {
            return Usn6 == other.Usn6 &&
                   Usn6Min == other.Usn6Min &&
                   Usn6Max == other.Usn6Max &&
                   Usn15 == other.Usn15 &&
                   Usn15Min == other.Usn15Min &&
                   Usn15Max == other.Usn15Max &&
                   IsTaxHolidaysAreAllowed == other.IsTaxHolidaysAreAllowed &&
                   Year == other.Year;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact runtime types must match, so a subclass instance never equals a plain
            // RegionUsnData.
            return obj.GetType() == GetType() && Equals((RegionUsnData) obj);
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiply-by-397 chain wrap on overflow instead of throwing. It
            // mixes the same eight members that Equals compares, so equal objects always get equal
            // hash codes.
            unchecked
            {
                var hashCode = Usn6.GetHashCode();
                hashCode = hashCode*397 ^ Usn6Min.GetHashCode();
                hashCode = hashCode*397 ^ Usn6Max.GetHashCode();
                hashCode = hashCode*397 ^ Usn15.GetHashCode();
                hashCode = hashCode*397 ^ Usn15Min.GetHashCode();
                hashCode = hashCode*397 ^ Usn15Max.GetHashCode();
                hashCode = hashCode*397 ^ IsTaxHolidaysAreAllowed.GetHashCode();
                hashCode = hashCode*397 ^ Year;
                return hashCode;
            }
        }
    }
}
