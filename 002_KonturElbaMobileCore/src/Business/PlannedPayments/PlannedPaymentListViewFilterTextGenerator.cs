/*
 * Turns the contractor and period filter values into display text, and gives an empty string when
 * a value is null.
 */
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.Core.Business.PlannedPayments
{
    public class PlannedPaymentListViewFilterTextGenerator
    {
        public string GetText(Contractor contractor)
        {
            return contractor != null ? contractor.GetContractorNameWithEndSplitIfNeed() : "";
        }

        /// <summary>
        /// The period is formatted by GetShortSpellingPeriod only when it is not null.
        /// </summary>
        public string GetText(MobileNullablePeriod period)
        {
            return period != null ? DateTimeHelpers.GetShortSpellingPeriod(period) : "";
        }
    }
}
