/*
 * Per-contractor summary with an int count and a double sum; it does not derive from MobileEntity.
 */
using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities
{
    public class MobileDebtor
    {
        public Guid ContractorId { get; set; }
        public int Count { get; set; }
        public double Sum { get; set; }
    }
}
