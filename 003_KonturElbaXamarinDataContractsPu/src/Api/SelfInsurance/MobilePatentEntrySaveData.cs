/*
 * Save payload for a patent card, where Id and TaxBase may be null but the dates and name are
 * required.
 */
using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance
{
    public class MobilePatentEntrySaveData
    {
        public Guid? Id { get; set; }

        public decimal? TaxBase { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public string Name { get; set; }
    }
}
