/*
 * Builds Russian price captions for an in-app purchase tariff: a short price with its period, an
 * approximate monthly price, and a buy-button caption. All three share private helpers for the
 * currency symbol and the period wording. The symbol shows '₽' for RUB and the raw currency code
 * otherwise. The period wording throws ArgumentException for a period value it does not list.
 */
using System;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.DomainModel.Iap;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;

namespace Kontur.Elba.Mobile.Core.Helpers
{
    public static class TariffPriceExtensions
    {
        public static string ToShortPriceString(this Tariff tariff)
        {
            // Gives '<price> <symbol> в год' for a yearly tariff, or '… за квартал' for periods
            // that take 'за'.
            return $"{MoneyHelpers.FormatMoneyWithCoopeksIfHaveAndSpaces(tariff.Price, false)} " +
                   $"{GetCurrencySymbol(tariff)} " +
                   $"{GetPreffix(tariff.TariffPeriod)} " +
                   $"{PeriodToString(tariff.TariffPeriod)}";
        }

        public static string ToMonthlyPriceString(this Tariff tariff)
        {
            // The period's underlying integer is used as a month count for the division. A value
            // of 0 returns null instead of dividing by zero. A null price counts as 0.
            var months = (int)tariff.TariffPeriod;
            if (months == 0)
                return null;
            return $"{FormatApproxPriceWithoutCopecks(tariff.Price.GetValueOrDefault() / months)} " +
                   $"{GetCurrencySymbol(tariff)} в месяц";
        }

        /// <summary>
        /// Gives, for example, 'Купить год за &lt;price&gt; ₽'.
        /// </summary>
        public static string ToBuyString(this Tariff tariff)
        {
            return $"Купить " +
                   $"{PeriodToString(tariff.TariffPeriod)} за " +
                   $"{MoneyHelpers.FormatMoneyWithCoopeksIfHaveAndSpaces(tariff.Price, false)} " +
                   $"{GetCurrencySymbol(tariff)}";
        }

        /// <summary>
        /// Month and Year read as a rate ('в месяц', 'в год'); every other period reads as a total
        /// ('за полгода').
        /// </summary>
        private static string GetPreffix(MobileTariffPeriod period)
        {
            switch (period)
            {
                case MobileTariffPeriod.Month:
                case MobileTariffPeriod.Year:
                    return "в";
                default:
                    return "за";
            }
        }

        private static string PeriodToString(MobileTariffPeriod period)
        {
            switch (period)
            {
                case MobileTariffPeriod.NotSpecified:
                    return "период";
                case MobileTariffPeriod.Month:
                    return "месяц";
                case MobileTariffPeriod.Quarter:
                    return "квартал";
                case MobileTariffPeriod.FourMonths:
                    return "4 месяца";
                case MobileTariffPeriod.HalfYear:
                    return "полгода";
                case MobileTariffPeriod.Year:
                    return "год";
                case MobileTariffPeriod.ThirteenMonths:
                    return "13 месяцев";
                case MobileTariffPeriod.YearAndTwoMonths:
                    return "год и 2 месяца";
                case MobileTariffPeriod.TwoYears:
                    return "2 года";
                default:
                    throw new ArgumentException();
            }
        }

        private static string FormatApproxPriceWithoutCopecks(decimal monthlyPrice)
        {
            var formatedPrice = MoneyHelpers.FormatWithoutCopecksAndWithSpaces(monthlyPrice);
            // The '≈' mark is added only when the monthly amount has a fractional part, since
            // copecks are not shown. If the period's value is 12, a price of 10000 gives about
            // 833.33 and is marked approximate.
            return monthlyPrice % 1 == 0 ? formatedPrice : $"≈{formatedPrice}";
        }

        private static string GetCurrencySymbol(Tariff tariff)
        {
            return tariff.CurrencySymbol == "RUB" ? "₽" : tariff.CurrencySymbol;
        }
    }
}
