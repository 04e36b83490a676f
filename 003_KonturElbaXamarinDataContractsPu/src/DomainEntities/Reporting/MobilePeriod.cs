/*
 * Plain start/end DateTime pair, used here for reconciliation ranges and task delivery periods.
 */
using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting
{
    public class MobilePeriod
    {
        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }
    }
}
