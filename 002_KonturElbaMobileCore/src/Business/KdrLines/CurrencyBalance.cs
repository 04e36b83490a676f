/*
 * Carries one currency's balance sum under its character code as a synchronization aggregation
 * record.
 */
using Kontur.Elba.Mobile.Core.Synchronization;

namespace Kontur.Elba.Mobile.Core.Business.KdrLines
{
    public class CurrencyBalance : IAggregation
    {
        public string CurrencyCharCode { get; set; }
        public decimal Sum { get; set; }
        public bool OnlyFormUpdateNeededField8 { get; set; }
    }
}
