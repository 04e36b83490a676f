/*
 * Pairs a nullable period with its display caption for one item of a period list; both are set
 * once in the constructor.
 */
namespace Kontur.Elba.Mobile.Core.Business.KdrLines
{
    using Kontur.Elba.Mobile.Core.Helpers;

    public class PeriodForListItem
    {
        public PeriodForListItem(
            MobileNullablePeriod period,
            string caption)
        {
            this.Period = period;
            this.Caption = caption;
        }

        public MobileNullablePeriod Period { get; }

        public string Caption { get; }
    }
}
