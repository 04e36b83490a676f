/*
 * Most values match the month count in the name: Month 1, Quarter 3, HalfYear 6, Year 12,
 * YearAndMonth 13, TwoYears 24. Custom is 0, and FourMonths and ThirteenMonths are aliases of 4
 * and 13.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities
{
    public enum MobileTariffPeriod
    {
        Custom = 0,
        Month = 1,
        Quarter = 3,
        QuarterAndMonth = 4,
        HalfYear = 6,
        Year = 12,
        YearAndMonth = 13,
        YearPlus = 15,
        TwoYears = 24,

        YearAndTwoMonths = 14,

        NotSpecified = Custom,
        FourMonths = QuarterAndMonth,
        ThirteenMonths = YearAndMonth,
    }
}
