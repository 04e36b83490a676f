/*
 * Regional Usn6 and Usn15 values for one Year, each with its own min and max field, plus a
 * tax-holiday flag; nothing here ties a value to its bounds.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities
{
    public class MobileRegionUsnData
    {
        public decimal Usn6 { get; set; }

        public decimal Usn6Min { get; set; }

        public decimal Usn6Max { get; set; }

        public decimal Usn15 { get; set; }

        public decimal Usn15Min { get; set; }

        public decimal Usn15Max { get; set; }

        public bool IsTaxHolidaysAreAllowed { get; set; }

        /// <summary>
        /// Для какого года действует
        /// </summary>
        public int Year { get; set; }
    }
}
